// Replacement for DOTween (DG.Tweening, not available here): the Ease values and their easing formulas.
using System;

namespace DG.Tweening
{
    /// <summary>
    /// Eval picks a curve by the ease's offset from InSine. The offset divided by 3 gives the
    /// family, and the remainder gives In, Out or InOut. DOTween's Flash eases are absent.
    /// </summary>
    public enum Ease
    {
        Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo, InCirc, OutCirc, InOutCirc,
        InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack, InBounce, OutBounce, InOutBounce
    }

    static class Eases
    {
        // Each family has an "In" curve; Out is its mirror, InOut joins In and Out at the half.
        internal static float Eval(Ease e, float x)
        {
            if (e == Ease.Linear) return x;
            // Unset always eases as OutQuad here; DOTween uses its default ease setting, which is
            // OutQuad unless changed.
            if (e == Ease.Unset) e = Ease.OutQuad;
            int k = (int)e - (int)Ease.InSine, fam = k / 3;
            switch (k % 3)
            {
                case 0: return (float)In(fam, x, false);
                case 1: return (float)(1 - In(fam, 1 - x, false));
                default: return (float)(x < 0.5 ? In(fam, 2 * x, true) / 2 : 1 - In(fam, 2 - 2 * x, true) / 2);
            }
        }

        static double In(int fam, double x, bool inOut)
        {
            if (x <= 0) return 0;
            if (x >= 1) return 1;
            switch (fam)
            {
                case 0: return 1 - Math.Cos(x * Math.PI / 2);
                case 1: case 2: case 3: case 4: return Math.Pow(x, fam + 1);
                case 5: return Math.Pow(2, 10 * x - 10);
                case 6: return 1 - Math.Sqrt(1 - x * x);
                case 7: { double p = inOut ? 0.45 : 0.3; return -Math.Pow(2, 10 * (x - 1)) * Math.Sin((x - 1 - p / 4) * 2 * Math.PI / p); }
                case 8: { double s = inOut ? 1.70158 * 1.525 : 1.70158; return (s + 1) * x * x * x - s * x * x; }
                default: return 1 - OutBounce(1 - x);
            }
        }

        static double OutBounce(double x)
        {
            const double n = 7.5625, d = 2.75;
            if (x < 1 / d) return n * x * x;
            if (x < 2 / d) return n * (x -= 1.5 / d) * x + 0.75;
            if (x < 2.5 / d) return n * (x -= 2.25 / d) * x + 0.9375;
            return n * (x -= 2.625 / d) * x + 0.984375;
        }
    }
}
