/*
 * Level asset: flat cell values stored row by row, plus column and row counts.
 */
using UnityEngine;

[System.Serializable]
public class LevelConfig : ScriptableObject
{
    public int[] AllGridInfo;

    public Vector2 levelMapping = new Vector2(1.0f, 1.0f);
}
