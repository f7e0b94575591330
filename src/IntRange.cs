using System;

/// <summary>
/// Defines an integer range that will provide a random number within it's minimum and maximum range (exclusive).
/// </summary>
[Serializable()]
public class IntRange {
    /// <summary>
    /// Mimimum range value.
    /// </summary>
    public int m_Min;

    /// <summary>
    /// Maximum range value.
    /// </summary>
    public int m_Max;

    /// <summary>
    /// Constructor to set the random number minimum and maximum value.
    /// </summary>
    /// <param name="min">Minimum value of our random range (inclusive).</param>
    /// <param name="max">Maximum value of our random range (exclusive).</param>
    public IntRange(int min, int max) {
        m_Min = min;
        m_Max = max;
    }

    /// <summary>
    /// Gets a random number between the minimum and maximum values.
    /// </summary>
    public int Random {
        get {
            return UnityEngine.Random.Range(m_Min, m_Max);
        }
    }
}
