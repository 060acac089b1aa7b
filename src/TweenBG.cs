/*
 * Scrolls a RawImage's texture sideways by setting uvRect's x each frame to (Time.time * speed)
 * mod 1, for example 0.5 at 2.5 seconds with speed 1. Enabling or disabling restores the full,
 * unshifted rect.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RawImage))]
public class TweenBG : MonoBehaviour {

    // Scrolling speed
    public float speed = 1.0F;
    public RawImage image;

    void Awake(){
        image = transform.GetComponent<RawImage>();
    }
    
    void OnEnable(){
        image.uvRect = new Rect(0, 0, 1, 1);
    }

    void OnDisable(){
        image.uvRect = new Rect(0, 0, 1, 1);
    }

    public void Update()
    {
        // Calculate new rect position
        image.uvRect = new Rect(Time.time * speed % 1, 0, 1f,1f);
    }

}
