/*
 * Starts the deck screen: makes the card database, image cache and repository for the DeckManager,
 * shows a selected or edited deck in the CardBrowser, quits on Back and sends Escape to the
 * DeckManager's dialogs before it closes the browser.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DeckScreen : MonoBehaviour
{
    [SerializeField]
    private DeckManager mDeckManager;

    [SerializeField]
    private CardBrowser mCardBrowser;

    [SerializeField]
    private CardObject mCardPrefab;

    [SerializeField]
    private DeckManager.DeckManagerMode mMode;

    [SerializeField]
    private Vector3 mBrowserPosition;

    [SerializeField]
    private Vector2 mBrowserSize;

    private List<CardObject> mShownCards = new List<CardObject>();

    void Start()
    {
        var cardDatabase = new CardDatabase();
        // The repository and the manager are given the same CardDatabase instance.
        mDeckManager.Init(new DeckRepository(cardDatabase), new ImageCache(), cardDatabase);
        mDeckManager.SetMode(mMode);
        mDeckManager.UpdateDeckDisplay();

        mDeckManager.DeckSelected += ShowDeck;
        // Selecting a deck and editing one both open it in the browser. Back quits through
        // Application.Quit.
        mDeckManager.DeckEdited += ShowDeck;
        mDeckManager.BackButtonClicked += Application.Quit;
        mCardBrowser.CloseButtonClicked += CloseBrowser;
    }

    void Update()
    {
        // Escape goes to the manager first. The browser closes only when HandleEscape returns
        // false and the browser is open, and HandleEscape is not called at all unless Escape is
        // down.
        if (Input.GetKeyDown(KeyCode.Escape) && !mDeckManager.HandleEscape() && mCardBrowser.gameObject.activeSelf)
        {
            CloseBrowser();
        }

        if (mCardBrowser.gameObject.activeSelf)
        {
            // The browser is updated from here, and only while its object is active.
            mCardBrowser.ManualUpdate();
        }
    }

    private void ShowDeck(Deck deck)
    {
        // Cards of the deck shown before are destroyed first, so opening a deck twice leaves a
        // single set.
        DestroyShownCards();
        // One CardObject per copy, identity first. An identity plus 3 Slate Wall gives four
        // objects.
        foreach (CardInfo card in deck.NonIdCards.Prepend(deck.Identity))
        {
            CardObject cardObject = Instantiate(mCardPrefab);
            cardObject.Refresh(new CardInstance(card));
            mShownCards.Add(cardObject);
        }
        mCardBrowser.SetCards(mShownCards);
        mCardBrowser.Show(mBrowserPosition, mBrowserSize);
    }

    private void CloseBrowser()
    {
        DestroyShownCards();
        mCardBrowser.Hide();
    }

    private void DestroyShownCards()
    {
        foreach (CardObject card in mShownCards)
        {
            Destroy(card.gameObject);
        }
        // A new list is made rather than clearing this one, so the list already handed to SetCards
        // is not emptied here.
        mShownCards = new List<CardObject>();
    }
}
