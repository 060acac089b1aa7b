/*
 * Shows recent log messages on screen in a scroll view through the immediate-mode GUI, each
 * colored by its log type. LogInfo, called from MDebug for screen-enabled levels, adds entries
 * only while the application is playing. OnGUI draws them on every GUI pass while the panel is
 * visible, and Escape toggles visibility.
 */
using System.Collections.Generic;
using UnityEngine;

public class ScreenDebug : MonoSingleton<ScreenDebug>
{
    /// <summary>
    /// Each entry stores its stackTrace, but OnGUI draws only the message.
    /// </summary>
    private List<Log> mLines = new List<Log>();
    private struct Log
    {
        public string message;
        public string stackTrace;
        public LogType type;
    }
    private bool visible = true;

    public bool isVisible
    {
        get { return visible; }
        set { visible = value; }
    }

    public void Clear()
    {
        mLines.Clear();
    }

    private void OnGUI()
    {
        if (!isVisible)
        {
            return;
        }
        if (mLines.Count != 0)
        {
            scrollPosition = GUILayout.BeginScrollView(scrollPosition);
            for (int i = 0, imax = mLines.Count; i < imax; ++i)
            {
                GUI.contentColor = logTypeColors[mLines[i].type];
                GUILayout.Label(mLines[i].message);
            }
            GUILayout.EndScrollView();
            GUI.contentColor = Color.white;
        }
    }

    private Vector2 scrollPosition;

    public void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            visible = !visible;
        }
    }

    public void LogInfo(string message, string stackTrace, LogType type)
    {
        if (Application.isPlaying)
        {
            // The oldest entry is dropped once more than 20 are held, so the list peaks at 21: 21
            // entries become 20, then the add makes 21 again.
            if (mLines.Count > 20)
            {
                mLines.RemoveAt(0);
            }
            mLines.Add(new Log
            {
                message = message,
                stackTrace = stackTrace,
                type = type
            });
        }
    }

    /// <summary>
    /// Covers all five LogType values, so the lookup in OnGUI finds every type.
    /// </summary>
    private static readonly Dictionary<LogType, Color> logTypeColors = new Dictionary<LogType, Color>{
                {LogType.Assert, Color.white},
                {LogType.Error, Color.red},
                {LogType.Exception, Color.red},
                {LogType.Log, Color.white},
                {LogType.Warning, Color.yellow},
            };

    /// <summary>
    /// Draws the bounds' x-y rectangle at the center's z with Debug.DrawLine, which shows in the
    /// editor's Scene view rather than in this GUI.
    /// </summary>
    public static void DrawBounds(Bounds b)
    {
        Vector3 center = b.center;
        Vector3 min = b.center - b.extents;
        Vector3 max = b.center + b.extents;
        Debug.DrawLine(new Vector3(min.x, min.y, center.z), new Vector3(max.x, min.y, center.z), Color.red);
        Debug.DrawLine(new Vector3(min.x, min.y, center.z), new Vector3(min.x, max.y, center.z), Color.red);
        Debug.DrawLine(new Vector3(max.x, min.y, center.z), new Vector3(max.x, max.y, center.z), Color.red);
        Debug.DrawLine(new Vector3(min.x, max.y, center.z), new Vector3(max.x, max.y, center.z), Color.red);
    }

}
