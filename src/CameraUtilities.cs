using UnityEngine;

public static class CameraUtilities
{
    /// <summary>
    /// The product of each axis, e.g. (1,2,3) and (2,0,1) give (2,0,3).
    /// </summary>
    public static Vector3 MultiplyVectors(Vector3 v, Vector3 w)
    {
        return new Vector3(v.x * w.x, v.y * w.y, v.z * w.z);
    }
}
