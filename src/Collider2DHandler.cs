/*
 * Forwards a click to onClick, if one is set.
 */
using UnityEngine;
using System;

public class Collider2DHandler : MonoBehaviour {

    public Action onClick;

    public void TriggerOnClick()
    {
        if (onClick != null)
        {
            onClick();
        }
    }
}
