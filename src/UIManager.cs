/*
 * Manages UI views by name. Each view is one prefab instance loaded from Resources under
 * Prefabs/UI/ plus one UIBase controller from UIManager_GetUIClass, both cached under that name.
 * ShowGameUI reuses cached ones or loads the prefab onto the bottom, middle or top canvas the
 * controller reports. DoShowGameUI then activates the view, moves it to the front of its canvas
 * and registers the controller with MessageCenter. CloseGameUI reverses this and hides the object
 * in the controller's close callback; destroy methods close first, then drop both caches.
 * Initialize must run first.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class UIManager : Singleton<UIManager>
{
    #region Public：
    public string CurrentView_Name { get { return _currentView_Name; } }

    public int ShowingViewCount { get { return _showingView.Count; } }

    /// <summary>
    /// 获取下层UI画布
    /// </summary>
    public Transform BottomCanvas { get { return _bottomUITransform; } }

    /// <summary>
    /// 获取中层UI画布
    /// </summary>
    public Transform MiddleCanvas { get { return _midUITransform; } }

    /// <summary>
    /// 获取顶层UI画布
    /// </summary>
    public Transform TopCanvas { get { return _topUITransform; } }

    public Camera UICamera { get { return _uiCamera; } }
    #endregion

    #region UIManager单例函数：

    /// <summary>
    /// Name of the view most recently passed to DoShowGameUI; closing a view does not clear it.
    /// </summary>
    string _currentView_Name;

    /// <summary>
    /// Prefix joined with the UI name for Resources.Load.
    /// </summary>
    string respath = "Prefabs/UI/";

    Transform _bottomUITransform = null;
    Transform _midUITransform = null;
    Transform _topUITransform = null;
    Camera _uiCamera = null;

    Dictionary<string, GameObject> _mViewDic = new Dictionary<string, GameObject>();//导入到场景里的所有UI的GameObject
    Dictionary<string, UIBase> _openedView = new Dictionary<string, UIBase>();//所有生成的场景UI的控制类（通过资源地址索引）（通过调用GetUIClass生成）
    /// <summary>
    /// Names of views currently shown, in the order they were shown; a view is added once, so
    /// showing it again is a no-op.
    /// </summary>
    List<string> _showingView = new List<string>();

    /// <summary>
    /// Both stay -1 until Initialize looks up the "UI" and "HideUI" layers.
    /// </summary>
    int _layerShow = -1;
    int _layerHide = -1;

    #endregion

    #region gui场景管理扩展类
    /// <summary>
    /// 初始化UI场景管理器
    /// </summary>
    public void Initialize()
    {
        // Expects a root object named UIRoot with BottomCanvas, MiddleCanvas, TopCanvas and
        // UICamera children; GameObject.Find returns null if it is missing.
        Transform canvas = GameObject.Find("/UIRoot").transform;

        _bottomUITransform = canvas.Find("BottomCanvas");
        _midUITransform = canvas.Find("MiddleCanvas");
        _topUITransform = canvas.Find("TopCanvas");

        _uiCamera = canvas.Find("UICamera").GetComponent<Camera>();

        _layerShow = LayerMask.NameToLayer("UI");
        _layerHide = LayerMask.NameToLayer("HideUI");

        _getUIClass = new UIManager_GetUIClass();
    }

    public void PreloadUIObj()
    {
    }

    void JustLoadUIObj(string name, EUICanvas layer)
    {
    }

    void SetUIObjShow(Transform tran, bool show)
    {
        tran.gameObject.SetActive(show);
    }

    /// <summary>
    /// Applies the show or hide layer and the raycaster state to the whole subtree, recursing into
    /// every child.
    /// </summary>
    void SetGameObjLayer(Transform tran, bool show)
    {
        tran.gameObject.layer = show ? _layerShow : _layerHide;
        GraphicRaycaster gr = tran.GetComponent<GraphicRaycaster>();
        if (gr != null) gr.enabled = show;

        for (int i = 0; i < tran.childCount; i++)
        {
            SetGameObjLayer(tran.GetChild(i), show);
        }
    }

    void SetUIRectTrans(GameObject res)
    {
        // A GraphicRaycaster is added only together with a new Canvas; an existing Canvas keeps
        // whatever raycaster it has.
        if (res.GetComponent<Canvas>() == null)
        {
            res.AddComponent<Canvas>();
            res.AddComponent<GraphicRaycaster>();
        }

        res.transform.localScale = Vector3.one;
        res.transform.localRotation = Quaternion.identity;
        res.transform.localPosition = Vector3.zero;
        RectTransform rect = res.GetComponent<RectTransform>();
        // Anchors 0..1 with zero offsets stretch the view to fill its parent canvas.
        rect.anchorMin = Vector2.zero;
        rect.anchorMax = Vector2.one;
        rect.pivot = 0.5f * Vector2.one;
        rect.offsetMin = Vector2.zero;
        rect.offsetMax = Vector2.zero;

        // Views start inactive, and DoShowGameUI activates them.
        SetUIObjShow(res.transform, false);
    }
    #endregion

    #region gui场景（包括显示、退出、隐藏、删除）

    UIManager_GetUIClass _getUIClass;

    /// <summary>
    /// 从resource中读取场景资源
    /// </summary>
    /// <param name="UIName"></param>
    /// <param name="uibase"></param>
    /// <param name="args"></param>
    void LoadViewPerfab(string UIName, UIBase uibase, params object[] args)
    {
        //从Resource中加载对应的预设体资源
        GameObject res = null;
        // If the prefab is missing, res stays null and DoShowGameUI logs an error and returns. The
        // controller stays in _openedView.
        res = Resources.Load(respath + UIName) as GameObject;
        if (res)
        {
            //将资源实例化到场景里去
            switch (uibase.GetUICanvas())
            {
                case EUICanvas.Bottom:
                    res = CommonFunction.InstantiateGameObject(res, _bottomUITransform);
                    break;
                case EUICanvas.Middle:
                    res = CommonFunction.InstantiateGameObject(res, _midUITransform);
                    break;
                case EUICanvas.Top:
                    res = CommonFunction.InstantiateGameObject(res, _topUITransform);
                    break;
            }
            //重命名
            res.name = UIName;
            //设置UI视图的相对位置，附值
            SetUIRectTrans(res);
            //将UI视图Object缓存起来
            if (!_mViewDic.ContainsKey(UIName))
            {
                // The key is checked first because Dictionary.Add throws on a duplicate name.
                _mViewDic.Add(UIName, res);
            }
        }
        //显示UI场景（处理UI两层），处理被显示场景的Z坐标
        DoShowGameUI(res, uibase, true, args);
    }

    /// <summary>
    /// 进入场景（扩展类）
    /// </summary>
    /// <param name="UIName"></param>
    /// <param name="args"></param>
    public void ShowGameUI(string UIName, params object[] args)
    {
        // A cached view whose controller was dropped gets a fresh one with isNew set, so
        // InitializeUI binds it to the existing object.
        UIBase gameUI = null;
        GameObject view = null;
        bool isNew = false;
        //将存在的UI取出来进行显示
        if (_mViewDic.TryGetValue(UIName, out view))
        {
            if (!_openedView.TryGetValue(UIName, out gameUI))
            {
                gameUI = GetGameUI(UIName);
                if (gameUI == null)
                {
                    Debug.unityLogger.LogError("Jalbelix", "The name of the UIClass [ " + UIName + " ] is not exist");
                    return;
                }
                isNew = true;
                // The name is cleared from the showing list so DoShowGameUI treats the view as
                // hidden and runs its full show path.
                if (_showingView.Contains(UIName))
                {
                    _showingView.Remove(UIName);
                }
            }
            DoShowGameUI(view, gameUI, isNew, args);
        }
        else
        {
            // No cached object but a leftover controller: the controller is destroyed and removed
            // before a fresh one is made.
            if (_openedView.TryGetValue(UIName, out gameUI))
            {
                Debug.unityLogger.LogWarning("Jalbelix", "The conflict in viewDic&uiDic.Skip...");
                _openedView.Remove(UIName);
                gameUI.DestoryUI();
            }
            if (_showingView.Contains(UIName))
            {
                _showingView.Remove(UIName);
            }

            gameUI = GetGameUI(UIName);
            isNew = true;
            if (gameUI != null)
            {
                //加载场景
                LoadViewPerfab(UIName, gameUI, args);
            }
            else
            {
                Debug.unityLogger.LogError("Jalbelix", "The name of the UIClass [ " + UIName + " ] is not exist");
                return;
            }
        }
    }

    /// <summary>
    /// 显示UI场景（处理UI两层），处理被显示场景的Z坐标
    /// </summary>
    /// <param name="view"></param>
    /// <param name="ui"></param>
    /// <param name="isNew"></param>
    /// <param name="args"></param>
    void DoShowGameUI(GameObject view, UIBase ui, bool isNew, params object[] args)
    {
        // Both are required; a failed prefab load arrives here as a null view.
        if (view == null || ui == null)
        {
            Debug.unityLogger.LogError("Jalbelix", "The Game view/ui [ " + (view != null ? view.name : "null") + " ] is not exist");
            return;
        }

        Transform trans = view.transform;
        // Moving to the last sibling draws the view above its siblings on the same canvas, even
        // when it is already showing.
        trans.SetAsLastSibling();
        _currentView_Name = view.name;
        // An already showing view is only brought forward and made current; InitializeUI, ShowUI
        // and observer registration run only on the hidden-to-shown change.
        if (!_showingView.Contains(view.name))
        {
            SetUIObjShow(trans, true);
            _showingView.Add(view.name);

            if (isNew) ui.InitializeUI(trans);
            ui.ShowUI(args);
            Singleton<MessageCenter>.Instance.RegisterObserver(ui);
        }
    }

    /// <summary>
    /// 返回对应场景的控制类
    /// </summary>
    /// <param name="vName"></param>
    /// <returns></returns>
    UIBase GetGameUI(string vName)
    {
        // Creates and caches the controller on first request; unknown names return null and are
        // not cached.
        if (_openedView.ContainsKey(vName))
        {
            return _openedView[vName];
        }

        UIBase ui = _getUIClass.GetUIClass(vName);

        if (ui != null)
            _openedView.Add(vName, ui);
        return ui;
    }

    public void CloseGameUI(string UIName, Action callback = null)
    {
        // Views not in the showing list are ignored, and the callback does not run.
        if (!_showingView.Contains(UIName))
            return;

        UIBase ui = GetGameUI(UIName);
        Singleton<MessageCenter>.Instance.RemoveObserver(ui);
        // The name leaves the showing list before CloseUI, so it already counts as closed while
        // the controller's close runs.
        _showingView.Remove(UIName);
        ui.CloseUI(() =>
        {
            // If the view was shown again before the close finished, it stays active and the
            // callback does not run.
            if (_showingView.Contains(UIName))
                return;

            SetUIObjShow(_mViewDic[UIName].transform, false);
            if (callback != null)
                callback();
        });
    }

    /// <summary>
    /// 销毁单个场景
    /// </summary>
    /// <param name="UIName"></param>
    public void DestoryGameUI(string UIName)
    {
        GameObject gameObj;
        if (_mViewDic.TryGetValue(UIName, out gameObj))
        {
            Action destroy = () =>
            {
                if (_openedView.ContainsKey(UIName))
                {
                    _openedView[UIName].DestoryUI();
                    _openedView.Remove(UIName);
                }
                _mViewDic.Remove(UIName);
                GameObject.Destroy(gameObj);
            };
            // A view that isn't shown has nothing to close, and CloseGameUI would skip the callback.
            if (_showingView.Contains(UIName)) CloseGameUI(UIName, destroy);
            else destroy();
        }
        else
        {
            Debug.unityLogger.LogWarning("Jalbelix", "The _mViewDic doesn't contain GameObject [ " + UIName + " ].");
        }
    }

    public void CloseAllGameUIInCanvas(EUICanvas canvas)
    {
        Transform root = null;
        switch (canvas)
        {
            case EUICanvas.Bottom:
                root = _bottomUITransform;
                break;
            case EUICanvas.Middle:
                root = _midUITransform;
                break;
            case EUICanvas.Top:
                root = _topUITransform;
                break;
        }
        List<string> canList = new List<string>();
        // The list is copied because CloseGameUI removes names from _showingView during the loop.
        canList.AddRange(_showingView);
        foreach (string key in canList)
        {
            // A view belongs to a canvas by its direct parent transform, set when the prefab was
            // instantiated.
            if (_mViewDic[key].transform.parent == root)
                CloseGameUI(key);
        }
    }
    public void CloseAllGameUI()
    {
        List<string> canList = new List<string>();
        canList.AddRange(_showingView);
        foreach (string key in canList)
        {
            CloseGameUI(key);
        }
    }

    /// <summary>
    /// 销毁所在大层的所有UI
    /// </summary>
    /// <param name="canvas"></param>
    public void DestroyAllGameUIInCanvas(EUICanvas canvas)
    {
        Transform root = null;
        switch (canvas)
        {
            case EUICanvas.Bottom:
                root = _bottomUITransform;
                break;
            case EUICanvas.Middle:
                root = _midUITransform;
                break;
            case EUICanvas.Top:
                root = _topUITransform;
                break;
        }
        List<string> destroyList = new List<string>();
        // The keys are copied because destroying a view removes it from _mViewDic.
        destroyList.AddRange(_mViewDic.Keys);
        foreach (string key in destroyList)
        {
            if (_mViewDic[key].transform.parent == root)
                DestoryGameUI(key);
        }
    }
    /// <summary>
    /// 销毁所有UI
    /// </summary>
    public void DestroyAllGameUI()
    {
        List<string> destroyList = new List<string>();
        destroyList.AddRange(_mViewDic.Keys);
        foreach (string key in destroyList)
        {
            DestoryGameUI(key);
        }
    }

    /// <summary>
    /// 询问某个名字的正在显示的UI（在showingview里，一个正在显示中的UI）
    /// </summary>
    /// <param name="UIName"></param>
    /// <returns></returns>
    public bool IsTheUIShowing(string UIName)
    {
        return _showingView.Contains(UIName);
    }

    /// <summary>
    /// 是否最顶层的显示的UI
    /// </summary>
    /// <param name="UIName"></param>
    /// <returns></returns>
    public bool IsTheUICurrent(string UIName)
    {
        // Compares against the last shown view, which keeps its name after it closes.
        return CurrentView_Name == UIName;
    }

    public bool IsUIOpened(string UIName)
    {
        // Both the controller and the scene object must be cached; IsUILoad checks only the
        // object.
        return _openedView.ContainsKey(UIName)
            && _mViewDic.ContainsKey(UIName);
    }

    public bool IsUILoad(string UIName)
    {
        return _mViewDic.ContainsKey(UIName);
    }

    #endregion
}
