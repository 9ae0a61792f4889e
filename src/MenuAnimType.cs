/*
 * Menu animation kinds, where none is zero and so the default value.
 */
using UnityEngine;

public enum MenuAnimType
{
	none = 0,
	scaleIn,
	scaleOut,
	moveIn,
	moveOut,
}
