/*
 * Draws a grid puzzle board and animates its moves. Callers queue DrawActionType values with
 * AddDrawAction; each Update handles the whole queue in order and then empties it. SetBackGround
 * lays out tiles and border pieces under a canvas root in screen pixels. It also records the
 * screen-to-world mapping (StartGridWorldPosition, GridScaleInWorld) that AddBlock, RefreshBlocks
 * and the fold animations use to place blocks on the world X-Z plane. Blocks live in blockDic and
 * tiles in gridList, both keyed by row * width + column of the level that MyGameManager returns at
 * each call. The fold, undo and fail animations rotate temporary copies about a hinge, and the
 * tween in progress is kept so a newer block change can finish it first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Spine.Unity;

/// <summary>
/// Start must have run before the first AddDrawAction call, because actionList is only created
/// there and Add on a null list throws.
/// </summary>
public class GameDrawManager : MonoSingleton<GameDrawManager>
{
    /// <summary>
    /// Each queued value is matched against these cases in Update. SetBackGround has to come before
    /// InitBlock, AddBlock and the animations. Those place objects from StartGridWorldPosition and
    /// GridScaleInWorld, and RefreshBlocks indexes gridList, which only the background builders
    /// fill.
    /// </summary>
    public enum DrawActionType
    {
        SetBackGround = 1,
        InitBlock = 2,
        ClearAll = 3,
        AddBlock = 4,
        Undo = 5,
        AddFail = 6,
        Success = 7
    }
    /// <summary>
    /// One board tile. SetBackGround sets ColorType to the level config value when tips are shown
    /// and that value is below 16, and to -1 otherwise; RetrieveGameGrid files the tile under pool
    /// slot ColorType + 2.
    /// </summary>
    class GridInfo
    {
        public int ColorType;
        public GameObject GridGo;
    }

    /// <summary>
    /// Holds the last fold, undo or fail tween started. Update finishes it before the next block
    /// change or background, so a new fold does not begin while the old one is still turning.
    /// </summary>
    private Tweener CopyTweenerCache;//操作动画
    
    Vector2 CentorPositionInScene;//关卡在屏幕中央
    /// <summary>
    /// Screen-pixel centre of cell (row 0, column 0); cell (row i, column j) is centred at this
    /// point plus (j, i) times LevelGridSize.
    /// </summary>
    Vector2 StartGridPositionInScene;//方格起始点
    int LevelShowWidth;//关卡显示宽度
    int LevelShowHeight;//关卡显示高度
    int LevelGridSize;//每一个格子显示是大小
    /// <summary>
    /// World width spanned by LevelGridSize pixels at 15 units in front of the main camera; level
    /// columns and rows are multiplied by it to place blocks on world x and z.
    /// </summary>
    float GridScaleInWorld;//每一个格子在世界空间的大小
    /// <summary>
    /// World point of cell (0,0)'s centre at depth 15; blocks use only its x and z, and their y is
    /// fixed at 0.
    /// </summary>
    Vector3 StartGridWorldPosition;//关卡在世界空间中的坐标
    
    List<GameObject> shadowList = new List<GameObject>();
    /// <summary>
    /// One entry per level cell in row-major order, with null for holes, so index row * width +
    /// column addresses the same cell as a blockDic key.
    /// </summary>
    List<GridInfo> gridList = new List<GridInfo>();
    /// <summary>
    /// Block objects keyed by row * width + column; at most one object per cell.
    /// </summary>
    Dictionary<int, GameObject> blockDic = new Dictionary<int, GameObject>();
    List<GameObject> tipList = new List<GameObject>();
    List<GameObject> unUsedList = new List<GameObject>();
    
    /// <summary>
    /// Pool of parked tiles, one list per ColorType at slot ColorType + 2. Start creates 26 slots,
    /// so types -2 to 23 are addressable, and any other type throws ArgumentOutOfRangeException in
    /// RetrieveGameGrid and GetGameGrid.
    /// </summary>
    List<List<GameObject>> GOCacheList = new List<List<GameObject>>();
    /// <summary>
    /// Parking spot for pooled tiles; they stay active there, and whoever takes one from
    /// GetGameGrid must set its position.
    /// </summary>
    private Vector3 outPosition = new Vector3(1000, 1000, 1000);

    /// <summary>
    /// Filled by AddDrawAction and drained, then cleared, by every Update.
    /// </summary>
    List<DrawActionType> actionList;
    private GameObject shadowRoot;
    private GameObject gridRoot;
    private GameObject brokenParticleRoot;
    /// <summary>
    /// Cached on first use in BrokenSingleVert so the cast is done once.
    /// </summary>
    private RectTransform Rtrans_brokenParticleRoot;
    /// <summary>
    /// Receives the projected point in BrokenSingleVert; every column coroutine shares it, and each
    /// one reads it right after writing it, before yielding again.
    /// </summary>
    private Vector3 pos;
    void Start()
    {
        actionList = new List<DrawActionType>();

        // Runs 26 times, for i from -2 to 23, so a pool list exists at slot type + 2 for every
        // type from -2 to 23.
        for (int i = -2; i < 24; i++)
        {
            List<GameObject> l = new List<GameObject>();
            GOCacheList.Add(l);
        }
        // The three roots are found once by absolute hierarchy path. If these scene objects are
        // renamed or moved, every later call that uses them hits a null root.
        gridRoot = GameObject.Find("/UIRoot/BGCamera/GridCanvas/GridRoot");
        shadowRoot = GameObject.Find("/UIRoot/BGCamera/GridCanvas/ShadowRoot");
        brokenParticleRoot = GameObject.Find("/UIRoot/TopCanvas/psroot");
        if (gridRoot == null)
        {
            Debug.LogError("no grid root find ");
        }
        // With a scale-with-screen-size canvas, a reference resolution equal to the screen gives a
        // scale factor of 1. The pixel offsets later used as local positions under gridRoot then
        // map one to one onto screen pixels.
        CanvasScaler scaler = gridRoot.transform.parent.GetComponent<CanvasScaler>();
        scaler.referenceResolution = new Vector2(Screen.width, Screen.height);
    }

    /// <summary>
    /// Only queues the action; nothing is drawn until the next Update, and several calls in one
    /// frame run in the order they were made. An action added while Update is working through the
    /// queue, for example from a tween callback fired by Complete(true), is still handled in that
    /// pass, because the loop rereads Count.
    /// </summary>
    public void AddDrawAction(DrawActionType action)
    {
        
        actionList.Add(action);
    }

    /// <summary>
    /// Works through the queue in order. For example, SetBackGround followed by InitBlock in the
    /// same frame builds the board and then creates every block before the frame renders.
    /// </summary>
    void Update()
    {
        if (actionList.Count > 0)
        {
            for (int i = 0; i < actionList.Count; i++)
            {
                if (actionList[i] == DrawActionType.SetBackGround)
                {
                    // A fold still turning ends here, so its callback runs on the board it was
                    // made for before that board is cleared.
                    if (CopyTweenerCache != null && CopyTweenerCache.IsPlaying())
                    {
                        CopyTweenerCache.Complete(true);
                    }
                    CopyTweenerCache = null;
                    SetBackGround();
                }
                else if (actionList[i] == DrawActionType.AddBlock)
                {
                    // Complete(false) jumps the tween to its end without running its OnComplete
                    // callback. The blocks that callback would have revealed are therefore
                    // activated here, before the new change is drawn; the same holds for AddFail
                    // and Undo below.
                    if (CopyTweenerCache != null && CopyTweenerCache.IsPlaying())
                    {
                        CopyTweenerCache.Complete(false);
                        ActiveAllBlock();
                    }
                    // AddBlock creates the new blocks hidden, and ShowCopyDotween reveals them
                    // when its fold lands, so the two run together and in this order.
                    AddBlock();
                    ShowCopyDotween();
                }
                else if (actionList[i] == DrawActionType.AddFail)
                {
                    if (CopyTweenerCache != null && CopyTweenerCache.IsPlaying())
                    {
                        CopyTweenerCache.Complete(false);
                        ActiveAllBlock();
                    }
                    // A failed move adds no blocks; only the fold that stops short is played.
                    ShowFailDotween();
                }
                else if (actionList[i] == DrawActionType.InitBlock)
                {
                    // Creates blocks for every occupied cell and drops stale ones, with no
                    // animation.
                    RefreshBlocks();
                }
                else if (actionList[i] == DrawActionType.Undo)
                {
                    if (CopyTweenerCache != null && CopyTweenerCache.IsPlaying())
                    {
                        CopyTweenerCache.Complete(false);
                        ActiveAllBlock();
                    }
                    // RefreshBlocks removes the undone blocks at once; ShowUndoDotween then plays
                    // the reverse fold with temporary copies.
                    RefreshBlocks();
                    ShowUndoDotween();
                }
                else if (actionList[i] == DrawActionType.Success)
                {
                    // Both start now as coroutines and continue over later frames, apart from the
                    // queue.
                    StartCoroutine(ShowBroken(0.05f));
                    StartCoroutine(ShowLeafWin());
                }
                else if (actionList[i] == DrawActionType.ClearAll)
                {
                    ClearAll();
                }
            }
        }
        // Clearing after the loop means each action queued up to this point is handled exactly
        // once.
        actionList.Clear();
    }

    /// <summary>
    /// Returns tiles to the pool, destroys blocks and the other tracked objects, and empties all
    /// lists. It then destroys every child of the three roots, which also removes the border pieces
    /// SetBackGround creates under gridRoot without tracking and the particles BrokenSingleVert
    /// spawns.
    /// </summary>
    void ClearAll()
    {
        for (int i = 0; i < gridList.Count; i++)
        {
            GridInfo gd = gridList[i];
            if (gd != null)
            {
                // Null entries are holes and carry no tile.
                RetrieveGameGrid(gd.ColorType, gd.GridGo);
            }
        }

        // Destroy only marks objects, so iterating blockDic here does not change the dictionary;
        // it is cleared afterwards.
        foreach (KeyValuePair<int, GameObject> keyValue in blockDic)
        {
            Destroy(keyValue.Value);
        }

        for (int i = 0; i < tipList.Count; i++)
        {
            Destroy(tipList[i]);
        }

        for (int i = 0; i < unUsedList.Count; i++)
        {
            Destroy(unUsedList[i]);
        }
        for (int i = 0; i < shadowList.Count; i++)
        {
            Destroy(shadowList[i]);
        }
        shadowList.Clear();
        gridList.Clear();
        blockDic.Clear();
        tipList.Clear();
        unUsedList.Clear();

        // Destroy takes effect at the end of the frame, so childCount stays fixed during the loop
        // and each child is reached by index.
        for (int i = 0; i < gridRoot.transform.childCount; i++)
        {
            Destroy(gridRoot.transform.GetChild(i).gameObject);
        }
        for (int i = 0; i < shadowRoot.transform.childCount; i++)
        {
            Destroy(shadowRoot.transform.GetChild(i).gameObject);
        }
        for (int i = 0; i < brokenParticleRoot.transform.childCount; i++)
        {
            Destroy(brokenParticleRoot.transform.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// Rebuilds the board for the current level in two passes. The first places one tile per cell
    /// and fills gridList in row-major order. The second places border pieces chosen from each
    /// cell's neighbours. It also sets the layout fields that every other placement method reads.
    /// </summary>
    void SetBackGround()
    {
        ClearAll();
        CountGridCenter();
        Level level = MyGameManager.Instance.GetCurrentLevel();
        bool needShowTips = level.IsShowTips();
        int horizontalNum = level.GetHorizontalNum();
        int verticalNum = level.GetVerticalNum();
        // Usable area after the GameData margins. Example: a 1080x1920 screen with width scale 0.2
        // and height scale 0.4 leaves 864x1152; a 4x5 level gives min(864/4, 1152/5) = min(216,
        // 230) = 216 pixels per cell.
        LevelShowWidth = Screen.width - (int)(Screen.width * MonoSingleton<GameData>.Instance.RemainWidthScale);
        LevelShowHeight = Screen.height - (int)(Screen.height * MonoSingleton<GameData>.Instance.RemainHeightScale);
        int gridSizeW = LevelShowWidth / horizontalNum;
        int gridSizeH = LevelShowHeight / verticalNum;
        LevelGridSize = Math.Min(gridSizeW, gridSizeH);
        // The cap keeps small boards from using cells wider than 30% of the screen; at 1080 pixels
        // wide a cell is at most 324.
        LevelGridSize = Math.Min(LevelGridSize, (int)(Screen.width * 0.3f));
        LevelShowWidth = LevelGridSize * horizontalNum;
        LevelShowHeight = LevelGridSize * verticalNum;
        // Centres the board on CentorPositionInScene: with the 4x5 example and centre (540,
        // 998.4), cell (0,0) is at x = 540 - 1.5 * 216 = 216 and y = 998.4 - 2 * 216 = 566.4.
        StartGridPositionInScene = new Vector2(CentorPositionInScene.x - (horizontalNum - 1) / 2f * LevelGridSize, CentorPositionInScene.y - (verticalNum - 1) / 2f * LevelGridSize);

        // Two screen points LevelGridSize pixels apart at depth 15 give the world width of one
        // cell; Camera.main must exist when this runs.
        Vector3 v1 = Camera.main.ScreenToWorldPoint(new Vector3(0, 0, 15));
        Vector3 v2 = Camera.main.ScreenToWorldPoint(new Vector3(LevelGridSize, 0, 15));
        GridScaleInWorld = v2.x - v1.x;

        StartGridWorldPosition = Camera.main.ScreenToWorldPoint(new Vector3(StartGridPositionInScene.x, StartGridPositionInScene.y, 15));
        List<int> allGridInfo = level.AllGridInfoInConfig;
        // Row i is drawn at y = start + i * LevelGridSize, so higher rows appear higher on screen.
        for (int i = 0; i < verticalNum; i++)
        {
            for (int j = 0; j < horizontalNum; j++)
            {
                int index = i * horizontalNum + j;
                // -2 marks a hole; adding null keeps gridList aligned so index row * width +
                // column still addresses the right cell.
                if (allGridInfo[index] == -2)
                {
                    gridList.Add(null);
                }
                else
                {
                    GridInfo gd = new GridInfo();
                    // Values of 16 or more, and every value when tips are off, fall back to -1,
                    // the plain tile.
                    if (needShowTips && allGridInfo[index] < 16)
                    {
                        gd.ColorType = level.AllGridInfoInConfig[index];
                    }
                    else
                    {
                        gd.ColorType = -1;
                    }
                    Vector3 pos = new Vector3(StartGridPositionInScene.x + j * LevelGridSize, StartGridPositionInScene.y + i * LevelGridSize, 0);
                    // Subtracting half the screen turns a screen pixel into an offset from the
                    // screen centre, which is used as the local position under gridRoot.
                    pos.x = pos.x - Screen.width / 2f;
                    pos.y = pos.y - Screen.height / 2f;
                    GameObject go = GameObject.Instantiate(GetGridSpriteGameObject(gd.ColorType));
                    go.transform.SetParent(gridRoot.transform);
                    go.transform.localPosition = pos;
                    // Tiles are sized by LevelGridSize divided by gridShadowSize, while border
                    // pieces below divide by gridSize.
                    go.transform.localScale = new Vector3(LevelGridSize / MonoSingleton<GameData>.Instance.gridShadowSize, LevelGridSize / MonoSingleton<GameData>.Instance.gridShadowSize, 1);
                    gd.GridGo = go;

                    gridList.Add(gd);

                }
            }
        }

        // Border pass, scanning rows from the last down to 0. For each cell it checks three
        // neighbours: the left one (column j-1), the one in row i+1 at the same column, and the
        // diagonal between them (row i+1, column j-1).
        for (int i = verticalNum - 1; i >= 0; i--)
        {
            for (int j = 0; j < horizontalNum; j++)
            {
                int index = i * horizontalNum + j;
                int leftIndex = index - 1;
                int rightIndex = index + 1;
                int bottomIndex = index + horizontalNum;
                int bottomLeftIndex = index + horizontalNum - 1;
                int bottomRightIndex = index + horizontalNum + 1;
                int topLeftIndex = index - horizontalNum - 1;
                int topRightIndex = index - horizontalNum + 1;

                // Each flag is 1 only when the neighbour exists and is not -2. The edge test comes
                // first, so an index beyond the board is never read.
                int leftIsCell; if (j == 0) { leftIsCell = 0; } else { if (allGridInfo[leftIndex] == -2) { leftIsCell = 0; } else { leftIsCell = 1; } }
                int bottomLeftIsCell; if (i == verticalNum - 1 || j == 0) { bottomLeftIsCell = 0; } else { if (allGridInfo[bottomLeftIndex] == -2) { bottomLeftIsCell = 0; } else { bottomLeftIsCell = 1; } }
                int bottomIsCell; if (i == verticalNum - 1) { bottomIsCell = 0; } else { if (allGridInfo[bottomIndex] == -2) { bottomIsCell = 0; } else { bottomIsCell = 1; } }
                int rightIsCell; if (j == horizontalNum - 1) { rightIsCell = 0; } else { if (allGridInfo[rightIndex] == -2) { rightIsCell = 0; } else { rightIsCell = 1; } }
                int bottomRightIsCell; if (i == verticalNum - 1 || j == horizontalNum - 1) { bottomRightIsCell = 0; } else { if (allGridInfo[bottomRightIndex] == -2) { bottomRightIsCell = 0; } else { bottomRightIsCell = 1; } }
                int topLeftIsCell; if (i == 0 || j == 0) { topLeftIsCell = 0; } else { if (allGridInfo[topLeftIndex] == -2) { topLeftIsCell = 0; } else { topLeftIsCell = 1; } }

                Vector3 posInScene = new Vector3(StartGridPositionInScene.x + j * LevelGridSize, StartGridPositionInScene.y + i * LevelGridSize, 0);
                posInScene.x -= Screen.width / 2f;
                posInScene.y -= Screen.height / 2f;
                Vector3 scale = new Vector3(LevelGridSize / MonoSingleton<GameData>.Instance.gridSize, LevelGridSize / MonoSingleton<GameData>.Instance.gridSize, 1);
                // For a hole, the three flags select one of eight cases. Each places corner or
                // border pieces at neighbouring corners, given as the centre of cell (column j or
                // j-1, row i or i+1).
                if (allGridInfo[index] == -2)
                {
                    // No neighbour is a cell, so no edge meets here. The continue also skips the
                    // two edge checks below, which need a cell to the left or in row i+1 and would
                    // place nothing.
                    if (leftIsCell == 0 && bottomLeftIsCell == 0 && bottomIsCell == 0)
                    {
                        continue;
                    }
                    else if (leftIsCell == 1 && bottomLeftIsCell == 1 && bottomIsCell == 1)
                    {
                        GameObject o1 = GameObject.Instantiate(MonoSingleton<GameData>.Instance.InSideLeftTopCornerGameObject);
                        o1.transform.SetParent(gridRoot.transform);
                        o1.transform.localPosition = posInScene;
                        o1.transform.localScale = scale;
                    }
                    else if (leftIsCell == 1 && bottomLeftIsCell == 1 && bottomIsCell == 0)
                    {
                        // Left and diagonal are cells but row i+1 at this column is not, so two
                        // border halves go at column j-1: one at row i and one at row i+1.
                        GameObject o1 = GameObject.Instantiate(MonoSingleton<GameData>.Instance.RightUpBorderGameObject);
                        o1.transform.SetParent(gridRoot.transform);
                        Vector3 tmpPos = new Vector3(StartGridPositionInScene.x + (j - 1) * LevelGridSize, StartGridPositionInScene.y + i * LevelGridSize, 0);
                        tmpPos.x -= Screen.width / 2f;
                        tmpPos.y -= Screen.height / 2f;

                        o1.transform.localPosition = tmpPos;
                        o1.transform.localScale = scale;

                        GameObject o2 = GameObject.Instantiate(MonoSingleton<GameData>.Instance.RightDownBorderGameObject);
                        o2.transform.SetParent(gridRoot.transform);
                        tmpPos = new Vector3(StartGridPositionInScene.x + (j - 1) * LevelGridSize, StartGridPositionInScene.y + (i + 1) * LevelGridSize, 0);
                        tmpPos.x -= Screen.width / 2f;
                        tmpPos.y -= Screen.height / 2f;
                        o2.transform.localPosition = tmpPos;
                        o2.transform.localScale = scale;
                    }
                    else if (leftIsCell == 0 && bottomLeftIsCell == 1 && bottomIsCell == 1)
                    {
                        GameObject o1 = GameObject.Instantiate(MonoSingleton<GameData>.Instance.BottomRightBorderGameObject);
                        o1.transform.SetParent(gridRoot.transform);
                        Vector3 tmpPos = new Vector3(StartGridPositionInScene.x + (j - 1) * LevelGridSize, StartGridPositionInScene.y + (i + 1) * LevelGridSize, 0);
                        tmpPos.x -= Screen.width / 2f;
                        tmpPos.y -= Screen.height / 2f;
                        o1.transform.localPosition = tmpPos;
                        o1.transform.localScale = scale;
                        GameObject o2 = GameObject.Instantiate(MonoSingleton<GameData>.Instance.BottomLeftBorderGameObject);
                        o2.transform.SetParent(gridRoot.transform);
                        tmpPos = new Vector3(StartGridPositionInScene.x + (j) * LevelGridSize, StartGridPositionInScene.y + (i + 1) * LevelGridSize, 0);
                        tmpPos.x -= Screen.width / 2f;
                        tmpPos.y -= Screen.height / 2f;
                        o2.transform.localPosition = tmpPos;
                        o2.transform.localScale = scale;
                    }
                    else if (leftIsCell == 0 && bottomLeftIsCell == 0 && bottomIsCell == 1)
                    {
                        GameObject o1 = GameObject.Instantiate(MonoSingleton<GameData>.Instance.LeftBottomCornerGameObject);
                        o1.transform.SetParent(gridRoot.transform);
                        Vector3 tmpPos = new Vector3(StartGridPositionInScene.x + (j) * LevelGridSize, StartGridPositionInScene.y + (i + 1) * LevelGridSize, 0);
                        tmpPos.x -= Screen.width / 2f;
                        tmpPos.y -= Screen.height / 2f;
                        o1.transform.localPosition = tmpPos;
                        o1.transform.localScale = scale;
                    }
                    else if (leftIsCell == 0 && bottomLeftIsCell == 1 && bottomIsCell == 0)
                    {
                        GameObject o1 = GameObject.Instantiate(MonoSingleton<GameData>.Instance.RightBottomCornerGameObject);
                        o1.transform.SetParent(gridRoot.transform);
                        Vector3 tmpPos = new Vector3(StartGridPositionInScene.x + (j - 1) * LevelGridSize, StartGridPositionInScene.y + (i + 1) * LevelGridSize, 0);
                        tmpPos.x -= Screen.width / 2f;
                        tmpPos.y -= Screen.height / 2f;
                        o1.transform.localPosition = tmpPos;
                        o1.transform.localScale = scale;
                    }
                    else if (leftIsCell == 1 && bottomLeftIsCell == 0 && bottomIsCell == 0)
                    {
                        GameObject o1 = GameObject.Instantiate(MonoSingleton<GameData>.Instance.RightTopCornerGameObject);
                        o1.transform.SetParent(gridRoot.transform);
                        Vector3 tmpPos = new Vector3(StartGridPositionInScene.x + (j - 1) * LevelGridSize, StartGridPositionInScene.y + (i) * LevelGridSize, 0);
                        tmpPos.x -= Screen.width / 2f;
                        tmpPos.y -= Screen.height / 2f;
                        o1.transform.localPosition = tmpPos;
                        o1.transform.localScale = scale;
                    }
                    else if (leftIsCell == 1 && bottomLeftIsCell == 0 && bottomIsCell == 1)
                    {
                        GameObject o1 = GameObject.Instantiate(MonoSingleton<GameData>.Instance.InSideRightBottomCornerGameObject);
                        o1.transform.SetParent(gridRoot.transform);
                        Vector3 tmpPos = new Vector3(StartGridPositionInScene.x + (j - 1) * LevelGridSize, StartGridPositionInScene.y + (i + 1) * LevelGridSize, 0);
                        tmpPos.x -= Screen.width / 2f;
                        tmpPos.y -= Screen.height / 2f;

                        o1.transform.localPosition = tmpPos;
                        o1.transform.localScale = scale;

                        GameObject o2 = GameObject.Instantiate(MonoSingleton<GameData>.Instance.InSideLeftTopCornerGameObject);
                        o2.transform.SetParent(gridRoot.transform);
                        tmpPos = new Vector3(StartGridPositionInScene.x + (j) * LevelGridSize, StartGridPositionInScene.y + (i) * LevelGridSize, 0);
                        tmpPos.x -= Screen.width / 2f;
                        tmpPos.y -= Screen.height / 2f;
                        o2.transform.localPosition = tmpPos;
                        o2.transform.localScale = scale;
                    }
                    // A hole in the last column with a cell in row i+1 adds a piece at that cell's
                    // centre to close the board's right edge.
                    if (j == horizontalNum - 1 && bottomIsCell == 1)
                    {
                        GameObject go3 = GameObject.Instantiate(MonoSingleton<GameData>.Instance.RightBottomCornerGameObject);
                        go3.transform.SetParent(gridRoot.transform);
                        Vector3 tmpPos = new Vector3(StartGridPositionInScene.x + (j) * LevelGridSize, StartGridPositionInScene.y + (i + 1) * LevelGridSize, 0);
                        tmpPos.x -= Screen.width / 2f;
                        tmpPos.y -= Screen.height / 2f;
                        go3.transform.localPosition = tmpPos;
                        go3.transform.localScale = scale;
                    }
                    // In row 0, the lowest row on screen, a hole with a cell on its left adds a
                    // piece at that left cell's centre to close the lower edge.
                    if (i == 0)
                    {
                        if (leftIsCell != 0)
                        {
                            GameObject go3 = GameObject.Instantiate(MonoSingleton<GameData>.Instance.RightBottomCornerGameObject);
                            go3.transform.SetParent(gridRoot.transform);
                            Vector3 tmpPos = new Vector3(StartGridPositionInScene.x + (j - 1) * LevelGridSize, StartGridPositionInScene.y + (i) * LevelGridSize, 0);
                            tmpPos.x -= Screen.width / 2f;
                            tmpPos.y -= Screen.height / 2f;
                            go3.transform.localPosition = tmpPos;
                            go3.transform.localScale = scale;
                        }
                    }
                }
                else
                {
                    // For a cell, seven combinations place pieces; when all three neighbours are
                    // cells the corner is interior, so that case has no branch. In a full 3x3
                    // board, cell (row 2, column 0) has no neighbours to check (case 000) and gets
                    // LeftTopCornerGameObject at its centre. Cell (row 1, column 0) has only row 2
                    // above it (case 001) and gets LeftUpBorder at its own centre and
                    // LeftDownBorder at row 2's.
                    if (leftIsCell == 0 && bottomLeftIsCell == 0 && bottomIsCell == 0)
                    {
                        GameObject o1 = GameObject.Instantiate(MonoSingleton<GameData>.Instance.LeftTopCornerGameObject);
                        o1.transform.SetParent(gridRoot.transform);
                        o1.transform.localPosition = posInScene;
                        o1.transform.localScale = scale;
                    }
                    else if (leftIsCell == 0 && bottomLeftIsCell == 0 && bottomIsCell == 1)
                    {
                        GameObject o1 = GameObject.Instantiate(MonoSingleton<GameData>.Instance.LeftUpBorderGameObject);
                        o1.transform.SetParent(gridRoot.transform);
                        Vector3 tmpPos = new Vector3(StartGridPositionInScene.x + (j) * LevelGridSize, StartGridPositionInScene.y + i * LevelGridSize, 0);
                        tmpPos.x -= Screen.width / 2f;
                        tmpPos.y -= Screen.height / 2f;

                        o1.transform.localPosition = tmpPos;
                        o1.transform.localScale = scale;

                        GameObject o2 = GameObject.Instantiate(MonoSingleton<GameData>.Instance.LeftDownBorderGameObject);
                        o2.transform.SetParent(gridRoot.transform);
                        tmpPos = new Vector3(StartGridPositionInScene.x + (j) * LevelGridSize, StartGridPositionInScene.y + (i + 1) * LevelGridSize, 0);
                        tmpPos.x -= Screen.width / 2f;
                        tmpPos.y -= Screen.height / 2f;
                        o2.transform.localPosition = tmpPos;
                        o2.transform.localScale = scale;
                    }
                    else if (leftIsCell == 0 && bottomLeftIsCell == 1 && bottomIsCell == 0)
                    {
                        GameObject o1 = GameObject.Instantiate(MonoSingleton<GameData>.Instance.InSideRightTopCornerGameObject);
                        o1.transform.SetParent(gridRoot.transform);
                        Vector3 tmpPos = new Vector3(StartGridPositionInScene.x + (j - 1) * LevelGridSize, StartGridPositionInScene.y + (i) * LevelGridSize, 0);
                        tmpPos.x -= Screen.width / 2f;
                        tmpPos.y -= Screen.height / 2f;
                        o1.transform.localPosition = tmpPos;
                        o1.transform.localScale = scale;

                        GameObject o2 = GameObject.Instantiate(MonoSingleton<GameData>.Instance.InSideLeftBottomCornerGameObject);
                        o2.transform.SetParent(gridRoot.transform);
                        tmpPos = new Vector3(StartGridPositionInScene.x + (j) * LevelGridSize, StartGridPositionInScene.y + (i + 1) * LevelGridSize, 0);
                        tmpPos.x -= Screen.width / 2f;
                        tmpPos.y -= Screen.height / 2f;
                        o2.transform.localPosition = tmpPos;
                        o2.transform.localScale = scale;

                    }
                    else if (leftIsCell == 0 && bottomLeftIsCell == 1 && bottomIsCell == 1)
                    {
                        GameObject o1 = GameObject.Instantiate(MonoSingleton<GameData>.Instance.InSideRightTopCornerGameObject);
                        o1.transform.SetParent(gridRoot.transform);
                        Vector3 tmpPos = new Vector3(StartGridPositionInScene.x + (j - 1) * LevelGridSize, StartGridPositionInScene.y + (i) * LevelGridSize, 0);
                        tmpPos.x -= Screen.width / 2f;
                        tmpPos.y -= Screen.height / 2f;
                        o1.transform.localPosition = tmpPos;
                        o1.transform.localScale = scale;
                    }
                    else if (leftIsCell == 1 && bottomLeftIsCell == 0 && bottomIsCell == 1)
                    {
                        GameObject o1 = GameObject.Instantiate(MonoSingleton<GameData>.Instance.InSideRightBottomCornerGameObject);
                        o1.transform.SetParent(gridRoot.transform);
                        Vector3 tmpPos = new Vector3(StartGridPositionInScene.x + (j - 1) * LevelGridSize, StartGridPositionInScene.y + (i + 1) * LevelGridSize, 0);
                        tmpPos.x -= Screen.width / 2f;
                        tmpPos.y -= Screen.height / 2f;

                        o1.transform.localPosition = tmpPos;
                        o1.transform.localScale = scale;
                    }
                    else if (leftIsCell == 1 && bottomLeftIsCell == 0 && bottomIsCell == 0)
                    {
                        GameObject o1 = GameObject.Instantiate(MonoSingleton<GameData>.Instance.TopRightBorderGameObject);
                        o1.transform.SetParent(gridRoot.transform);
                        Vector3 tmpPos = new Vector3(StartGridPositionInScene.x + (j - 1) * LevelGridSize, StartGridPositionInScene.y + (i) * LevelGridSize, 0);
                        tmpPos.x -= Screen.width / 2f;
                        tmpPos.y -= Screen.height / 2f;

                        o1.transform.localPosition = tmpPos;
                        o1.transform.localScale = scale;

                        GameObject o2 = GameObject.Instantiate(MonoSingleton<GameData>.Instance.TopLeftBorderGameObject);
                        o2.transform.SetParent(gridRoot.transform);
                        tmpPos = new Vector3(StartGridPositionInScene.x + (j) * LevelGridSize, StartGridPositionInScene.y + (i) * LevelGridSize, 0);
                        tmpPos.x -= Screen.width / 2f;
                        tmpPos.y -= Screen.height / 2f;
                        o2.transform.localPosition = tmpPos;
                        o2.transform.localScale = scale;

                    }
                    else if (leftIsCell == 1 && bottomLeftIsCell == 1 && bottomIsCell == 0)
                    {
                        GameObject o1 = GameObject.Instantiate(MonoSingleton<GameData>.Instance.InSideLeftBottomCornerGameObject);
                        o1.transform.SetParent(gridRoot.transform);
                        Vector3 tmpPos = new Vector3(StartGridPositionInScene.x + (j) * LevelGridSize, StartGridPositionInScene.y + (i + 1) * LevelGridSize, 0);
                        tmpPos.x -= Screen.width / 2f;
                        tmpPos.y -= Screen.height / 2f;

                        o1.transform.localPosition = tmpPos;
                        o1.transform.localScale = scale;
                    }

                    // Cells in the last column also close the right edge: a corner piece at their
                    // centre when row i+1 has no cell there, otherwise two border halves at this
                    // cell and at the one in row i+1.
                    if (j == horizontalNum - 1)
                    {
                        if (bottomIsCell == 0)
                        {
                            GameObject go3 = GameObject.Instantiate(MonoSingleton<GameData>.Instance.RightTopCornerGameObject);
                            go3.transform.SetParent(gridRoot.transform);
                            go3.transform.localPosition = posInScene;
                            go3.transform.localScale = scale;
                        }
                        else
                        {
                            GameObject o1 = GameObject.Instantiate(MonoSingleton<GameData>.Instance.RightDownBorderGameObject);
                            o1.transform.SetParent(gridRoot.transform);
                            Vector3 tmpPos = new Vector3(StartGridPositionInScene.x + (j) * LevelGridSize, StartGridPositionInScene.y + (i + 1) * LevelGridSize, 0);
                            tmpPos.x -= Screen.width / 2f;
                            tmpPos.y -= Screen.height / 2f;
                            o1.transform.localPosition = tmpPos;
                            o1.transform.localScale = scale;
                            GameObject o2 = GameObject.Instantiate(MonoSingleton<GameData>.Instance.RightUpBorderGameObject);
                            o2.transform.SetParent(gridRoot.transform);
                            tmpPos = new Vector3(StartGridPositionInScene.x + (j) * LevelGridSize, StartGridPositionInScene.y + (i) * LevelGridSize, 0);
                            tmpPos.x -= Screen.width / 2f;
                            tmpPos.y -= Screen.height / 2f;
                            o2.transform.localPosition = tmpPos;
                            o2.transform.localScale = scale;

                        }
                    }
                    // Cells in row 0 close the lower edge in the same way, using the left
                    // neighbour. A cell in both row 0 and the last column also gets the corner at
                    // its centre.
                    if (i == 0)
                    {
                        if (leftIsCell == 0)
                        {
                            GameObject o1 = GameObject.Instantiate(MonoSingleton<GameData>.Instance.LeftBottomCornerGameObject);
                            o1.transform.SetParent(gridRoot.transform);
                            o1.transform.localPosition = posInScene;
                            o1.transform.localScale = scale;
                        }
                        else
                        {
                            GameObject o1 = GameObject.Instantiate(MonoSingleton<GameData>.Instance.BottomRightBorderGameObject);
                            o1.transform.SetParent(gridRoot.transform);
                            Vector3 tmpPos = new Vector3(StartGridPositionInScene.x + (j - 1) * LevelGridSize, StartGridPositionInScene.y + (i) * LevelGridSize, 0);
                            tmpPos.x -= Screen.width / 2f;
                            tmpPos.y -= Screen.height / 2f;
                            o1.transform.localPosition = tmpPos;
                            o1.transform.localScale = scale;

                            GameObject o2 = GameObject.Instantiate(MonoSingleton<GameData>.Instance.BottomLeftBorderGameObject);
                            o2.transform.SetParent(gridRoot.transform);
                            tmpPos = new Vector3(StartGridPositionInScene.x + (j) * LevelGridSize, StartGridPositionInScene.y + (i) * LevelGridSize, 0);
                            tmpPos.x -= Screen.width / 2f;
                            tmpPos.y -= Screen.height / 2f;
                            o2.transform.localPosition = tmpPos;
                            o2.transform.localScale = scale;

                        }
                        if (j == horizontalNum - 1)
                        {
                            GameObject o1 = GameObject.Instantiate(MonoSingleton<GameData>.Instance.RightBottomCornerGameObject);
                            o1.transform.SetParent(gridRoot.transform);
                            o1.transform.localPosition = posInScene;
                            o1.transform.localScale = scale;
                        }
                    }
                }
            }
        }
    }


    /// <summary>
    /// Board centre in screen pixels, raised by 2% of the screen height; for 1080x1920 it is (540,
    /// 998.4). Screen.width / 2 is integer division, so an odd width drops the half pixel.
    /// </summary>
    Vector2 CountGridCenter()
    {
        CentorPositionInScene = new Vector2(Screen.width / 2, Screen.height / 2f + Screen.height / 50f);
        return CentorPositionInScene;
    }

    /// <summary>
    /// Set only by the background builders, so it holds the current board's value only after one of
    /// them has run.
    /// </summary>
    public Vector3 GetStartWorldPos()
    {
        return StartGridWorldPosition;
    }

    /// <summary>
    /// Creates one inactive block per cell added by the latest copy action, at that cell on the
    /// world X-Z plane. They become visible when ShowCopyDotween's fold completes, or earlier
    /// through ActiveAllBlock when Update interrupts the fold.
    /// </summary>
    void AddBlock()
    {
        Level l = MyGameManager.Instance.GetCurrentLevel();
        Level.CopyAction action = l.GetLatestCopyAction();
        if (action == null)
        {
            return;
        }
        int horNum = l.GetHorizontalNum();
        for (int i = 0; i < action.AddChildBlockList.Count; i++)
        {
            GameObject go = GameObject.Instantiate(MonoSingleton<GameData>.Instance.baseGameObject[action.blockIndex]);
            // The tag stores the prefab index as text for BrokenSingleVert to parse; Unity rejects
            // tags that are not defined in the project's tag list, so each index used needs a
            // matching tag.
            go.tag = action.blockIndex.ToString();
            int originX = action.AddChildBlockList[i].x;
            int originY = action.AddChildBlockList[i].y;
            // The level column maps to world x and the level row to world z, one GridScaleInWorld
            // per step; the prefab's own y scale is kept.
            go.transform.localPosition = new Vector3(StartGridWorldPosition.x + originX * GridScaleInWorld, 0, StartGridWorldPosition.z + originY * GridScaleInWorld);
            go.transform.localScale = new Vector3(GridScaleInWorld* MonoSingleton<GameData>.Instance.GridContentScale, go.transform.localScale.y, GridScaleInWorld* MonoSingleton<GameData>.Instance.GridContentScale);
            go.SetActive(false);
            // Same key as gridList: at width 4, cell x 2, y 1 gives 1 * 4 + 2 = 6. The assignment
            // replaces any entry already stored at that key.
            int key = originY * horNum + originX;
            blockDic[key] = go;
        }

    }

    /// <summary>
    /// Brings blockDic in line with the level. It creates an active block for each occupied cell
    /// that has none, then removes blocks whose cells no coloured block holds any more. A cell
    /// already in blockDic keeps its object even if a different block now covers it.
    /// </summary>
    void RefreshBlocks()
    {
        Level l = MyGameManager.Instance.GetCurrentLevel();
        int horNum = l.GetHorizontalNum();
        int blockCount = l.GetColoredBlockCount();
        Dictionary<int, int> tmpBlockKey = new Dictionary<int, int>();
        for (int i = 0; i < blockCount; i++)
        {
            ColoredBlock c = l.GetColoredBlockByIndex(i);
            if (c == null)
            {
                continue;
            }

            List<PositionInfo> pos = c.childBlockPositions;
            for (int j = 0; j < pos.Count; j++)
            {
                int key = pos[j].x + pos[j].y * horNum;
                // Dictionary.Add throws on a repeated key, so the level must never report the same
                // cell for two child positions.
                tmpBlockKey.Add(key, 1);
                if (!blockDic.ContainsKey(key))
                {
                    // Here the prefab and the tag come from the block's index i, while AddBlock
                    // uses the action's blockIndex.
                    GameObject go = GameObject.Instantiate(MonoSingleton<GameData>.Instance.baseGameObject[i]);
                    go.tag = i.ToString();
                    go.transform.localPosition = new Vector3(StartGridWorldPosition.x + pos[j].x * GridScaleInWorld, 0, StartGridWorldPosition.z + pos[j].y * GridScaleInWorld);
                    go.transform.localScale = new Vector3(GridScaleInWorld * MonoSingleton<GameData>.Instance.GridContentScale, go.transform.localScale.y, GridScaleInWorld*MonoSingleton<GameData>.Instance.GridContentScale);
                    blockDic[key] = go;
                }
            }
        }
        // Decides the ColorType of the tiles created below for vacated hole cells.
        bool needShowTips = l.IsShowTips();
        {
            if (blockDic.Count > 0)
            {
                List<int> tmpKeyList = new List<int>();
                foreach (KeyValuePair<int, GameObject> keyValue in blockDic)
                {
                    // The cell is no longer occupied, so its block goes.
                    if (!tmpBlockKey.ContainsKey(keyValue.Key))
                    {
                        // A null entry means the config marks this cell as a hole; when a block
                        // leaves it, a pooled tile takes the block's world position and scale.
                        if (gridList[keyValue.Key] == null)
                        {
                            GridInfo gd = new GridInfo();
                            if (needShowTips)
                            {
                                gd.ColorType = l.AllGridInfoInConfig[keyValue.Key];
                            }
                            else
                            {
                                gd.ColorType = -1;
                            }
                            gd.GridGo = GetGameGrid(gd.ColorType);
                            gd.GridGo.transform.position = keyValue.Value.transform.position;
                            gd.GridGo.transform.localScale = keyValue.Value.transform.localScale;
                            gridList[keyValue.Key] = gd;
                        }
                        Destroy(keyValue.Value);
                        // Keys are collected and removed after the loop, because removing from a
                        // Dictionary during foreach throws InvalidOperationException.
                        tmpKeyList.Add(keyValue.Key);
                    }


                }

                if (tmpKeyList.Count > 0)
                {
                    for (int i = 0; i < tmpKeyList.Count; i++)
                    {
                        blockDic.Remove(tmpKeyList[i]);
                    }
                }
            }

        }
    }

    /// <summary>
    /// Plays the fold for the latest copy. Copies of the moved block's old cells are parented to a
    /// temporary pivot on the hinge line and turned from 30 to 180 degrees, so they end as the
    /// mirror image of the old cells across that line. The real blocks, created hidden by AddBlock,
    /// are then shown.
    /// </summary>
    void ShowCopyDotween()
    {
        Level level = MyGameManager.Instance.GetCurrentLevel();

        Level.CopyAction action = level.GetLatestCopyAction();
        if (action == null)
        {
            return;
        }

        List<PositionInfo> oldList = action.OldChildBlockList;
        GameObject parentGO = new GameObject("newMovie");
        // The pivot sits on the line between two cells, half a cell from RotateRoot: along z for
        // Down and Up, along x for Left and Right. For Down with RotateRootY 3 it is at row 2.5.
        if (action.dir == CopyDirection.Down)
        {
            parentGO.transform.position = new Vector3(StartGridWorldPosition.x + action.RotateRootX * GridScaleInWorld, 0, (action.RotateRootY - 0.5f) * GridScaleInWorld + StartGridWorldPosition.z);
        }
        else if (action.dir == CopyDirection.Left)
        {
            parentGO.transform.position = new Vector3(StartGridWorldPosition.x + (action.RotateRootX - 0.5f) * GridScaleInWorld, 0, action.RotateRootY * GridScaleInWorld + StartGridWorldPosition.z);
        }
        else if (action.dir == CopyDirection.Right)
        {
            parentGO.transform.position = new Vector3(StartGridWorldPosition.x + (action.RotateRootX + 0.5f) * GridScaleInWorld, 0, action.RotateRootY * GridScaleInWorld + StartGridWorldPosition.z);
        }
        else if (action.dir == CopyDirection.Up)
        {
            parentGO.transform.position = new Vector3(StartGridWorldPosition.x + action.RotateRootX * GridScaleInWorld, 0, (action.RotateRootY + 0.5f) * GridScaleInWorld + StartGridWorldPosition.z);
        }
        for (int i = 0; i < oldList.Count; i++)
        {
            GameObject go = GameObject.Instantiate(MonoSingleton<GameData>.Instance.baseGameObject[action.blockIndex]);
            // Disabling the colliders keeps the animated copies out of physics queries such as
            // raycasts.
            go.GetComponent<BoxCollider>().enabled = false;
            go.transform.position = new Vector3(StartGridWorldPosition.x + oldList[i].x * GridScaleInWorld, 0, StartGridWorldPosition.z + oldList[i].y * GridScaleInWorld);
            go.transform.localScale = new Vector3(GridScaleInWorld* MonoSingleton<GameData>.Instance.GridContentScale, go.transform.localScale.y, GridScaleInWorld * MonoSingleton<GameData>.Instance.GridContentScale);
            // Assigning the parent keeps each copy's world position, so the pivot's rotation
            // swings them about the hinge.
            go.transform.parent = parentGO.transform;

            // Each copy is turned 90 degrees about Y, with a sign that depends on direction; the
            // pivot is still unrotated, so this is also the copy's world rotation.
            if (action.dir == CopyDirection.Down)
            {
                go.transform.rotation = Quaternion.Euler(0, 90, 0);
            }
            else if (action.dir == CopyDirection.Left)
            {
                go.transform.rotation = Quaternion.Euler(0, -90, 0);
            }
            else if (action.dir == CopyDirection.Right)
            {
                go.transform.rotation = Quaternion.Euler(0, -90, 0);
            }
            else if (action.dir == CopyDirection.Up)
            {
                go.transform.rotation = Quaternion.Euler(0, 90, 0);
            }
        }
        Quaternion startRotation;
        Vector3 destination;

        // Up and Down rotate about X, Left and Right about Z, with the sign set by the direction;
        // each starts 30 degrees in and ends at 180.
        if (action.dir == CopyDirection.Down)
        {
            startRotation = Quaternion.Euler(-30, 0, 0);
            destination = new Vector3(-180, 0, 0);
        }
        else if (action.dir == CopyDirection.Left)
        {
            startRotation = Quaternion.Euler(0, 0, 30);
            destination = new Vector3(0, 0, 180);
        }
        else if (action.dir == CopyDirection.Right)
        {
            startRotation = Quaternion.Euler(0, 0, -30);
            destination = new Vector3(0, 0, -180);
        }
        else if (action.dir == CopyDirection.Up)
        {
            startRotation = Quaternion.Euler(30, 0, 0);
            destination = new Vector3(180, 0, 0);
        }
        else
        {
            // An unknown direction leaves both rotations at zero, so the tween turns nothing
            // before its callback runs.
            Debug.LogError("Wrong dir ");
            startRotation = Quaternion.Euler(0, 0, 0);
            destination = new Vector3(0, 0, 0);
        }
        parentGO.transform.localRotation = startRotation;
        // DORotate takes Euler angles; RotateTime and RotateCurve set the length and easing, and
        // the tween is stored so Update can finish it early.
        CopyTweenerCache = parentGO.transform.DORotate(destination, MonoSingleton<GameData>.Instance.RotateTime).SetEase(MonoSingleton<GameData>.Instance.RotateCurve);
        // Read before the tween starts, so the callback works from this action's list rather than
        // reading the level again.
        List<int> tmpShineBlockList = action.NoMoveBlockList;
        MonoSingleton<SoundManager>.Instance.PlayerSound("copy");
        // On landing: the pivot and its copies are destroyed, the hidden blocks are shown, and the
        // camera shake and landing sound play. Then each unmoved block flashes the highlight
        // colour.
        CopyTweenerCache.OnComplete(()=> 
        {
            Destroy(parentGO);
            ActiveAllBlock();
            ShakeInstance shakeInstance = new ShakeInstance(2, 5, 0, 0.5f);
            shakeInstance.Pos = Vector3.one * 0.01f;
            shakeInstance.Rot = Vector3.one * 0.2f;
            CustomShaker.Instance().Shake(shakeInstance);
            MonoSingleton<SoundManager>.Instance.PlayerSound("copydown");
            int tmpHorizontalNum = level.GetHorizontalNum();
            if (tmpShineBlockList != null && tmpShineBlockList.Count > 0)
            {
                List<PositionInfo> NoMovePosList = new List<PositionInfo>();
                for (int i = 0; i < tmpShineBlockList.Count; i++)
                {
                    ColoredBlock tmpColorBlock = level.GetColoredBlockByIndex(tmpShineBlockList[i]);
                    if (tmpColorBlock == null)
                    {
                        continue;
                    }
                    // Only the first cell of each unmoved block is used. Its block must be in
                    // blockDic, or the indexer below throws KeyNotFoundException.
                    NoMovePosList.Add(tmpColorBlock.childBlockPositions[0]);
                }

                for (int i = 0; i < NoMovePosList.Count; i++)
                {
                    // sharedMaterial is the asset shared by every renderer that uses it, so the
                    // colour tween changes all blocks with that material, not just this one.
                    Material t = blockDic[NoMovePosList[i].y * tmpHorizontalNum + NoMovePosList[i].x].GetComponent<MeshRenderer>().sharedMaterial;
                    t.DOColor(MonoSingleton<GameData>.Instance.HighLightColor, 0.2f).SetEase(MonoSingleton<GameData>.Instance.ShineColorCurve);
                }
            }
        });
    }
    /// <summary>
    /// Shows every block that was created inactive.
    /// </summary>
    void ActiveAllBlock()
    {
        foreach(KeyValuePair<int,GameObject> keyValue in blockDic)
        {

            if (!keyValue.Value.activeInHierarchy)
            {
                keyValue.Value.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Deactivates tip objects without destroying them; ClearAll is what removes them.
    /// </summary>
    void HideTip()
    {
        for(int i = 0; i < tipList.Count; i++)
        {
            tipList[i].SetActive(false);
        }
    }

    /// <summary>
    /// Parks a tile in its type's pool instead of destroying it; slot type + 2 maps -2 to 0. Adding
    /// at the end pairs with GetGameGrid taking from the end, so the most recently parked tile is
    /// reused first.
    /// </summary>
    void RetrieveGameGrid(int type,GameObject obj)
    {
        List<GameObject> l = GOCacheList[type + 2];
        // Start fills all 26 slots, so this only runs if a slot was later set to null.
        if (l == null)
        {
            l = new List<GameObject>();
            GOCacheList[type + 2] = l;
        }
        obj.transform.position = outPosition;
        l.Add(obj);
    }

    /// <summary>
    /// Returns the last parked tile of this type, or a new instance: baseGridObject for -1,
    /// tipGameObject[type] for 0 to 15. Any other type with an empty pool returns null. The object
    /// is not moved, so callers set its position.
    /// </summary>
    GameObject GetGameGrid(int type)
    {
        GameObject go = null;
        List<GameObject> l = GOCacheList[type + 2];
        if (l != null && l.Count > 0)
        {
            go = l[l.Count - 1];
            l.RemoveAt(l.Count - 1);
        }
        // Unity's == also treats a destroyed object as null, so a pooled tile destroyed since it
        // was parked leads to a fresh instance.
        if (go == null)
        {
            if (type == -1)
            {
                go = GameObject.Instantiate(MonoSingleton<GameData>.Instance.baseGridObject);
            }
            else if (type >= 0 && type < 16)
            {
                go = GameObject.Instantiate(MonoSingleton<GameData>.Instance.tipGameObject[type]);
            }
        }

        return go;
    }




    /// <summary>
    /// Plays an undo as the copy fold in reverse. Copies of the old cells start 150 degrees over,
    /// 30 short of the full flip, and turn back to 0, ending over the cells they came from. The
    /// action read is the one at CurrentActionIndex + 1, which is the one undone once the index has
    /// moved back.
    /// </summary>
    void ShowUndoDotween()
    {
        Level level = MyGameManager.Instance.GetCurrentLevel();
        Level.CopyAction action = level.GetCopyAction(level.CurrentActionIndex + 1);
        if (action == null)
        {
            return;
        }

        List<PositionInfo> oldList = action.OldChildBlockList;
        GameObject parentGO = new GameObject("newMovie");
        if (action.dir == CopyDirection.Down)
        {
            parentGO.transform.position = new Vector3(StartGridWorldPosition.x + action.RotateRootX * GridScaleInWorld, 0, (action.RotateRootY - 0.5f) * GridScaleInWorld + StartGridWorldPosition.z);
        }
        else if (action.dir == CopyDirection.Left)
        {
            parentGO.transform.position = new Vector3(StartGridWorldPosition.x + (action.RotateRootX - 0.5f) * GridScaleInWorld, 0, action.RotateRootY * GridScaleInWorld + StartGridWorldPosition.z);
        }
        else if (action.dir == CopyDirection.Right)
        {
            parentGO.transform.position = new Vector3(StartGridWorldPosition.x + (action.RotateRootX + 0.5f) * GridScaleInWorld, 0, action.RotateRootY * GridScaleInWorld + StartGridWorldPosition.z);
        }
        else if (action.dir == CopyDirection.Up)
        {
            parentGO.transform.position = new Vector3(StartGridWorldPosition.x + action.RotateRootX * GridScaleInWorld, 0, (action.RotateRootY + 0.5f) * GridScaleInWorld + StartGridWorldPosition.z);
        }
        for (int i = 0; i < oldList.Count; i++)
        {
            GameObject go = GameObject.Instantiate(MonoSingleton<GameData>.Instance.baseGameObject[action.blockIndex]);
            go.GetComponent<BoxCollider>().enabled = false;
            go.transform.position = new Vector3(StartGridWorldPosition.x + oldList[i].x * GridScaleInWorld, 0, StartGridWorldPosition.z + oldList[i].y * GridScaleInWorld);
            go.transform.localScale = new Vector3(GridScaleInWorld * MonoSingleton<GameData>.Instance.GridContentScale, go.transform.localScale.y, GridScaleInWorld * MonoSingleton<GameData>.Instance.GridContentScale);
            // Unlike ShowCopyDotween, the copies get no extra Y rotation here.
            go.transform.parent = parentGO.transform;
        }
        Quaternion startRotation;
        Quaternion destination;

        if (action.dir == CopyDirection.Down)
        {
            startRotation = Quaternion.Euler(-150, 0, 0);
            destination = Quaternion.Euler(0, 0, 0);
        }
        else if (action.dir == CopyDirection.Left)
        {
            startRotation = Quaternion.Euler(0, 0, 150);
            destination = Quaternion.Euler(0, 0, 0);
        }
        else if (action.dir == CopyDirection.Right)
        {
            startRotation = Quaternion.Euler(0, 0, -150);
            destination = Quaternion.Euler(0, 0, 0);
        }
        else if (action.dir == CopyDirection.Up)
        {
            startRotation = Quaternion.Euler(150, 0, 0);
            destination = Quaternion.Euler(0, 0, 0);
        }
        else
        {
            Debug.LogError("Wrong dir ");
            startRotation = Quaternion.Euler(0, 0, 0);
            destination = Quaternion.Euler(0, 0, 0);
        }
        parentGO.transform.localRotation = startRotation;
        // DORotateQuaternion eases straight to identity along the shortest arc, which here is the
        // same 150 degrees; no sound plays, and the callback only removes the pivot.
        CopyTweenerCache = parentGO.transform.DORotateQuaternion(destination, MonoSingleton<GameData>.Instance.RotateTime).SetEase(MonoSingleton<GameData>.Instance.RotateCurve);
        CopyTweenerCache.OnComplete(() => 
        {
            Destroy(parentGO);
        });
    }

    /// <summary>
    /// Shows a move that cannot be made: the fold for GetLastFailAction starts at 30 degrees and
    /// stops at 120, short of the 180 that would land it, and then the copies are destroyed.
    /// Nothing is added to blockDic, and FailRotateCurve sets the easing.
    /// </summary>
    void ShowFailDotween()
    {
        Level level = MyGameManager.Instance.GetCurrentLevel();
        Level.CopyAction action = level.GetLastFailAction();
        if (action == null)
        {
            return;
        }

        List<PositionInfo> oldList = action.OldChildBlockList;
        GameObject parentGO = new GameObject("newMovie");
        if (action.dir == CopyDirection.Down)
        {
            parentGO.transform.position = new Vector3(StartGridWorldPosition.x + action.RotateRootX*GridScaleInWorld, 0, (action.RotateRootY - 0.5f)* GridScaleInWorld + StartGridWorldPosition.z);
        }
        else if (action.dir == CopyDirection.Left)
        {
            parentGO.transform.position = new Vector3(StartGridWorldPosition.x + (action.RotateRootX - 0.5f) * GridScaleInWorld, 0, action.RotateRootY * GridScaleInWorld + StartGridWorldPosition.z);
        }
        else if (action.dir == CopyDirection.Right)
        {
            parentGO.transform.position = new Vector3(StartGridWorldPosition.x + (action.RotateRootX + 0.5f) * GridScaleInWorld, 0, action.RotateRootY * GridScaleInWorld + StartGridWorldPosition.z);
        }
        else if (action.dir == CopyDirection.Up)
        {
            parentGO.transform.position = new Vector3(StartGridWorldPosition.x + action.RotateRootX * GridScaleInWorld, 0, (action.RotateRootY + 0.5f) * GridScaleInWorld + StartGridWorldPosition.z);
        }
        for (int i = 0; i < oldList.Count; i++)
        {
            GameObject go = GameObject.Instantiate(MonoSingleton<GameData>.Instance.baseGameObject[action.blockIndex]);
            go.GetComponent<BoxCollider>().enabled = false;
            go.transform.position = new Vector3(StartGridWorldPosition.x+ oldList[i].x* GridScaleInWorld, 0, StartGridWorldPosition.z + oldList[i].y* GridScaleInWorld);
            go.transform.localScale = new Vector3(GridScaleInWorld * MonoSingleton<GameData>.Instance.GridContentScale, go.transform.localScale.y, GridScaleInWorld * MonoSingleton<GameData>.Instance.GridContentScale);
            
            go.transform.parent = parentGO.transform;
        }
        Quaternion startRotation;
        Quaternion destination;

        if (action.dir == CopyDirection.Down)
        {
            startRotation = Quaternion.Euler(-30, 0, 0);
            destination = Quaternion.Euler(-120, 0, 0);
        }
        else if(action.dir == CopyDirection.Left)
        {
            startRotation = Quaternion.Euler(0, 0, 30);
            destination = Quaternion.Euler(0, 0, 120);
        }
        else if (action.dir == CopyDirection.Right)
        {
            startRotation = Quaternion.Euler(0, 0, -30);
            destination = Quaternion.Euler(0, 0, -120);
        }
        else if (action.dir == CopyDirection.Up)
        {
            startRotation = Quaternion.Euler(30, 0, 0);
            destination = Quaternion.Euler(120, 0, 0);
        }
        else
        {
            Debug.LogError("Wrong dir ");
            startRotation = Quaternion.Euler(0, 0, 0);
            destination = Quaternion.Euler(0, 0, 0);
        }
        parentGO.transform.localRotation = startRotation;
        CopyTweenerCache = parentGO.transform.DORotateQuaternion(destination, MonoSingleton<GameData>.Instance.RotateTime).SetEase(MonoSingleton<GameData>.Instance.FailRotateCurve);
        CopyTweenerCache.OnComplete(() =>
        {
            Destroy(parentGO);
        });
    }

    /// <summary>
    /// Lifts every block by SuccessAnimYOffset in a wave. Each tween's delay is the block's
    /// distance in cells from the cell at the last row, column 0, times SuccessAnimDelay. The
    /// highlight sweep is then scheduled after the longest delay.
    /// </summary>
    void ShowSuccessDotween()
    {
        Level l = MyGameManager.Instance.GetCurrentLevel();
        int horNum = l.GetHorizontalNum();
        int vertNum = l.GetVerticalNum();
        int TopIndex = vertNum - 1;
        int leftIndex = 0;
        float tmpTime = 0;
        MonoSingleton<SoundManager>.Instance.PlayerSound("over");
        foreach (KeyValuePair<int, GameObject> keyValue in blockDic)
        {
            GameObject go = keyValue.Value;
            float destinationY = go.transform.position.y + MonoSingleton<GameData>.Instance.SuccessAnimYOffset;
            Tweener tween = go.transform.DOMoveY(destinationY, MonoSingleton<GameData>.Instance.SuccessAnimDuration);
            // Turns the key back into row and column: key 6 at width 4 is row 1, column 2, so in a
            // 5-row board the distance is sqrt(3*3 + 2*2), about 3.61 cells.
            int vert = keyValue.Key / horNum;
            int hor = keyValue.Key % horNum;
            float dis = Mathf.Sqrt((TopIndex - vert) * (TopIndex - vert) + (hor - leftIndex) * (hor - leftIndex));
            float delay = dis * MonoSingleton<GameData>.Instance.SuccessAnimDelay;
            // tmpTime ends as the largest delay, so ShowHighLight starts 0.2 s after the last
            // block has begun rising.
            if (tmpTime < delay)
            {
                tmpTime = delay;
            }
            tween.SetDelay(delay);
            tween.SetEase(MonoSingleton<GameData>.Instance.SuccessAnimCurve);
        }
        StartCoroutine(ShowHighLight(tmpTime));
    }

    /// <summary>
    /// After the delay plus 0.2 s, lowers the _MoveTime property of each base block material from 3
    /// until it passes -3, at HightLightSpeed units per second; at speed 6 the sweep takes about
    /// one second. The value is set on the shared materials, so every block using them changes.
    /// </summary>
    IEnumerator ShowHighLight(float delay)
    {
        yield return new WaitForSeconds(delay+0.2f);
        float tmpValue = 3;

        while (tmpValue> -3)
        {
            tmpValue -= Time.deltaTime * MonoSingleton<GameData>.Instance.HightLightSpeed;
            for (int i = 0; i < MonoSingleton<GameData>.Instance.baseGameObject.Length; i++)
            {
                Material m = MonoSingleton<GameData>.Instance.baseGameObject[i].GetComponent<MeshRenderer>().sharedMaterial;
                m.SetFloat("_MoveTime", tmpValue);
            }
            yield return null;
        }
    }

    /// <summary>
    /// A simpler layout that uses the same centring and world mapping as SetBackGround. It has
    /// fixed margins of a fifth of the width and a third of the height and no 30% size cap. Every
    /// non-hole cell gets baseGridObject whatever its ColorType, and no border pieces are placed.
    /// </summary>
    void SetBackGround2D()
    {
        ClearAll();
        CountGridCenter();
        Level level = MyGameManager.Instance.GetCurrentLevel();
        bool needShowTips = level.IsShowTips();
        int horizontalNum = level.GetHorizontalNum();
        int verticalNum = level.GetVerticalNum();
        // For 1080x1920 this leaves 1080 - 216 = 864 pixels wide and 1920 - 640 = 1280 high.
        LevelShowWidth = Screen.width - (int)(Screen.width / 5f);
        LevelShowHeight = Screen.height - (int)(Screen.height / 3f); 
        int gridSizeW = LevelShowWidth / horizontalNum;
        int gridSizeH = LevelShowHeight / verticalNum;
        LevelGridSize = Math.Min(gridSizeW, gridSizeH);
        LevelShowWidth = LevelGridSize * horizontalNum;
        LevelShowHeight = LevelGridSize * verticalNum;
        StartGridPositionInScene = new Vector2(CentorPositionInScene.x - (horizontalNum - 1) / 2f * LevelGridSize, CentorPositionInScene.y - (verticalNum - 1) / 2f * LevelGridSize);

        Vector3 v1 = Camera.main.ScreenToWorldPoint(new Vector3(0, 0, 15));
        Vector3 v2 = Camera.main.ScreenToWorldPoint(new Vector3(LevelGridSize, 0, 15));
        GridScaleInWorld = v2.x - v1.x;

        StartGridWorldPosition = Camera.main.ScreenToWorldPoint(new Vector3(StartGridPositionInScene.x, StartGridPositionInScene.y, 15));
        List<int> allGridInfo = level.AllGridInfoInConfig;
        for (int i = 0; i < verticalNum; i++)
        {
            for (int j = 0; j < horizontalNum; j++)
            {
                int index = i * horizontalNum + j;
                if (allGridInfo[index] == -2)
                {
                    gridList.Add(null);
                }
                else
                {
                    GridInfo gd = new GridInfo();
                    if (needShowTips )
                    {
                        gd.ColorType = level.AllGridInfoInConfig[index];
                    }
                    else
                    {
                        gd.ColorType = -1;
                    }
                    Vector3 pos = new Vector3(StartGridPositionInScene.x + j * LevelGridSize, StartGridPositionInScene.y + i * LevelGridSize, 0);
                    // Integer division here, unlike SetBackGround's 2f, so an odd screen size
                    // drops the half pixel.
                    pos.x -= Screen.width / 2;
                    pos.y -= Screen.height / 2;
                    GameObject go = GameObject.Instantiate(MonoSingleton<GameData>.Instance.baseGridObject);
                    go.transform.SetParent(gridRoot.transform);
                    go.transform.localPosition = pos;
                    // The float cast makes this a real division: a 216-pixel cell gives a scale of
                    // 2.16.
                    go.transform.localScale = new Vector3((float)LevelGridSize / 100, (float)LevelGridSize / 100, 1);
                    gd.GridGo = go;

                    gridList.Add(gd);

                }
            }
        }
    }


    /// <summary>
    /// Shifted by one, so -1, the plain tile, uses slot 0 and tip types 0 to 15 use slots 1 to 16.
    /// </summary>
    GameObject GetGridSpriteGameObject(int type)
    {
        return MonoSingleton<GameData>.Instance.GridSpriteGameObjects[type+1];
    }



    void AddBlock2D()
    {
        Level l = MyGameManager.Instance.GetCurrentLevel();
        Level.CopyAction action = l.GetLatestCopyAction();
        if (action == null)
        {
            return;
        }
        int horNum = l.GetHorizontalNum();
        for (int i = 0; i < action.AddChildBlockList.Count; i++)
        {
            int originX = action.AddChildBlockList[i].x;
            int originY = action.AddChildBlockList[i].y;
            int key = originY * horNum + originX;
            GameObject go = gridList[key].GridGo;
        }
              
    }

    /// <summary>
    /// Counterpart of RefreshBlocks for the simpler layout. It reuses each occupied cell's tile
    /// object as the block instead of creating one, and records the block index in its tag. It only
    /// adds entries and never removes them.
    /// </summary>
    void RefreshBlocks2D()
    {
        Level l = MyGameManager.Instance.GetCurrentLevel();
        int horNum = l.GetHorizontalNum();
        int blockCount = l.GetColoredBlockCount();
        for (int i = 0; i < blockCount; i++)
        {
            ColoredBlock c = l.GetColoredBlockByIndex(i);
            if (c == null)
            {
                continue;
            }

            List<PositionInfo> pos = c.childBlockPositions;


            for (int j = 0; j < pos.Count; j++)
            {
                int key = pos[j].x + pos[j].y * horNum;
                if (!blockDic.ContainsKey(key))
                {
                    GameObject go = gridList[key].GridGo;
                    blockDic[key] = go;
                    go.tag = i.ToString();
                }
            }
        }
    }


    /// <summary>
    /// After an initial delay, starts one BrokenSingleVert per column, left to right,
    /// BrokenHorDelay apart, and the columns then run in parallel. With 4 columns and a 0.1 s
    /// delay, the last column starts 0.3 s after the first.
    /// </summary>
    IEnumerator ShowBroken(float delay)
    {
        yield return new WaitForSeconds(delay);
        MonoSingleton<SoundManager>.Instance.PlayerSound("broken");
        Level level = MyGameManager.Instance.GetCurrentLevel();
        int levelHorizontalNum = level.GetHorizontalNum();
        for (int i = 0; i < levelHorizontalNum; i++)
        {
            StartCoroutine(BrokenSingleVert(i));
            yield return new WaitForSeconds(MonoSingleton<GameData>.Instance.BrokenHorDelay);
        }
        

       
    }

    /// <summary>
    /// Walks one column from the last row down to row 0, waiting BrokenVertDelay before each row,
    /// including empty ones, so every column keeps the same rhythm. For each block it spawns a
    /// break particle at the cell and hides the block 0.1 s later.
    /// </summary>
    IEnumerator BrokenSingleVert(int column)
    {
        if (Rtrans_brokenParticleRoot == null)
        {
            Rtrans_brokenParticleRoot = brokenParticleRoot.transform as RectTransform;
        }
        Level level = MyGameManager.Instance.GetCurrentLevel();
        int levelHorizontalNum = level.GetHorizontalNum();
        int levelVerticalNum = level.GetVerticalNum();
        for (int j = levelVerticalNum - 1; j >= 0; j--)
        {
            yield return new WaitForSeconds(MonoSingleton<GameData>.Instance.BrokenVertDelay);
            int tmpI = j * levelHorizontalNum + column;
            if (blockDic.ContainsKey(tmpI))
            {
                GameObject blockGO = blockDic[tmpI];
                // A destroyed block compares equal to null in Unity, so a block removed in the
                // meantime is skipped.
                if (blockGO == null)
                {
                    continue;
                }
               
                GameObject BrokenParticle;
                float scale;
                // The particle set and scale follow the larger board side. A 5x6 board (max 6)
                // uses the M4 set at 4/6, about 0.67. An 8x8 board uses the default set at 1, and
                // a 1x1 board also falls to the default set, at 8.
                int max = Math.Max(levelHorizontalNum, levelVerticalNum);
                if (max >= 2 && max < 4)
                {
                    // The tag holds the block's prefab index as text, set when the block was
                    // created; int.Parse throws FormatException for any other tag.
                    BrokenParticle = GameObject.Instantiate(MonoSingleton<GameData>.Instance.BrokenParticlesM2[int.Parse(blockGO.tag)]);
                    scale = 2f / max;
                }
                else if (max >= 4 && max < 8)
                {
                    scale = 4f / max;
                    BrokenParticle = GameObject.Instantiate(MonoSingleton<GameData>.Instance.BrokenParticlesM4[int.Parse(blockGO.tag)]);
                }
                else
                {
                    scale = 8f / max;
                    BrokenParticle = GameObject.Instantiate(MonoSingleton<GameData>.Instance.BrokenParticles[int.Parse(blockGO.tag)]);
                }
                BrokenParticle.transform.parent = brokenParticleRoot.transform;
                // The cell centre in raw screen pixels, without the half-screen shift used for
                // canvas positions, because ScreenPointToWorldPointInRectangle expects screen
                // coordinates.
                Vector3 posInScene = new Vector3(StartGridPositionInScene.x + column * LevelGridSize, StartGridPositionInScene.y + j * LevelGridSize, 0);
                // If the point cannot be projected onto the root's plane, the particle keeps the
                // position it was instantiated at.
                if (RectTransformUtility.ScreenPointToWorldPointInRectangle(Rtrans_brokenParticleRoot, posInScene, UIManager.Instance.UICamera, out pos))
                {
                    BrokenParticle.transform.position = pos;
                }
                // The root is reset to unit scale, and the board-size factor is applied to its
                // first child and to that child's direct children; the prefab must have at least
                // one child or GetChild(0) throws.
                BrokenParticle.transform.localScale = new Vector3(1, 1, 1);
                Transform t = BrokenParticle.transform.GetChild(0);
                t.localScale = new Vector3(scale, scale, scale);
                for (int z = 0; z < t.childCount; z++)
                {
                    t.GetChild(z).transform.localScale = new Vector3(scale, scale, scale);
                }
                // The block is deactivated, not destroyed, so it stays in blockDic until ClearAll
                // or RefreshBlocks removes it.
                StartCoroutine(HideObj(blockGO, 0.1f));

            }
        }
    }

    /// <summary>
    /// Waits, then deactivates the object.
    /// </summary>
    IEnumerator HideObj(GameObject obj, float delay)
    {
        yield return new WaitForSeconds(delay);
        obj.SetActive(false);
    }

    /// <summary>
    /// After half a second, sets every leaf skeleton's timeScale to 5 for four seconds, then back
    /// to 1.
    /// </summary>
    IEnumerator ShowLeafWin()
    {
        yield return new WaitForSeconds(0.5f);
        for (int i = 0; i < MonoSingleton<GameData>.Instance.LeafSkeletons.Length; i++)
        {
            MonoSingleton<GameData>.Instance.LeafSkeletons[i].timeScale = 5f;
        }

        yield return new WaitForSeconds(4f);
        for (int i = 0; i < MonoSingleton<GameData>.Instance.LeafSkeletons.Length; i++)
        {
            MonoSingleton<GameData>.Instance.LeafSkeletons[i].timeScale = 1;
        }
    }
}
