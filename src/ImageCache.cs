/*
 * Loads and keeps StreamingAssets/Images/<title>.png (null when missing), named after its title.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Titles are the keys. The card backs use "Runner Back" and "Corp Back" in the same key set, and
/// every side but Runner gets the corp back.
/// </summary>
public class ImageCache
{
    private Dictionary<string, Texture2D> mImages = new Dictionary<string, Texture2D>();

    public Texture2D GetCardImageOrNull(CardInfo card)
    {
        return LoadImageOrNull(card.Title);
    }

    public Texture2D GetCardBackForSide(PlayerSide side)
    {
        return LoadImageOrNull(side == PlayerSide.Runner ? "Runner Back" : "Corp Back");
    }

    private Texture2D LoadImageOrNull(string title)
    {
        // A missing file is stored as null too, so the disk is checked only once per title.
        if (!mImages.TryGetValue(title, out Texture2D texture))
        {
            string path = Path.Combine(Application.streamingAssetsPath, "Images", title + ".png");
            if (File.Exists(path))
            {
                // LoadImage replaces the 2 by 2 size with the image's own size.
                texture = new Texture2D(2, 2);
                texture.LoadImage(File.ReadAllBytes(path));
                // The texture is named after its title, the name that show prints.
                texture.name = title;
            }
            mImages[title] = texture;
        }
        return texture;
    }
}
