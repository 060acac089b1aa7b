using UnityEngine;
using DG.Tweening;

public partial class EvaluationUI : EvaluationUIBase
{
}
