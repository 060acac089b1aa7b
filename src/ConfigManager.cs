/*
 * Loads the two string config tables held by this singleton: each is read from a binary-serialized
 * TextAsset in Resources, cast to its config type T, and then has DeserializeDataMember called on
 * it. Both fields stay null until LoadConfig() has run.
 */
using System.IO;
using Assets.Config;
using UnityEngine;

public class ConfigManager : Singleton<ConfigManager>
{
	public ConstStringDataConfig ConstStringData;
    public ConstStringDataCNConfig ConstStringDataCN;

    private static T LoadConfig<T, F>()
        where T : ConfigBase<F> where F : ConfigDataBase
    {
        // The resource name comes from the namespace-qualified name of the data type F, not of the
        // config type T.
        string path = typeof(F).ToString();
        path = string.Format("Config/{0}", path);
        System.Runtime.Serialization.IFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
        Stream s = null;

        TextAsset file = Resources.Load<TextAsset>(path);
        s = new MemoryStream(file.bytes);
        T cfg = (T)formatter.Deserialize(s);
        s.Close();
        cfg.DeserializeDataMember();
        return cfg;
    }

    private static T LoadConfig<T, F>(Stream stream)
        where T : ConfigBase<F> where F : ConfigDataBase
    {
        if (stream == null)
        {
            return null;
        }

        System.Runtime.Serialization.IFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
        T cfg = (T)formatter.Deserialize(stream);
        // The stream passed in is closed here, so the caller cannot read from it again.
        stream.Close();
        cfg.DeserializeDataMember();
        return cfg;

    }

    public void LoadConfig()
    {
        ConstStringData = LoadConfig<ConstStringDataConfig, ConstStringData>();
        ConstStringDataCN = LoadConfig<ConstStringDataCNConfig, ConstStringDataCN>();
    }
}
