using System;
using Assets.Config;

/// <summary>
/// One Chinese text, keyed by its id; loaded from Resources/Config/ConstStringDataCN.
/// </summary>
[Serializable]
public class ConstStringDataCN : ConfigDataBase
{
    public uint id;
    public string text;

    public override uint Key()
    {
        return id;
    }
}

[Serializable]
public class ConstStringDataCNConfig : ConfigBase<ConstStringDataCN>
{
}
