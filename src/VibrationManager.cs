using UnityEngine;

public enum HapticTypes
{
    None,
    VeryLightSelection,
    LightSelection,
    MediumSelection,
    HeavySelection,
}
/// <summary>
/// One camera-shake curve: fades in over fdInDur seconds, holds while sust is true, then fades out
/// over fdOutDur seconds; Update returns the offset for the current frame.
/// </summary>
public class ShakeInstance
{
    public ShakeInstance(float mag, float roug, float fadeIn, float fadeOut)
    {
        this.magnitude = mag;
        this.fdOutDur = fadeOut;
        this.fdInDur = fadeIn;
        this.roughness = roug;
        this.delOnDeActive = true;

        this.roughMode = 1f;
        this.magnMode = 1f;

        // With no fade-in the shake starts at full strength (factor 1) and begins fading out on
        // the first Update.
        if (this.fdInDur > 0.0f)
        {
            this.sust = true;
            this.curFTCache = 0.0f;
        }
        else
        {
            this.sust = false;
            this.curFTCache = 1.0f;
        }

        // A random start offset into the noise, so shakes started together don't trace the same
        // path.
        this.deltaTime = Random.Range(-100, 100);
    }

    public Vector3 Update()
    {
        // Once the fade-in factor reaches 1, sustain ends only if a fade-out duration is set;
        // otherwise the shake holds at full strength.
        if (this.fdInDur > 0 && this.sust)
        {
            if (this.curFTCache < 1f)
            {
                this.curFTCache += Time.deltaTime / this.fdInDur;
            }
            else if (this.fdOutDur > 0f)
            {
                this.sust = false;
            }
        }
        if (!this.sust)
        {
            // With no fade-out the factor drops straight to zero and the shake ends.
            this.curFTCache = this.fdOutDur > 0f ? this.curFTCache - Time.deltaTime / this.fdOutDur : 0f;
        }
        if (this.sust)
        {
            this.deltaTime += Time.deltaTime * this.roughness * this.roughMode;
        }
        else
        {
            // During fade-out the noise also slows, so the motion calms as well as shrinks.
            this.deltaTime += Time.deltaTime * this.roughness * this.roughMode * this.curFTCache;
        }

        // PerlinNoise returns about 0..1; subtracting 0.5 centres each axis on zero, so offsets
        // lie roughly within ±0.5 × magnitude.
        this.amt.x = Mathf.PerlinNoise(this.deltaTime, 0f) - 0.5f;
        this.amt.y = Mathf.PerlinNoise(0f, this.deltaTime) - 0.5f;
        this.amt.z = Mathf.PerlinNoise(this.deltaTime, this.deltaTime) - 0.5f;

        return this.amt * this.magnitude * this.magnMode * this.curFTCache;

    }

    public ShakeState CurrentState
    {
        get
        {
            if (this.IsShaking)
            {
                return ShakeState.normal;
            }
            else
            {
                return ShakeState.deactive;
            }
        }
    }

    private bool IsShaking
    {
        get
        {
            // Stays active while sustaining, even if the fade factor has not yet risen above zero.
            return this.curFTCache > 0.0f || this.sust;
        }
    }

    private Vector3 amt;
    private float curFTCache;
    public bool delOnDeActive;
    private float fdInDur;
    private float fdOutDur;
    public float magnitude;
    public float magnMode;
    public float roughness;
    public float roughMode;
    public Vector3 Pos;
    public Vector3 Rot;
    private float deltaTime;
    private bool sust;
}
public class VibrationManager : MonoBehaviour
{
    public static void Vibrate(HapticTypes type)
    {
        bool hasHaptic = false;
        using (AndroidJavaClass version = new AndroidJavaClass("android.os.Build$VERSION"))
        {

            if (version.GetStatic<int>("SDK_INT") > 24)
            {
                hasHaptic = true;
            }
        }
    }
}
