/*
 * Two enums listing audio item actions and the events that trigger them.
 */
using UnityEngine;

public enum AudioItemControl
{
	play = 0,
	play_loop,
	pause_bgm,
	pause_resume_bgm,
}

public enum AudioItemTrigger
{
	on_enable = 0,
	button,
	manual,
	on_disable,
}
