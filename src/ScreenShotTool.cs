/*
 * Captures either the screen or a given RenderTexture into an RGB24 Texture2D held in
 * ScreenShotPic. Both entry points call Initialize on first use, which sets TexPath in persistent
 * data, then start a coroutine. Each coroutine waits for the end of the frame before reading
 * pixels and moves State from CreateTex to ShowTex, then one frame later to None or WriteToLocal.
 * Only one callback of each kind is stored, so an overlapping call replaces the earlier one.
 */
using System;
using System.Collections;
using UnityEngine;

public class ScreenShotTool : MonoSingleton<ScreenShotTool>
{
    public enum EScreenShotState
    {
        None,
        CreateTex,
        ShowTex,
        WriteToLocal,
    }

    public string TexPath;
    private Action<Texture2D> _writeCompleted;
    private Action<Texture2D> _screenshotCompleted;
    public Texture2D ScreenShotPic;
    private int _compressQuality = 20;
    public EScreenShotState State;

    private bool _initialized;

    public void Initialize()
    {
        TexPath = Application.persistentDataPath + "/screenShot.png";
        _initialized = true;
    }

    public void TakeRT(RenderTexture rtt, Action<Texture2D> writeCompleted)
    {
        if (!_initialized)
            Initialize();
        // A null texture returns before the callback is stored or a coroutine started.
        if (rtt == null)
            return;
        _writeCompleted = writeCompleted;
        StartCoroutine(RTTOTexture(rtt));
    }

    public void TakeScreenShot(Action<Texture2D> screenshotCompleted)
    {
        if (!_initialized)
            Initialize();
        _screenshotCompleted = screenshotCompleted;
        StartCoroutine(ScreenShot());
    }

    /// <summary>
    /// rtt转换成tex
    /// </summary>
    IEnumerator RTTOTexture(RenderTexture rtt)
    {
        State = EScreenShotState.CreateTex;
        // Waits until the frame has finished rendering so ReadPixels sees complete output.
        yield return new WaitForEndOfFrame();
        // ReadPixels reads from the active render target, so the given texture is made active and
        // the previous one restored afterwards.
        var currentActiveRT = RenderTexture.active;
        var width = rtt.width;
        var height = rtt.height;
        ScreenShotPic = new Texture2D(width, height, TextureFormat.RGB24, false);
        RenderTexture.active = rtt;
        ScreenShotPic.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        ScreenShotPic.Apply();
        RenderTexture.active = currentActiveRT;
        State = EScreenShotState.ShowTex;
        yield return null;
        State = EScreenShotState.WriteToLocal;
    }

    IEnumerator ScreenShot()
    {
        State = EScreenShotState.CreateTex;
        yield return new WaitForEndOfFrame();
        var width = Screen.width;
        var height = Screen.height;
        ScreenShotPic = new Texture2D(width, height, TextureFormat.RGB24, false);
        // With no RenderTexture switched in, this reads the current target at full screen size.
        ScreenShotPic.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        ScreenShotPic.Apply();
        State = EScreenShotState.ShowTex;
        yield return null;
        // The field is read after the yields, so a TakeScreenShot call made meanwhile decides
        // which callback runs.
        if (_screenshotCompleted != null)
        {
            _screenshotCompleted(ScreenShotPic);
        }

        State = EScreenShotState.None;
    }
}
