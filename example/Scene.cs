// The host's part, standing in for the Unity player and the game's scene: this file builds what the
// scene holds (objects, components, GameData's values and its blank prefab placeholders) and loads it.
using System;
using System.Linq;
using System.Reflection;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    static class Scene
    {
        // Art size in pixels of the cell, border and corner placeholders (GameData.gridSize, gridShadowSize).
        const float Art = 100;
        static readonly MethodInfo createAsset = typeof(GameObject).GetMethod("CreateAsset", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { typeof(string) }, null);

        // A prefab: an asset object, never updated or found.
        static GameObject Asset(string name, GameObject parent = null)
        {
            var go = (GameObject)createAsset.Invoke(null, new object[] { name });
            if (parent != null) go.transform.SetParent(parent.transform, false);
            return go;
        }

        static GameObject Obj(string name, Transform parent, params Type[] components)
        {
            var go = new GameObject(name, components);
            if (parent != null) go.transform.SetParent(parent, false);
            return go;
        }

        // A UI node stretched over its parent.
        static GameObject UI(string name, Transform parent, params Type[] more)
        {
            var go = Obj(name, parent, new[] { typeof(RectTransform) }.Concat(more).ToArray());
            var r = (RectTransform)go.transform;
            r.anchorMin = Vector2.zero; r.anchorMax = Vector2.one; r.sizeDelta = Vector2.zero;
            return go;
        }

        static GameObject MakeCanvas(string name, Transform parent)
        {
            var go = UI(name, parent, typeof(Canvas), typeof(CanvasScaler), typeof(GraphicRaycaster));
            go.GetComponent<CanvasScaler>().referenceResolution = new Vector2(1080, 1920);
            return go;
        }

        static GameObject Cam(string name, Transform parent, Vector3 position, params Type[] more)
        {
            var go = Obj(name, parent, new[] { typeof(Camera) }.Concat(more).ToArray());
            go.GetComponent<Camera>().fieldOfView = 60;
            go.transform.localPosition = position;
            return go;
        }

        // A blank cell, border or corner sprite of Art x Art pixels.
        static GameObject Cell(string name)
        {
            var go = Asset(name);
            go.AddComponent<RectTransform>().sizeDelta = new Vector2(Art, Art);
            go.AddComponent<Image>();
            return go;
        }

        static GameObject[] Cells(string name, int from, int n) { return Enumerable.Range(from, n).Select(i => Cell(name + (i < 0 ? "" : i.ToString()))).ToArray(); }

        // 8 burst placeholders whose first child has children (BrokenSingleVert scales them).
        static GameObject[] Broken(string name)
        {
            return Enumerable.Range(0, 8).Select(i => { var p = Asset(name + i); var c = Asset("Particles", p); Asset("Shards", c); Asset("Dust", c); return p; }).ToArray();
        }

        static AnimationCurve Curve(params float[] tv)
        {
            return new AnimationCurve(Enumerable.Range(0, tv.Length / 2).Select(i => new Keyframe(tv[2 * i], tv[2 * i + 1])).ToArray());
        }

        public static void Build()
        {
            EngineHost.BeginScene();

            var main = Obj("Main", null, typeof(Main), typeof(GameData), typeof(MyGameManager), typeof(GameDrawManager), typeof(AudioSource), typeof(MyAudioManager));
            var audio = main.GetComponent<MyAudioManager>();
            audio.audioSource = main.GetComponent<AudioSource>();
            audio.Clips = new[] { Resources.Load<AudioClip>("Sound/music") };
            audio.musicVolume = 0.5f;

            // The main camera 15 units above the board plane y = 0, looking straight down (screen up = +z).
            // The shaker is its parent at the origin, so a shake swings the camera slightly and ends at rest.
            var rig = Obj("CameraShaker", null, typeof(CustomShaker));
            var cam = Cam("Main Camera", rig.transform, new Vector3(0, 15, 0), typeof(AudioListener));
            cam.tag = "MainCamera";
            cam.transform.localRotation = Quaternion.Euler(90, 0, 0);

            // UI cameras placed so that their canvases (at the origin) show one unit per screen pixel.
            var uiDepth = new Vector3(0, 0, -Screen.height / 2f / Mathf.Tan(30 * Mathf.Deg2Rad));
            var root = Obj("UIRoot", null).transform;
            MakeCanvas("BottomCanvas", root);
            MakeCanvas("MiddleCanvas", root);
            UI("psroot", MakeCanvas("TopCanvas", root).transform);
            Cam("UICamera", root, uiDepth);
            var bgCam = Cam("BGCamera", root, uiDepth);
            bgCam.GetComponent<Camera>().depth = -1;
            var grid = MakeCanvas("GridCanvas", bgCam.transform);
            grid.transform.localPosition = -uiDepth;
            UI("ShadowRoot", grid.transform);
            UI("GridRoot", grid.transform);

            var d = main.GetComponent<GameData>();
            d.LeafSkeletons = new[] { "LeafLeft", "LeafRight" }.Select(n => UI(n, grid.transform, typeof(SkeletonGraphic)).GetComponent<SkeletonGraphic>()).ToArray();
            d.ColorsOfBlock = new[] { new Color(0.91f, 0.3f, 0.24f), new Color(0.95f, 0.61f, 0.07f), new Color(0.95f, 0.85f, 0.2f), new Color(0.18f, 0.8f, 0.44f),
                new Color(0.1f, 0.74f, 0.61f), new Color(0.2f, 0.6f, 0.86f), new Color(0.61f, 0.35f, 0.71f), new Color(0.93f, 0.44f, 0.64f) };
            d.gridSize = d.gridShadowSize = d.girdSpriteSize = Art;
            // The board may use 90% of the width and 60% of the height; the other values keep their initializers.
            d.RemainHeightScale = 0.4f;
            d.RotateTime = 0.3f;
            d.HighLightColor = Color.white;
            d.RotateCurve = d.SuccessAnimCurve = Curve(0, 0, 1, 1);
            d.FailRotateCurve = d.ShineColorCurve = d.CurrentLevelButtonRotCurve = Curve(0, 0, 0.5f, 1, 1, 0);

            // Blocks: unit cubes (collider size 1) that GameDrawManager scales to a cell in x and z.
            d.baseGameObject = new GameObject[8];
            for (int i = 0; i < 8; i++)
            {
                var b = d.baseGameObject[i] = Asset("Block" + i);
                b.transform.localScale = new Vector3(1, 0.2f, 1);
                b.AddComponent<MeshFilter>();
                b.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard")) { name = "Block" + i, color = d.ColorsOfBlock[i] };
                b.AddComponent<BoxCollider>();
            }
            // The plain cell, then one per tip colour (GetGridSpriteGameObject(type) is [type + 1]).
            d.GridSpriteGameObjects = Cells("GridSprite", -1, 17);
            d.tipGameObject = Cells("TipGrid", 0, 16);
            d.baseGridObject = Cell("GridCell");
            foreach (var f in typeof(GameData).GetFields().Where(f => f.Name.EndsWith("BorderGameObject") || f.Name.EndsWith("CornerGameObject")))
                f.SetValue(d, Cell(f.Name.Replace("GameObject", "")));
            d.BrokenParticles = Broken("Broken");
            d.BrokenParticlesM2 = Broken("BrokenM2_");
            d.BrokenParticlesM4 = Broken("BrokenM4_");

            EngineHost.LoadScene();
        }
    }
}
