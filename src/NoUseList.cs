/*
 * Serializable List subclass that adds no members.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class NoUseList<T> : List<T>
{

}
