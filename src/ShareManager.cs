/*
 * Shares text, or a screenshot with text, through NatShare; the image is shared only once
 * ScreenShotTool passes the captured texture to the callback.
 */
using UnityEngine;
using UnityEngine.Events;
using NatShareU;

public class ShareManager : Singleton<ShareManager>
{

    public void ShareImage(string content)
    {
        MonoSingleton<ScreenShotTool>.Instance.TakeScreenShot(
            (Texture2D img) => {
                NatShare.Share(img, content, null);
            }
        );
    }

    public void ShareText(string content)
    {

        NatShare.ShareTxt(content, null);
    }
}
