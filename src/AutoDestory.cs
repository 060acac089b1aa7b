/*
 * Destroys its own GameObject delayTime seconds after Start, one second by default.
 */
using UnityEngine;

public class AutoDestory : MonoBehaviour {

    public float delayTime = 1;

    void Start()
    {
        Destroy(gameObject, delayTime);
    }
}
