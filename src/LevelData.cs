/*
 * Public fields plus [Serializable] let Unity's serializer save both values.
 */
using System;

using UnityEngine;

/// <summary>
/// Class that defines leveling attributes
/// </summary>
[Serializable]
public class LevelData
{
    public int Level;
    /// <summary>
    /// A double, so fractional XP is kept.
    /// </summary>
    public double XP;
}
