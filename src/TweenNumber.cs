/*
 * Counts a Text label's number up or down to a target with a DOTween tween, starting from the
 * shown number or from a given one. Any running tween is killed first, so only one drives the
 * label at a time.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class TweenNumber : MonoBehaviour
{
    Text _numText;

    int _toNumber;

    Tweener _tweener;

    private void Awake()
    {
        _numText = GetComponent<Text>();
    }

    public void TweenTo(int tonumber, float duration, float delay)
    {
        // A repeated target is ignored even if the text changed elsewhere; since _toNumber starts
        // at 0, a first call aiming at 0 is skipped too.
        if (_toNumber == tonumber) return;
        _toNumber = tonumber;
        int curNum;
        // Text that is not an integer makes the count start from 0.
        if (!int.TryParse(_numText.text, out curNum))
        {
            curNum = 0;
        }
        if (_tweener != null) _tweener.Kill();
        // The getter and setter share the captured curNum, so the tween reads back each value it
        // has just set.
        _tweener = DOTween.To(() => curNum, v =>
        {
            curNum = v;
            _numText.text = v.ToString();
        }, _toNumber, duration).SetDelay(delay);
    }

    public void TweenTo(int fromNumber , int tonumber, float duration, float delay)
    {
        _numText.text = fromNumber.ToString();
        var curNum = fromNumber;
        _toNumber = tonumber;
        if (_tweener != null) _tweener.Kill();
        _tweener = DOTween.To(() => curNum, v =>
        {
            curNum = v;
            _numText.text = v.ToString();
        }, _toNumber, duration).SetDelay(delay);
    }
}
