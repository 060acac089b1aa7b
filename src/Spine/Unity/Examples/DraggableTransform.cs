/*
 * Moves the object with the mouse while it is dragged. Update records the mouse's world-space
 * motion each frame, and OnMouseDrag, which Unity sends only to objects with a collider, applies
 * that motion.
 */
using UnityEngine;

namespace Spine.Unity.Examples
{
	public class DraggableTransform : MonoBehaviour
	{
		private Vector2 mousePreviousWorld;
		private Vector2 mouseDeltaWorld;
		private Camera mainCamera;
		private void Start ()
		{
			this.mainCamera = Camera.main;
		}
		private void Update ()
		{
			Vector2 mousePosition = Input.mousePosition;
			Vector2 mousePositionWorld = this.mainCamera.ScreenToWorldPoint(new Vector3(mousePosition.x, mousePosition.y, -this.mainCamera.transform.position.z));
			this.mouseDeltaWorld = mousePositionWorld - this.mousePreviousWorld;
			this.mousePreviousWorld = mousePositionWorld;
		}
		private void OnMouseDrag ()
		{
			transform.Translate(this.mouseDeltaWorld);
		}
	}
}
