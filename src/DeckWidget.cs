/*
 * Shows one deck as a name, an invalid-deck badge and three card faces: the identity plus two
 * representative cards chosen in SetDeck. Start records the rest and hover positions of the three
 * card transforms, and Update eases the cards between them while the pointer is over the widget. A
 * pointer press raises Clicked with this widget, and SetIsSelected toggles a Selected child under
 * the identity card.
 */
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

public class DeckWidget : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler
{
    [SerializeField]
    private Transform mId;

    [SerializeField]
    private Transform mLeftCard;

    [SerializeField]
    private Transform mRightCard;

    [SerializeField]
    private Transform mIdHoverPos;

    [SerializeField]
    private Transform mLeftCardHoverPos;

    [SerializeField]
    private Transform mRightCardHoverPos;

    [SerializeField]
    private Transform mInvalidDeckBadge;

    [SerializeField]
    private TextMeshPro mDeckName;

    public Action<DeckWidget> Clicked;

    private Vector3 mIdInitialPos;
    private Vector3 mLeftInitialPos;
    private Vector3 mRightInitialPos;

    private Vector3 mIdHoverPosVec;
    private Vector3 mLeftHoverPosVec;
    private Vector3 mRightHoverPosVec;

    private bool mHovered;
    private float mT;

    private Deck mDeck;

    void Start()
    {
        mIdInitialPos = mId.localPosition;
        mLeftInitialPos = mLeftCard.localPosition;
        mRightInitialPos = mRightCard.localPosition;

        mIdHoverPosVec = mIdHoverPos.localPosition;
        mLeftHoverPosVec = mLeftCardHoverPos.localPosition;
        mRightHoverPosVec = mRightCardHoverPos.localPosition;
    }

    void Update()
    {
        if (mHovered)
        {
            // At 4 per second a full move takes 0.25 s in either direction, and reversing midway
            // resumes from the current value.
            mT += Time.deltaTime * 4.0f;
        }
        else
        {
            mT -= Time.deltaTime * 4.0f;
        }
        mT = Mathf.Clamp01(mT);

        float wt = Interpolation.EaseOutCubic(mT);

        mId.localPosition = Vector3.Lerp(mIdInitialPos, mIdHoverPosVec, wt);
        mLeftCard.localPosition = Vector3.Lerp(mLeftInitialPos, mLeftHoverPosVec, wt);
        mRightCard.localPosition = Vector3.Lerp(mRightInitialPos, mRightHoverPosVec, wt);
    }

    public void SetIsSelected(bool selected)
    {
        mId.Find("Selected").gameObject.SetActive(selected);
    }

    public void SetDeck(Deck deck, ImageCache imageCache)
    {
        mDeck = deck;

        mDeckName.text = deck.Name;

        mInvalidDeckBadge.gameObject.SetActive(!deck.IsSupported);

        // Decide what gets shown on which card
        var cards = deck.NonIdCards.ToList();
        // Adding the identity guarantees at least one card, so First below cannot fail. It also
        // lets the identity compete for the left and right slots.
        cards.Add(deck.Identity);
        // Single throws unless each transform has exactly one MeshRenderer. Reading material gives
        // each renderer its own instance, so the textures set here affect only this widget.
        Material idMaterial = mId.Find("Art").GetComponentsInChildren<MeshRenderer>().Single().material;
        Material leftMaterial = mLeftCard.GetComponentsInChildren<MeshRenderer>().Single().material;
        Material rightMaterial = mRightCard.GetComponentsInChildren<MeshRenderer>().Single().material;

        CardInfo id = null;
        CardInfo leftCard = null;
        CardInfo rightCard = null;

        var distinctCards = cards.Distinct().ToList();
        // Counts the copies of each distinct card; for example, three copies of one ICE give it a
        // count of 3. The count is used below to prefer cards the deck plays most.
        var cardCounts = distinctCards.ToDictionary(c => c, c => cards.Count(d => c == d));

        var side = cards.First().Side;
        Asserts.True(cards.All(c => c.Side == side));
        
        // Always show the identity
        id = cards.SingleOrDefault(c => c.Type == CardType.Identity);

        // SingleOrDefault above throws if the deck holds more than one Identity card. Without an
        // identity, the faction tie-break falls back to the side's neutral faction.
        var primaryFaction = id?.Faction ?? (side == PlayerSide.Runner ? Faction.NeutralRunner : Faction.NeutralCorp);
        // For the first card, pick the most common agenda/ice for corps, and console/icebreaker for runners. If we can't do either of these, anything will work
        if (side == PlayerSide.Corporation)
        {
            // Cards are ranked by type match, then copy count, then primary faction. With no ICE,
            // the most-copied card of any type takes the left slot, possibly the identity itself.
            leftCard = cards.OrderByDescending(c => c.Type == CardType.ICE).ThenByDescending(c => cardCounts[c]).ThenByDescending(c => c.Faction == primaryFaction).FirstOrDefault();
            rightCard = cards.OrderByDescending(c => c.Type == CardType.Agenda).ThenByDescending(c => cardCounts[c]).ThenByDescending(c => c.Faction == primaryFaction).FirstOrDefault();
        }

        if (side == PlayerSide.Runner)
        {
            // The second OrderByDescending re-sorts the whole list. Cards with the Console subtype
            // therefore rank first, then by copy count and faction, and the Hardware key only
            // orders the remaining ties; the right card follows the same pattern with Icebreaker.
            leftCard = cards.OrderByDescending(c => c.Type == CardType.Hardware)
                .OrderByDescending(c => c.SubTypes.Contains(Subtype.Console))
                .ThenByDescending(c => cardCounts[c])
                .ThenByDescending(c => c.Faction == primaryFaction).FirstOrDefault();
            rightCard = cards.OrderByDescending(c => c.Type == CardType.Program)
                .OrderByDescending(c => c.SubTypes.Contains(Subtype.Icebreaker))
                .ThenByDescending(c => cardCounts[c])
                .ThenByDescending(c => c.Faction == primaryFaction).FirstOrDefault();
        }
        // A missing card shows the side's card back. For a side that is neither Corporation nor
        // Runner, both slots stay null and show backs.
        Texture2D idTexture = id is not null ? imageCache.GetCardImageOrNull(id) : imageCache.GetCardBackForSide(side);
        Texture2D leftTexture = leftCard is not null ? imageCache.GetCardImageOrNull(leftCard) : imageCache.GetCardBackForSide(side);
        Texture2D rightTexture = rightCard is not null ? imageCache.GetCardImageOrNull(rightCard) : imageCache.GetCardBackForSide(side);
        
        idMaterial.mainTexture = idTexture;
        leftMaterial.mainTexture = leftTexture;
        rightMaterial.mainTexture = rightTexture;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        mHovered = true;
    }
    public void OnPointerExit(PointerEventData eventData)
    {
        mHovered = false;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        Clicked?.Invoke(this);
    }

    public Deck GetDeck()
    {
        return mDeck;
    }
}
