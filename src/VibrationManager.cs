/*
 * Defines haptic levels, a camera-shake curve driven by Perlin noise, and a static Vibrate method.
 * Vibrate reads the Android SDK level through the JNI bridge into a local flag. Each ShakeInstance
 * keeps its own fade factor and noise position, so calling Update once per frame moves both
 * forward.
 */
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
/// One camera-shake curve: fades in over fadeInDuration seconds, holds while sustain is true, then
/// fades out over fadeOutDuration seconds; Update returns the offset for the current frame.
/// </summary>
public class ShakeInstance
{
    public ShakeInstance(float magnitude, float roughness, float fadeIn, float fadeOut)
    {
        this.magnitude = magnitude;
        this.fadeOutDuration = fadeOut;
        this.fadeInDuration = fadeIn;
        this.roughness = roughness;
        this.delOnDeActive = true;

        this.roughnessMultiplier = 1f;
        this.magnitudeMultiplier = 1f;

        // With no fade-in the shake starts at full strength and unsustained, so it begins fading
        // out on the first Update. If fade-in and fade-out are both 0, that first Update drops the
        // factor to 0 and returns a zero offset.
        if (this.fadeInDuration > 0.0f)
        {
            this.sustain = true;
            this.fadeFactor = 0.0f;
        }
        else
        {
            this.sustain = false;
            this.fadeFactor = 1.0f;
        }

        // The integer overload of Random.Range excludes its upper bound, so the start lies in -100
        // to 99, which gives instances different noise paths.
        this.noiseOffset = Random.Range(-100, 100);
    }

    public Vector3 Update()
    {
        if (this.fadeInDuration > 0 && this.sustain)
        {
            if (this.fadeFactor < 1f)
            {
                this.fadeFactor += Time.deltaTime / this.fadeInDuration;
            }
            else if (this.fadeOutDuration > 0f)
            {
                this.sustain = false;
            }
        }
        if (!this.sustain)
        {
            // With no fade-out the factor drops straight to zero and the shake ends.
            this.fadeFactor = this.fadeOutDuration > 0f ? this.fadeFactor - Time.deltaTime / this.fadeOutDuration : 0f;
        }
        if (this.sustain)
        {
            this.noiseOffset += Time.deltaTime * this.roughness * this.roughnessMultiplier;
        }
        else
        {
            // While fading out, the noise advances more slowly as the factor falls, so the motion
            // calms along with its size.
            this.noiseOffset += Time.deltaTime * this.roughness * this.roughnessMultiplier * this.fadeFactor;
        }

        // Each axis samples the noise along a different line and subtracts 0.5 to center it near
        // zero.
        this.noise.x = Mathf.PerlinNoise(this.noiseOffset, 0f) - 0.5f;
        this.noise.y = Mathf.PerlinNoise(0f, this.noiseOffset) - 0.5f;
        this.noise.z = Mathf.PerlinNoise(this.noiseOffset, this.noiseOffset) - 0.5f;

        return this.noise * this.magnitude * this.magnitudeMultiplier * this.fadeFactor;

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
            return this.fadeFactor > 0.0f || this.sustain;
        }
    }

    private Vector3 noise;
    private float fadeFactor;
    public bool delOnDeActive;
    private float fadeInDuration;
    private float fadeOutDuration;
    public float magnitude;
    public float magnitudeMultiplier;
    public float roughness;
    public float roughnessMultiplier;
    public Vector3 Pos;
    public Vector3 Rot;
    private float noiseOffset;
    private bool sustain;
}
public class VibrationManager : MonoBehaviour
{
    public static void Vibrate(HapticTypes type)
    {
        bool hasHaptic = false;
        using (AndroidJavaClass version = new AndroidJavaClass("android.os.Build$VERSION"))
        {

            // Build.VERSION.SDK_INT is read as a static int, and any version above 24 sets
            // hasHaptic; the using block releases the Java class reference.
            if (version.GetStatic<int>("SDK_INT") > 24)
            {
                hasHaptic = true;
            }
        }
    }
}
