/*
 * Adds a deck to the repository and, where the platform can write StreamingAssets, saves it as
 * Decks/Runner/<Filename>.txt or Decks/Corp/<Filename>.txt, the file that deleting it removes.
 */
using System.IO;
using UnityEngine;

public static class DeckSaving
{
    public static void AddAndSaveDeck(Deck deck, DeckRepository repository)
    {
        repository.AddDeck(deck);
        repository.RefreshSupportedDecks();
        if (UnityUtilities.PlatformSupportsSaving())
        {
            string folder = Path.Combine(Application.streamingAssetsPath, "Decks", deck.Identity.Side == PlayerSide.Runner ? "Runner" : "Corp");
            File.WriteAllText(Path.Combine(folder, deck.Filename + ".txt"), deck.Write());
        }
    }
}
