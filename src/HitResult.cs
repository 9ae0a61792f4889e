/*
 * Hit outcomes start at one, so the default zero matches no member.
 */
using UnityEngine;

public enum HitResult
{
	hit = 1,
	miss = 2,
	crt = 3,
}
