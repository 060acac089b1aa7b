using UnityEngine;

public class CommonFunction
{
    /// <summary>
    /// An instance of prefab under parent, keeping the prefab's local position, rotation and scale.
    /// </summary>
    public static GameObject InstantiateGameObject(GameObject prefab, Transform parent)
    {
        return GameObject.Instantiate(prefab, parent);
    }

    public static T InstantiateObject<T>(GameObject template, Transform parent) where T : Component
    {
        return InstantiateGameObject(template, parent).GetComponent<T>();
    }

    /// <summary>
    /// The text of id: Chinese from ConstStringDataCN, any other language from ConstStringData. A
    /// missing id (ConfigBase logs it) or unloaded config gives an empty string.
    /// </summary>
    public static string GetConstString(uint id, EAppLanguage language)
    {
        ConfigManager config = Singleton<ConfigManager>.Instance;
        if (language == EAppLanguage.Chinese)
        {
            ConstStringDataCN dataCN = config.ConstStringDataCN != null ? config.ConstStringDataCN.GetData(id) : null;
            return dataCN != null && dataCN.text != null ? dataCN.text : string.Empty;
        }

        ConstStringData data = config.ConstStringData != null ? config.ConstStringData.GetData(id) : null;
        return data != null && data.text != null ? data.text : string.Empty;
    }
}
