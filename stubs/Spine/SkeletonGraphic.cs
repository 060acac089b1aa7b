// Stand-in for Spine.Unity (the Spine runtime is not available here): SkeletonGraphic, a UI graphic whose animation speed is timeScale.
namespace Spine.Unity
{
    public class SkeletonGraphic : UnityEngine.UI.MaskableGraphic
    {
        public float timeScale = 1f;
    }
}
