// Small working replacement for the third-party easing-curve class the scripts use
// (Easing.Exponential.Out(t) and the like): the standard curves, each with f(0) = 0 and f(1) = 1.
// Callers may pass t a little past 1; the curves are not clamped.
using System;

public static class Easing
{
    public static class Exponential
    {
        public static float In(float k)
        {
            return k == 0f ? 0f : (float)Math.Pow(2f, 10f * (k - 1f));
        }

        public static float Out(float k)
        {
            return k == 1f ? 1f : 1f - (float)Math.Pow(2f, -10f * k);
        }
    }

    public static class Cubic
    {
        public static float Out(float k)
        {
            k -= 1f;
            return k * k * k + 1f;
        }

        public static float InOut(float k)
        {
            if (k < 0.5f)
                return 4f * k * k * k;
            k -= 1f;
            return 4f * k * k * k + 1f;
        }
    }

    public static class Quartic
    {
        public static float Out(float k)
        {
            k -= 1f;
            return 1f - k * k * k * k;
        }

        public static float InOut(float k)
        {
            if (k < 0.5f)
                return 8f * k * k * k * k;
            k -= 1f;
            return 1f - 8f * k * k * k * k;
        }
    }
}
