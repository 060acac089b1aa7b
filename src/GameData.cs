/*
 * Holds scene-configured settings on one component reached through MonoSingleton<GameData>: prefab
 * references, sizes and scales, block colors, animation curves with their timings, particle prefab
 * arrays and Spine skeleton graphics. It has no methods, so every value comes from the inspector
 * or the field initializers shown here.
 */
using UnityEngine;
using Spine.Unity;

public class GameData : MonoSingleton<GameData> {
	public GameObject[] baseGameObject;

	public GameObject[] tipGameObject;

	public GameObject unUsedGameObject;

	public GameObject baseGridObject;
	
	public GameObject baseGridShadowObject;
	
	public float gridShadowSize;
	
	public float gridSize;
	
	public float girdSpriteSize;

	/// <summary>
	/// Like the other initialized public fields, this default is what Unity serializes when the
	/// component is first added; a value saved in the scene overrides it.
	/// </summary>
	public float RemainWidthScale = 0.1f;
	
	public float RemainHeightScale = 0.5f;

	/// <summary>
	/// Has no initializer, so its length and colors come entirely from the scene data.
	/// </summary>
	public Color[] ColorsOfBlock;

	public GameObject LeftUpBorderGameObject;
	
	public GameObject RightUpBorderGameObject;
	
	public GameObject TopLeftBorderGameObject;
	
	public GameObject BottomLeftBorderGameObject;
	
	public GameObject LeftDownBorderGameObject;
	
	public GameObject RightDownBorderGameObject;
	
	public GameObject TopRightBorderGameObject;
	
	public GameObject BottomRightBorderGameObject;
	
	
	public GameObject LeftTopCornerGameObject;
	
	public GameObject RightTopCornerGameObject;
	
	public GameObject LeftBottomCornerGameObject;
	
	public GameObject RightBottomCornerGameObject;
	
	
	public GameObject InSideLeftTopCornerGameObject;
	
	public GameObject InSideRightTopCornerGameObject;
	
	public GameObject InSideLeftBottomCornerGameObject;
	
	public GameObject InSideRightBottomCornerGameObject;

    [SerializeField]
    public GameObject[] GridSpriteGameObjects;

    // Animation data
    public AnimationCurve RotateCurve;
    public AnimationCurve FailRotateCurve;
    public AnimationCurve ShineColorCurve;
    public AnimationCurve SuccessAnimCurve;
    public AnimationCurve CurrentLevelButtonRotCurve;

    public float RotateTime = 0.5f;
    public float ControlSensitivity = 20f;
    public Color HighLightColor;
    public float SuccessAnimYOffset = 3f;
    public float SuccessAnimDelay = 0.05f;
    public float SuccessAnimDuration = 0.2f;
    public float CurrentLevelButtonRotDuration = 0.5f;

    // Boom Effect
    public GameObject[] BrokenParticles;
    public GameObject[] BrokenParticlesM2;
	public GameObject[] BrokenParticlesM4;

    public int TooManyRestartCount = 3;
    public float GridContentScale = 0.98f;
    public float HightLightSpeed = 6f;

	public float BrokenVertDelay = 0.1f;

	public float BrokenHorDelay = 0.1f;

	/// <summary>
	/// SkeletonGraphic is the UI skeleton component from the Spine.Unity runtime imported at the
	/// top.
	/// </summary>
	public SkeletonGraphic[] LeafSkeletons;
}
