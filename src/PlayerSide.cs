/*
 * The side of a card or deck; Both is only the deck list's filter for the two sides together.
 */
public enum PlayerSide
{
    Corporation,
    Runner,
    Both,
}
