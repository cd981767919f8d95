/*
 * Builds a random deck of one side from the supported cards: a random identity and one to three
 * copies of each other card.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class DeckGenerator
{
    private CardDatabase mCardDatabase;
    private Random mRandom = new Random();

    public DeckGenerator(CardDatabase cardDatabase)
    {
        mCardDatabase = cardDatabase;
    }

    public Deck GenerateRandomCorpDeck()
    {
        return GenerateRandomDeck(PlayerSide.Corporation, "Generated Corp Deck");
    }

    public Deck GenerateRandomRunnerDeck()
    {
        return GenerateRandomDeck(PlayerSide.Runner, "Generated Runner Deck");
    }

    private Deck GenerateRandomDeck(PlayerSide side, string name)
    {
        List<CardInfo> cards = mCardDatabase.Cards.Where(c => c.Side == side && c.IsSupported).ToList();
        List<CardInfo> identities = cards.Where(c => c.Type == CardType.Identity).ToList();
        List<CardInfo> nonIdCards = cards.Except(identities).SelectMany(c => Enumerable.Repeat(c, mRandom.Next(1, 4))).ToList();
        return new Deck(name, identities[mRandom.Next(identities.Count)], nonIdCards);
    }
}
