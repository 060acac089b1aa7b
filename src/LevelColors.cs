/*
 * Stores a start color, derives a solved color halfway to black, and checks whether a given color
 * matches it within a per-channel tolerance.
 */
using System;
using UnityEngine;


[Serializable]
public class LevelColors
{
    public Color Start;
    public LevelColors(Color color)
    {
        Start = color;
    }

    public Color Solve
    {
        // For example, (1, 0.6, 0.2) gives (0.5, 0.3, 0.1); alpha stays 1 when Start is opaque.
        get { return Color.Lerp(Start, Color.black, 0.5f); }
    }

    public bool IsSolve(Color targetColor)
    {
        return AreEqual(Solve, targetColor);
    }
    private bool AreEqual(Color colorA, Color colorB)
    {
        // Alpha is ignored, and each RGB difference must be strictly below 0.1.
        return Math.Abs(colorA.r - colorB.r) < 0.1f &&
               Math.Abs(colorA.g - colorB.g) < 0.1f &&
               Math.Abs(colorA.b - colorB.b) < 0.1f;
    }
}
