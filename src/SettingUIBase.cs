/*
 * Base for the settings panel. On initialisation it resolves every control by a fixed child path
 * under the supplied root and stores each one in a public field for the subclass. It also places
 * the panel on the middle canvas. Subclasses must call base.OnInitialize before touching these
 * fields.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingUIBase :UIBase
{
    /// <summary>
    /// Root passed to OnInitialize; all paths below are relative to it.
    /// </summary>
    public Transform Tran_UIRoot;
    public GameObject Gobj_SettingItem_sound;
    public UIButton Btn_btn_click_sound;
    public Text Txt_btn_click_sound_Text_sound;
    public GameObject Gobj_SettingItem_rules;
    public UIButton Btn_btn_click_rules;
    public Text Txt_btn_click_rules_Text_rules;
    public GameObject Gobj_SettingItem_recover;
    public Image Img_btn_click_recover;
    public Text Txt_Text_recover;
    public GameObject Gobj_SettingItem_evaluation;
    public UIButton Btn_btn_click;
    public Text Txt_btn_click_Text_evaluation;
    public GameObject Gobj_SettingItem_noad;
    public UIButton Btn_btn_click_noad;
    public Text Txt_btn_click_noad_Text_noad;
    public UIButton Btn_GoHomeBtn;
    
    //声音开关
    public GameObject obj_sound_off;
    public GameObject obj_sound_on;
    public Text text_sound_off;
    public Text text_sound_on;

    protected override void OnInitialize(Transform uiRoot)
    {
        base.OnInitialize(uiRoot);
        Tran_UIRoot = uiRoot;
        // Transform.Find returns null for a missing path, so a renamed or moved child makes the
        // following .gameObject or GetComponent call throw and stops initialisation partway.
        Gobj_SettingItem_sound = Tran_UIRoot.Find("items/SettingItem_sound").gameObject;
        // The button component sits on the bg child, not on btn_click_sound itself.
        Btn_btn_click_sound = Tran_UIRoot.Find("items/SettingItem_sound/btn_click_sound/bg").GetComponent<UIButton>();
        Txt_btn_click_sound_Text_sound = Tran_UIRoot.Find("items/SettingItem_sound/btn_click_sound/Text_sound").GetComponent<Text>();
        Gobj_SettingItem_rules = Tran_UIRoot.Find("items/SettingItem_rules").gameObject;
        Btn_btn_click_rules = Tran_UIRoot.Find("items/SettingItem_rules/btn_click_rules").GetComponent<UIButton>();
        Txt_btn_click_rules_Text_rules = Tran_UIRoot.Find("items/SettingItem_rules/btn_click_rules/Text_rules").GetComponent<Text>();
        Gobj_SettingItem_recover = Tran_UIRoot.Find("items/SettingItem_recover").gameObject;
        // The recover entry has only an Image and no UIButton, so nothing here gives it a click
        // handler.
        Img_btn_click_recover = Tran_UIRoot.Find("items/SettingItem_recover/btn_click_recover").GetComponent<Image>();
        Txt_Text_recover= Tran_UIRoot.Find("items/SettingItem_recover/btn_click_recover/Text_recover").GetComponent<Text>();
        Gobj_SettingItem_evaluation = Tran_UIRoot.Find("items/SettingItem_evaluation").gameObject;
        Btn_btn_click = Tran_UIRoot.Find("items/SettingItem_evaluation/btn_click").GetComponent<UIButton>();
        Txt_btn_click_Text_evaluation = Tran_UIRoot.Find("items/SettingItem_evaluation/btn_click/Text_evaluation").GetComponent<Text>();
        Gobj_SettingItem_noad = Tran_UIRoot.Find("items/SettingItem_noad").gameObject;
        Btn_btn_click_noad = Tran_UIRoot.Find("items/SettingItem_noad/btn_click_noad").GetComponent<UIButton>();
        Txt_btn_click_noad_Text_noad = Tran_UIRoot.Find("items/SettingItem_noad/btn_click_noad/Text_noad").GetComponent<Text>();
        Btn_GoHomeBtn = Tran_UIRoot.Find("GoHomeBtn").GetComponent<UIButton>();
        
        //声音开关
        obj_sound_off = Btn_btn_click_sound.transform.Find("obj_off").gameObject;
        obj_sound_on = Btn_btn_click_sound.transform.Find("obj_on").gameObject;
        text_sound_off = Btn_btn_click_sound.transform.Find("obj_off/Text_off").GetComponent<Text>();
        text_sound_on = Btn_btn_click_sound.transform.Find("obj_on/Text_on").GetComponent<Text>();
    }

    /// <summary>
    /// Selects the Middle value of EUICanvas for this panel.
    /// </summary>
    public override EUICanvas GetUICanvas()
    {
        return EUICanvas.Middle;
    }
}
