using UnityEngine;
using DG.Tweening;

public partial class HintMessageBoxUI : HintMessageBoxUIBase
{
}
