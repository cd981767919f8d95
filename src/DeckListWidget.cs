/*
 * Instantiates one deck widget per deck under this transform and forwards each widget's click
 * through DeckWidgetClicked. Update repositions the widgets every frame as a grid, filling each
 * row of mDecksPerRow from left to right.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DeckListWidget : MonoBehaviour
{
    [SerializeField]
    private float mXOffset;

    [SerializeField]
    private float mYOffset;

    [SerializeField]
    private int mDecksPerRow;

    [SerializeField]
    private GameObject mDeckWidgetPrefab;

    public Action<DeckWidget> DeckWidgetClicked;

    private List<DeckWidget> mDecks = new List<DeckWidget>();

    private float mScrollPos;

    void Update()
    {
        int i = 0;
        foreach (DeckWidget deck in mDecks)
        {
            // With 4 per row, the sixth deck (i = 5) sits in column 1, row 1. mDecksPerRow must be
            // above zero, or the modulo throws as soon as there is a deck.
            int x = i % mDecksPerRow;
            int y = i / mDecksPerRow;
            deck.transform.localPosition = new Vector3(x * mXOffset, y * mYOffset, 0);
            i++;
        }
    }

    public void SpawnDecks(List<Deck> decks, ImageCache imageCache)
    {
        // destroy previously spawned decks if any exist
        foreach (DeckWidget oldDeck in mDecks)
        {
            Destroy(oldDeck.gameObject);
        }
        mDecks.Clear();

        foreach (Deck deck in decks)
        {
            GameObject deckObject = Instantiate(mDeckWidgetPrefab);
            deckObject.GetComponent<DeckWidget>().SetDeck(deck, imageCache);
            deckObject.transform.SetParent(transform, false);
            deckObject.GetComponent<DeckWidget>().Clicked = (DeckWidget dw) =>
            {
                DeckWidgetClicked?.Invoke(dw);
            };
            mDecks.Add(deckObject.GetComponent<DeckWidget>());
        }
    }
}
