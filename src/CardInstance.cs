/*
 * One card in play, holding the CardInfo it is a copy of.
 */
public class CardInstance
{
    public CardInfo CardInfo;

    public CardInstance(CardInfo cardInfo)
    {
        CardInfo = cardInfo;
    }
}
