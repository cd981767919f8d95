/*
 * A deck: its identity and one CardInfo per copy of every other card. The text format is the
 * deck's name on the first line, then one "<copies> <title>" line per card.
 */
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Filename starts as the letters and digits of the name, so "My Deck 2" gives "MyDeck2".
/// DeckRepository replaces it with the file name for decks read from disk.
/// </summary>
public class Deck
{
    public string Name;
    public string Filename;
    public CardInfo Identity;
    public List<CardInfo> NonIdCards;
    /// <summary>
    /// Set by DeckRepository.RefreshSupportedDecks, not by the constructor, so a new deck reads
    /// false until a refresh.
    /// </summary>
    public bool IsSupported;

    public Deck(string name, CardInfo identity, List<CardInfo> nonIdCards)
    {
        Name = name;
        Filename = string.Concat(name.Where(char.IsLetterOrDigit));
        Identity = identity;
        NonIdCards = nonIdCards;
    }

    // Throws a FormatException whose message tells the user what to change.
    public static Deck Read(string text, CardDatabase cardDatabase)
    {
        // Lines are trimmed and blank ones dropped, which accepts \r\n line ends and empty lines.
        // The first line left is the name.
        string[] lines = text.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0).ToArray();
        if (lines.Length == 0)
        {
            throw new FormatException("The deck is empty. Enter its name on the first line, then one line per card: <copies> <title>.");
        }

        var cards = new List<CardInfo>();
        foreach (string line in lines.Skip(1))
        {
            string[] parts = line.Split(' ', 2);
            // "3 Slate Wall" gives three copies. A line with no title, a non-number, or a count
            // below 1 is rejected.
            if (parts.Length < 2 || !int.TryParse(parts[0], out int copies) || copies < 1)
            {
                throw new FormatException($"\"{line}\" is not <copies> <title>, as in \"3 Slate Wall\".");
            }
            string title = parts[1].Trim();
            CardInfo card = cardDatabase.GetCardOrNull(title)
                ?? throw new FormatException($"There is no card called \"{title}\". Check its spelling.");
            // All copies are the same CardInfo object, which is what lets Write group them.
            cards.AddRange(Enumerable.Repeat(card, copies));
        }

        // The identity is listed like any other card, as "1 <title>". Two copies of it, or none,
        // fail here.
        List<CardInfo> identities = cards.Where(c => c.Type == CardType.Identity).ToList();
        if (identities.Count != 1)
        {
            throw new FormatException($"A deck needs exactly one identity, and this one has {identities.Count}.");
        }
        CardInfo identity = identities[0];
        // Every card, the identity included, is checked against the identity's side.
        CardInfo otherSide = cards.FirstOrDefault(c => c.Side != identity.Side);
        if (otherSide != null)
        {
            throw new FormatException($"\"{otherSide.Title}\" is a {otherSide.Side} card and cannot go in a deck of the {identity.Side} identity \"{identity.Title}\".");
        }
        // Removes the single identity entry, so NonIdCards holds only the other cards.
        cards.Remove(identity);
        return new Deck(lines[0], identity, cards);
    }

    public string Write()
    {
        // Groups by reference, in order of first appearance. The identity's line comes first, and
        // "3 Slate Wall" appears once however its copies were spread. Reading this text back gives
        // the same cards and counts.
        IEnumerable<string> lines = NonIdCards.Prepend(Identity).GroupBy(c => c).Select(g => $"{g.Count()} {g.Key.Title}");
        // The name comes first and the text ends with a line break.
        return string.Join("\n", lines.Prepend(Name)) + "\n";
    }
}
