using UnityEngine;

public static class Utils
{
    /// <summary>
    /// Rounds to the nearest int the way Mathf.RoundToInt does; also usable as value.RoundToInt().
    /// </summary>
    public static int RoundToInt(this float value)
    {
        return Mathf.RoundToInt(value);
    }

    /// <summary>
    /// A random element of a non-empty array.
    /// </summary>
    public static T Random<T>(T[] array)
    {
        return array[UnityEngine.Random.Range(0, array.Length)];
    }
}
