/// <summary>
/// Shared static draw-depth values, one for fades, one for buttons.
/// </summary>
class DepthConsts
{
    public static float FADE_DEPTH = 10000.0f;
    public static float BUTTON_DEPTH = 8000.0f;
}
