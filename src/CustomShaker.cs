/*
 * Combines active shake instances each frame into a local position and rotation offset for this
 * object. Shake appends an instance; Update removes deactivated ones flagged for deletion, leaves
 * other deactivated ones in place, and adds each active one's output scaled by its position and
 * rotation factors. Awake registers the shaker by GameObject name and as the static instance, so
 * the last one awakened wins.
 */
using UnityEngine;
using System.Collections.Generic;

public class CustomShaker : MonoBehaviour {

	/// <summary>
	/// Names must be unique, since Dictionary.Add in Awake throws on a duplicate key.
	/// </summary>
	static Dictionary<string, CustomShaker> shakeInsList = new Dictionary<string, CustomShaker>();

    static CustomShaker _instance;
    public List<ShakeInstance> shakeInstances = new List<ShakeInstance>();

    /// <summary>
    /// Returns a copy of the list containing the current ShakeInstances.
    /// </summary>
    public List<ShakeInstance> ShakeInstances
    {
        get
        {
            return new List<ShakeInstance>(shakeInstances);
        }
    }

    public static CustomShaker Instance()
    {
        return _instance;
    }

    void Awake()
    {
        _instance = this;
		shakeInsList.Add(gameObject.name, this);
    }

    void OnDestroy()
    {
		shakeInsList.Remove(gameObject.name);
    }

    /// <summary>
    /// Adds a ShakeInstance to the list, and returns back the shake for external manipulation.
    /// </summary>
    public ShakeInstance Shake(ShakeInstance shake) {
        shakeInstances.Add(shake);
        return shake;
    }

    void Update () {

        posShake = Vector3.zero;
        rotShake = Vector3.zero;

        for (int i = 0; i < shakeInstances.Count; i++)
        {
            if (i >= shakeInstances.Count)
            {
                break;
            }

            ShakeInstance instance = shakeInstances[i];

            if (instance.CurrentState == ShakeState.deactive && instance.delOnDeActive)
            {
                // Stepping i back keeps the instance shifted into slot i from being skipped.
                shakeInstances.RemoveAt(i); i--;
            }
            else if (instance.CurrentState != ShakeState.deactive)
            {
                Vector3 shake = instance.Update();
                posShake += CameraUtilities.MultiplyVectors(shake, instance.Pos);
                rotShake += CameraUtilities.MultiplyVectors(shake, instance.Rot);
            }
        }

        // Both values are recomputed from zero every frame, so with no active shakes the object
        // sits at zero offset.
        transform.localPosition = posShake;
        transform.localEulerAngles = rotShake;
    }


    Vector3 posShake;
    Vector3 rotShake;
}
