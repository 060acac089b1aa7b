/*
 * Eases toward the target plus offset, clamped on each axis into the min–max box. It runs in
 * LateUpdate, so the target's movement for this frame is already applied.
 */
using UnityEngine;

namespace Spine.Unity.Examples
{
	public class ConstrainedCamera : MonoBehaviour
	{
		public Transform target;
		public Vector3 offset;
		public Vector3 min;
		public Vector3 max;
		public float smoothing = 5f;
		private void LateUpdate ()
		{
			Vector3 goalPoint = this.target.position + this.offset;
			goalPoint.x = Mathf.Clamp(goalPoint.x, this.min.x, this.max.x);
			goalPoint.y = Mathf.Clamp(goalPoint.y, this.min.y, this.max.y);
			goalPoint.z = Mathf.Clamp(goalPoint.z, this.min.z, this.max.z);
			// With smoothing 5 at 50 fps, t = 0.1, so the camera closes a tenth of the remaining
			// gap each frame.
			transform.position = Vector3.Lerp(transform.position, goalPoint, this.smoothing * Time.deltaTime);
		}
	}
}
