/// <summary>
/// Languages of the const strings: Chinese reads ConstStringDataCN, the others ConstStringData.
/// </summary>
public enum EAppLanguage
{
    Chinese,
    English,
    DE,
}
