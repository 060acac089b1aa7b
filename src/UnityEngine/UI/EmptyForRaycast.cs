/*
 * Invisible UI graphic: it clears its mesh so nothing is drawn, while remaining a Graphic that can
 * act as a raycast target over its rect.
 */
using UnityEngine;

namespace UnityEngine.UI
{
    public class EmptyForRaycast : MaskableGraphic
    {
        protected EmptyForRaycast()
        {
            useLegacyMeshGeneration = false;
        }

        protected override void OnPopulateMesh(VertexHelper vh)
        {
            // Clearing the helper leaves zero vertices, so nothing is rendered.
            vh.Clear();
        }
    }
}
