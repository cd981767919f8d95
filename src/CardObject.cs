/*
 * One card shown in the CardBrowser. Refresh keeps the card instance and shows its title.
 */
using TMPro;
using UnityEngine;

public class CardObject : MonoBehaviour
{
    [SerializeField]
    private TextMeshPro mTitle;

    public CardInstance CardInstance { get; private set; }

    public void Refresh(CardInstance cardInstance)
    {
        CardInstance = cardInstance;
        mTitle.text = cardInstance.CardInfo.Title;
    }
}
