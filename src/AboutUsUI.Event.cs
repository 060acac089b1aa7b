//this file is auto create by tool please don't modify it
using UnityEngine;
using DG.Tweening;

public partial class AboutUsUI : AboutUsUIBase
{
}
