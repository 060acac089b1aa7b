/*
 * Animates a light streak across a UI Image by pushing parameters to a material owned by this
 * instance. Awake clones the Image's material and stores the sprite's rectangle as fractions of
 * its texture, so the shader can map onto that region. A coroutine raises moveTime each frame from
 * 0 to speed, calling SetShader each time, then pauses a random 2 to 4 seconds and repeats.
 * Enabling restarts the loop and disabling stops it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class FlowLight : MonoBehaviour {

    private float xOffsetRate;
    private float yOffsetRate;

    private float widthRate = 1;
    private float heightRate = 1;

    public Color color = Color.yellow;
    public Shader shader;
    public float power = 0.55f;
    public float speed = 5f;
    // 流光宽度
    public float largeWidth = 0.003f;
    public float littleWidth = 0.0003f;
    public float length = 0.1f;
    public float skewRadio = 0.2f;//倾斜程度0不倾斜，1最倾斜

    public float moveTime;

    private float endMoveTime;

    MaskableGraphic maskableGraphic;
    Image image;
    Material imageMat;

    void Awake()
    {
        maskableGraphic = GetComponent<MaskableGraphic>();

        if (maskableGraphic)
        {
            image = maskableGraphic as Image;
            if (image)
            {
                // An own copy, so images sharing one material don't overwrite each other's values.
                imageMat = new Material(image.material);
                image.material = imageMat;

                // For example, a 64-pixel-wide region at xMin 128 in a 256-wide texture gives
                // widthRate 0.25 and xOffsetRate 0.5.
                widthRate = image.sprite.textureRect.width * 1.0f / image.sprite.texture.width;
                heightRate = image.sprite.textureRect.height * 1.0f / image.sprite.texture.height;

                xOffsetRate = image.sprite.textureRect.xMin * 1.0f / image.sprite.texture.width;
                yOffsetRate = image.sprite.textureRect.yMin * 1.0f / image.sprite.texture.height;
            }
        }
    }

    public void OnWaitAnim(float time)
    {
        // Stopping by the same string name ends any running loop first, so repeated calls from
        // OnEnable and Start leave only one.
        StopCoroutine("SlowLight");
        endMoveTime = time;
        StartCoroutine("SlowLight");
    }

    IEnumerator SlowLight()
    {
        while(true)
        {
            moveTime = 0;
            // speed serves as the sweep length in seconds; with 5, moveTime climbs about five
            // seconds before the pause.
            while (moveTime < speed)
            {
                moveTime += Time.deltaTime;
                SetShader();
                yield return null;
            }
            // The int overload of Random.Range excludes its maximum, so the pause is 2, 3 or 4
            // seconds.
            yield return new WaitForSeconds(Random.Range(2, 5));
        }
    }
    
    void OnDisable()
    {
        StopCoroutine("SlowLight");
    }

    void OnEnable()
    {
        SetShader();
        OnWaitAnim(speed);
    }

    // Use this for initialization
    void Start ()
    {
        SetShader();
        OnWaitAnim(speed);
    }
	
	// Update is called once per frame
	void Update () {
		
	}

    public void SetShader()
    {
        // The clamps write back into the public fields, so skewRadio 1.5 becomes 1 and length 0.7
        // becomes 0.5.
        skewRadio = Mathf.Clamp(skewRadio, 0, 1);
        length = Mathf.Clamp(length, 0, 0.5f);

        // Requires that Awake found an Image, since only then is imageMat created.
        imageMat.SetColor("_FlowlightColor", color);
        imageMat.SetFloat("_Power", power);
        imageMat.SetFloat("_MoveSpeed", speed);
        imageMat.SetFloat("_LargeWidth", largeWidth);
        imageMat.SetFloat("_LittleWidth", littleWidth);
        imageMat.SetFloat("_SkewRadio", skewRadio);
        imageMat.SetFloat("_Lengthlitandlar",length);
        imageMat.SetFloat("_MoveTime", moveTime);

        imageMat.SetFloat("_WidthRate", widthRate);
        imageMat.SetFloat("_HeightRate", heightRate);
        imageMat.SetFloat("_XOffset", xOffsetRate);
        imageMat.SetFloat("_YOffset", yOffsetRate);

    }

    /// <summary>
    /// Pushes only the time value, leaving the other material parameters as last set.
    /// </summary>
    public void SetShaderTime()
    {
        imageMat.SetFloat("_MoveTime", moveTime);
    }
}
