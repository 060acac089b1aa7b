/*
 * Scans a map texture once at startup and collects every pixel colour that is not the background.
 * It then pairs those colours through LevelColors and splits the matched entries into two parallel
 * lists, where _MainColor[i] and _Solve[i] come from the same entry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GeneratorTest : MonoBehaviour
{
    public Texture2D Maptexure;

    private Color emptyColor = Color.black;
    
    //遍历关卡中所有的颜色组合
    public List<LevelColors> _colors = new List<LevelColors>();

    public List<Color> _AllColors = new List<Color>();
    public List<Color> _MainColor = new List<Color>();
    public List<Color> _Solve = new List<Color>();
    void Start()
    {
        HashSet<Vector2Int> required = new HashSet<Vector2Int>();
        int maxX = 0;
        int maxY = 0;

        for (int x = 0; x < Maptexure.width; x++)
        {
            for (int y = 0; y < Maptexure.height; y++)
            {
                Color c = Maptexure.GetPixel(x, y);
                // Pixels within the tolerance of black count as empty. Contains below matches
                // colours exactly, so near-duplicate colours each get their own entry.
                if (!AreEqual(c, emptyColor))
                {
                    maxX = Math.Max(maxX, x);
                    maxY = Math.Max(maxY, y);
                    required.Add(new Vector2Int(x, y));
                    //遍历获取所有颜色
                    if (!_AllColors.Contains(c))
                    {
                        _AllColors.Add(c);
                    }
                }
            }
        }

        //筛选出其中的符合要求的颜色组合关系
        for (int i = 0; i < _AllColors.Count; i++)
        {
            LevelColors lc = new LevelColors(_AllColors[i]);
            for (int j = 0; j < _AllColors.Count; j++)
            {
                // An entry is added once per matching colour, so one start colour can appear
                // several times.
                if (lc.IsSolve(_AllColors[j]))
                {
                    _colors.Add(lc);
                }
            }
        }

        //获取主颜色与对应的解颜色
        for (int i = 0; i < _colors.Count; i++)
        {
            _MainColor.Add(_colors[i].Start);
            _Solve.Add(_colors[i].Solve);
        }
    }

    // Update is called once per frame
    void Update()
    {
    }


    /// <summary>
    /// Alpha is ignored, and each RGB channel must differ by under 0.1, so (0.05, 0.02, 0) counts
    /// as equal to black.
    /// </summary>
    bool AreEqual(Color colorA, Color colorB)
    {
        return Math.Abs(colorA.r - colorB.r) < 0.1f && Math.Abs(colorA.g - colorB.g) < 0.1f &&
               Math.Abs(colorA.b - colorB.b) < 0.1f;
    }
}
