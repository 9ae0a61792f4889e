/*
 * Three status bar behaviors, with implicit values zero, one and two.
 */
using UnityEngine;

namespace ChartboostSDK {
public enum CBStatusBarBehavior
{
	Ignore,
	RespectButtons,
	Respect
}


}
