/*
 * One card of the card file; every copy of a card in a deck is the same CardInfo.
 */
using System.Collections.Generic;

public class CardInfo
{
    public string Title;
    public PlayerSide Side;
    public CardType Type;
    public Faction Faction;
    public List<Subtype> SubTypes;
    public bool IsSupported;
}
