/*
 * Serializable Dictionary subclass that adds a bool hidden from the Unity Inspector.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

[Serializable]
public class NoUseDictionary<TKey, TValue> : Dictionary<TKey, TValue>
{
    [HideInInspector]
    public bool hi;

    /// <summary>
    /// Deserialization constructor; it passes the stored data to the Dictionary base so the entries
    /// are rebuilt.
    /// </summary>
    NoUseDictionary(SerializationInfo info, StreamingContext context)
            : base(info, context)
    {
        ResourceRequest ddd = null;
    }
}
