/*
 * Lays out a list of card objects as a fan over thirteen fixed slots, scaled by the play area
 * width. Show sizes and places the panel, resets the scrollbar and calls ManualUpdate. Nothing
 * here calls ManualUpdate each frame, so callers must repeat it when the scrollbar moves. The
 * close button only raises CloseButtonClicked.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CardBrowser : MonoBehaviour
{
    [SerializeField]
    private Scrollbar mScrollbar;

    [SerializeField]
    private Button mCloseButton;

    private float mPlayAreaWidth;
    private float mPlayAreaHeight;

    private List<CardObject> mCards = new List<CardObject>();
    private RectTransform mRectTransform;

    /// <summary>
    /// Slots 3 to 9 form the visible arc, while slots 0 to 2 and 10 to 12 stack overflow cards at
    /// the edges. x and y are fractions of the width, and z is used unscaled.
    /// </summary>
    private List<Vector3> mPositions = new List<Vector3>
    {
        new Vector3(0.36f, 0, -0.5f),
        new Vector3(0.35f, 0, -0.6f),
        new Vector3(0.34f, 0, -0.7f),
        new Vector3(0.33f, 0, -1.4f),
        new Vector3(0.22f, 0.04f, -1.3f),
        new Vector3(0.11f, 0.053f, -1.2f),
        new Vector3(0, 0.06f, -1.1f),
        new Vector3(-0.11f, 0.053f, -1f),
        new Vector3(-0.22f, 0.04f, -0.9f),
        new Vector3(-0.33f, 0, -0.8f),
        new Vector3(-0.34f, 0, -0.7f),
        new Vector3(-0.35f, 0, -0.6f),
        new Vector3(-0.36f, 0, -0.5f),
    };

    private List<float> mRotations = new List<float>
    {
        -30f, -30f, -30f, -21f, -14f, -7f, 0f,
        7f, 14f, 21f, 30f, 30f, 30f
    };

    public IReadOnlyList<CardObject> GetCardsShown() => mCards;

    public event Action CloseButtonClicked;

    void Awake()
    {
        mRectTransform = transform as RectTransform;
    }

    void Start()
    {
        mCloseButton.onClick.AddListener(() =>
        {
            CloseButtonClicked?.Invoke();
        });
    }

    void OnDestroy()
    {
        mCloseButton.onClick.RemoveAllListeners();
    }

    public void ManualUpdate()
    {
        int numRightCards = mCards.Count - 7;

        // A scrollbar value of 1 gives offset 0. With 10 cards and a value of 0.5, offsetRaw is
        // 1.5, so offset is 1 and interp is 0.5, which puts each card halfway toward the slot
        // below its own.
        float offsetRaw = (1.0f - mScrollbar.value) * numRightCards;
        // The 0.01 nudge keeps a value just under a whole number from truncating one step short.
        int offset = (int)(offsetRaw + 0.01f);
        float interp = offsetRaw - offset;

        float scale = mPlayAreaWidth;

        for (int i = 0; i < mCards.Count; i++)
        {
            int index = i - offset + 3;

            // Fewer than seven cards are centred on slot 6 with no scrolling; for example, 4 cards
            // take slots 4 to 7.
            if (mCards.Count < 7)
            {
                index = 6 - mCards.Count / 2;
                index += i;
                interp = 0;
            }

            mScrollbar.gameObject.SetActive(mCards.Count > 7);

            // The last card in the list is placed first, in the lowest slot.
            int cardsIndex = mCards.Count - 1 - i;
            CardObject card = mCards[cardsIndex];
            if (index >= 0 && index < mPositions.Count)
            {
                Vector3 pos = mPositions[index];
                float rot = mRotations[index];
                if (index > 0)
                {
                    pos += (mPositions[index - 1] - pos) * interp;
                    // Depth snaps to the lower slot's z once interp passes halfway, instead of
                    // blending.
                    pos.z = mPositions[index - (interp > 0.5f ? 1 : 0)].z;
                    rot += (mRotations[index - 1] - rot) * interp;
                }

                card.transform.localPosition = new Vector3(pos.x * scale, pos.y * scale, pos.z)
                    + new Vector3(transform.position.x, transform.position.y, 0);
                card.transform.localRotation = Quaternion.Euler(Vector3.forward * rot);
                card.transform.localScale = Vector3.one * scale * 0.15f;
                card.gameObject.SetActive(true);
            }
            else
            {
                card.gameObject.SetActive(false);
            }
        }
    }

    public void Show(Vector3 position, Vector2 size)
    {
        gameObject.SetActive(true);

        mPlayAreaWidth = size.x;
        mPlayAreaHeight = size.y;

        foreach (CardObject card in mCards)
        {
            card.gameObject.SetActive(true);
            // Not sure why this needs to be here, but otherwise the background border gets cut off.
            card.Refresh(card.CardInstance);
        }

        gameObject.SetActive(true);
        mRectTransform.position = position;
        mRectTransform.SetWidth(size.x);
        mRectTransform.SetHeight(size.y);
        mScrollbar.value = 1f;

        ManualUpdate();
    }

    public void Hide()
    {
        gameObject.SetActive(false);
        mCards = new List<CardObject>();
    }

    /// <summary>
    /// Keeps the caller's list itself, and GetCardsShown returns that same list. Hide swaps in a
    /// new empty list and leaves the card objects untouched.
    /// </summary>
    public void SetCards(List<CardObject> cards)
    {
        mCards = cards;
    }
}
