/*
 * Easing curves that map a time fraction from 0 to 1 onto a weight from 0 to 1.
 */
public static class Interpolation
{
    public static float EaseOutCubic(float t)
    {
        float rest = 1 - t;
        return 1 - rest * rest * rest;
    }
}
