/*
 * Five enhancement kinds, valued zero through four in declaration order.
 */
using UnityEngine;
using Model;

public enum EnhanceType
{
	level,
	rateLevel,
	priority,
	extraQuantity,
	power,
}
