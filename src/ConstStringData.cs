using System;
using Assets.Config;

/// <summary>
/// One English text, keyed by its id; loaded from Resources/Config/ConstStringData.
/// </summary>
[Serializable]
public class ConstStringData : ConfigDataBase
{
    public uint id;
    public string text;

    public override uint Key()
    {
        return id;
    }
}

[Serializable]
public class ConstStringDataConfig : ConfigBase<ConstStringData>
{
}
