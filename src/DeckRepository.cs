/*
 * Holds the decks of StreamingAssets/Decks/Corp and Decks/Runner, each in the list of its side.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public class DeckRepository
{
    public List<Deck> CorpDecks = new List<Deck>();
    public List<Deck> RunnerDecks = new List<Deck>();

    public DeckRepository(CardDatabase cardDatabase)
    {
        foreach (string folder in new[] { "Corp", "Runner" })
        {
            // Files are read in path order, so the order of each list does not depend on the
            // directory listing. A file that Deck.Read rejects throws out of this constructor.
            foreach (string path in Directory.GetFiles(Path.Combine(Application.streamingAssetsPath, "Decks", folder), "*.txt").OrderBy(p => p))
            {
                Deck deck = Deck.Read(File.ReadAllText(path), cardDatabase);
                // The file name without ".txt" replaces the Filename made from the deck's name, so
                // the deck keeps pointing at the file it came from.
                deck.Filename = Path.GetFileNameWithoutExtension(path);
                AddDeck(deck);
            }
        }
        RefreshSupportedDecks();
    }

    /// <summary>
    /// Every side other than Runner, Both included, goes to the corp list.
    /// </summary>
    public void AddDeck(Deck deck)
    {
        (deck.Identity.Side == PlayerSide.Runner ? RunnerDecks : CorpDecks).Add(deck);
    }

    /// <summary>
    /// Removes the deck from both lists, so the caller need not know its side. A deck that is not
    /// present changes nothing.
    /// </summary>
    public void RemoveDeck(Deck deck)
    {
        CorpDecks.Remove(deck);
        RunnerDecks.Remove(deck);
    }

    public void RefreshSupportedDecks()
    {
        foreach (Deck deck in CorpDecks.Concat(RunnerDecks))
        {
            // A deck is supported only when its identity and every other card are.
            deck.IsSupported = deck.Identity.IsSupported && deck.NonIdCards.All(c => c.IsSupported);
        }
    }
}
