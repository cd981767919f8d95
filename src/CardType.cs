/*
 * The card types that the deck screen tells apart when it picks the cards a deck widget shows.
 */
public enum CardType
{
    Identity,
    ICE,
    Agenda,
    Hardware,
    Program,
}
