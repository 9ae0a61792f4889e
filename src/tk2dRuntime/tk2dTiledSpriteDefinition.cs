/*
 * Tile flags sit in high bits of an int, and an interface asks an object whether it uses a given
 * sprite collection and forces its rebuild.
 */
using UnityEngine;
using System;
using tk2dRuntime;

[Flags]
public enum tk2dTileFlags {
    None 			= 0,
    /// <summary>
    /// FlipX is bit 24 (16777216), and flags combine with bitwise OR.
    /// </summary>
    FlipX 			= 1<<24,
    FlipY 			= 1<<25,
    Rot90 			= 1<<26,
}

namespace tk2dRuntime
{
    public interface ISpriteCollectionForceBuild
    {
        bool UsesSpriteCollection(tk2dSpriteCollectionData spriteCollection);
        void ForceBuild();
    }
}
