/*
 * The subtypes that the deck screen tells apart when it picks the cards a runner deck shows.
 */
public enum Subtype
{
    Console,
    Icebreaker,
}
