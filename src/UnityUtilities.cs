/*
 * Engine helpers: whether StreamingAssets is writable here, and a RectTransform's width or height.
 */
using UnityEngine;

public static class UnityUtilities
{
    /// <summary>
    /// True only for the Windows, macOS and Linux editors and players. Every other platform,
    /// Android included, gets false, and DeckSaving then writes no file.
    /// </summary>
    public static bool PlatformSupportsSaving()
    {
        return Application.platform is RuntimePlatform.WindowsEditor or RuntimePlatform.OSXEditor or RuntimePlatform.LinuxEditor
            or RuntimePlatform.WindowsPlayer or RuntimePlatform.OSXPlayer or RuntimePlatform.LinuxPlayer;
    }

    public static void SetWidth(this RectTransform rectTransform, float width)
    {
        // Changes only sizeDelta and keeps the height. With stretched anchors, sizeDelta is an
        // offset rather than the full width.
        rectTransform.sizeDelta = new Vector2(width, rectTransform.sizeDelta.y);
    }

    public static void SetHeight(this RectTransform rectTransform, float height)
    {
        rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, height);
    }
}
