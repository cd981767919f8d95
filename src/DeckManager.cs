/*
 * Drives the deck list screen. It picks which repository decks to show by side filter, hands them
 * to the list widget and reacts to clicks according to mode. In Select mode a click raises
 * DeckSelected; in Manage mode it marks the deck as selected and enables Edit and Delete. Deleting
 * goes through the confirmation dialog, importing goes through the import dialog, and the generate
 * buttons add a random deck and select it at once. Init must run before any of these reach the
 * repository.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class DeckManager : MonoBehaviour
{
    [SerializeField]
    private DeckListWidget mDeckListWidget;

    [SerializeField]
    private Button mBackButton_Select;

    [SerializeField]
    private Button mBackButton_Manage;

    [SerializeField]
    private Transform mTopBar_Manage;

    [SerializeField]
    private Transform mTopBar_Select;

    [SerializeField]
    private Transform mBottomBar_Manage;

    [SerializeField]
    private Button mFilterCorpButton;

    [SerializeField]
    private Button mFilterRunnerButton;

    [SerializeField]
    private Button mFilterBothButton;

    [SerializeField]
    private Button mDeleteButton;

    [SerializeField]
    private Button mEditButton;

    [SerializeField]
    private Button mCreateButton;

    [SerializeField]
    private Button mGenerateCorpDeckButton;

    [SerializeField]
    private Button mGenerateRunnerDeckButton;

    [SerializeField]
    private Button mImportButton;

    [SerializeField]
    private BasicConfirmationDialog mDeleteDeckConfirmation;

    [SerializeField]
    private ImportDeckDialog mImportDialog;

    public Action BackButtonClicked;
    public Action<Deck> DeckSelected;
    public Action<Deck> DeckEdited;

    public enum DeckManagerMode
    {
        Select,
        Manage,
    }

    /// <summary>
    /// Both shows corporation and runner decks together; see UpdateDeckDisplay.
    /// </summary>
    private PlayerSide mSideFilter = PlayerSide.Both;

    private DeckRepository mDeckRepository;
    private ImageCache mImageCache;
    private CardDatabase mCardDatabase;
    private Deck mSelectedDeck;
    private DeckWidget mSelectedDeckWidget;
    private Deck mDeckPendingDelete;
    private Deck mGeneratedCorpDeck;
    private Deck mGeneratedRunnerDeck;
    private DeckManagerMode mMode = DeckManagerMode.Manage;

    void Awake()
    {
        mBackButton_Select.onClick.AddListener(() => {
            BackButtonClicked?.Invoke();
        });

        mBackButton_Manage.onClick.AddListener(() => {
            BackButtonClicked?.Invoke();
        });

        mDeckListWidget.DeckWidgetClicked += OnDeckWidgetClicked;

        // Set up buttons
        mEditButton.interactable = false;
        mDeleteButton.interactable = false;

        // edit button
        mEditButton.onClick.AddListener(() => {
            // Only reachable after a widget is clicked in Manage mode, because the button starts
            // disabled and UpdateDeckDisplay disables it again.
            DeckEdited?.Invoke(mSelectedDeck);
        });
        // delete button
        mDeleteButton.onClick.AddListener(BeginDelete);
        // The dialog hides itself before raising either callback, so these handlers only settle
        // mDeckPendingDelete and the list.
        mDeleteDeckConfirmation.CancelClicked += CancelDelete;
        mDeleteDeckConfirmation.ConfirmClicked += ConfirmDelete;

        // filter context buttons
        mFilterCorpButton.onClick.AddListener(() => {
            SetSideFilter(PlayerSide.Corporation);
            // Changing the filter rebuilds the widgets, which also clears the current selection.
            UpdateDeckDisplay();
        });
        mFilterRunnerButton.onClick.AddListener(() => {
            SetSideFilter(PlayerSide.Runner);
            UpdateDeckDisplay();
        });
        mFilterBothButton.onClick.AddListener(() => {
            SetSideFilter(PlayerSide.Both);
            UpdateDeckDisplay();
        });

        mCreateButton.onClick.AddListener(() => {
        });
        // Generate button
        mGenerateCorpDeckButton.onClick.AddListener(GenerateCorpDeck);
        mGenerateRunnerDeckButton.onClick.AddListener(GenerateRunnerDeck);

        // Import button
        mImportButton.onClick.AddListener(() => 
        { 
            mImportDialog.gameObject.SetActive(true);
            mImportDialog.Clear();
        });

        mImportDialog.SaveDeckClicked += (Deck deck) =>
        {
            // The list is rebuilt after saving so the imported deck appears under the current
            // filter.
            DeckSaving.AddAndSaveDeck(deck, mDeckRepository);
            UpdateDeckDisplay();
        };
    }

    private void GenerateRunnerDeck()
    {
        // Only the latest generated deck per side is kept: the previous one is removed from the
        // repository before the new one is added. GenerateCorpDeck does the same for corporation
        // decks.
        if (mGeneratedRunnerDeck != null)
        {
            mDeckRepository.RemoveDeck(mGeneratedRunnerDeck);
        }

        mGeneratedRunnerDeck = new DeckGenerator(mCardDatabase).GenerateRandomRunnerDeck();
        mDeckRepository.AddDeck(mGeneratedRunnerDeck);
        mDeckRepository.RefreshSupportedDecks();
        // The new deck is passed on directly, in either mode, without being marked as selected in
        // the list.
        DeckSelected?.Invoke(mGeneratedRunnerDeck);
    }

    private void GenerateCorpDeck()
    {
        if (mGeneratedCorpDeck != null)
        {
            mDeckRepository.RemoveDeck(mGeneratedCorpDeck);
        }

        mGeneratedCorpDeck = new DeckGenerator(mCardDatabase).GenerateRandomCorpDeck();
        mDeckRepository.AddDeck(mGeneratedCorpDeck);
        mDeckRepository.RefreshSupportedDecks();
        DeckSelected?.Invoke(mGeneratedCorpDeck);
    }

    private void BeginDelete()
    {
        // Delete is only interactable after a selection, so mSelectedDeck is expected to be set
        // here; a null value throws when reading Name.
        mDeckPendingDelete = mSelectedDeck;
        mDeleteDeckConfirmation.SetText($"Are you sure you want to delete the deck \"{mDeckPendingDelete.Name}\"");
        mDeleteDeckConfirmation.gameObject.SetActive(true);

    }

    private void CancelDelete()
    {
        mDeckPendingDelete = null;
    }

    private void ConfirmDelete()
    {
        mDeckRepository.RemoveDeck(mDeckPendingDelete);
        if (UnityUtilities.PlatformSupportsSaving())
        {
            // The file sits under StreamingAssets/Decks, in a Runner or Corp folder picked by the
            // identity's side. Any side other than Runner maps to Corp, so a runner deck with
            // Filename "x" maps to Decks/Runner/x.txt.
            string filePath = Path.Combine(Application.streamingAssetsPath, "Decks", (mDeckPendingDelete.Identity.Side == PlayerSide.Runner ? "Runner" : "Corp"), mDeckPendingDelete.Filename + ".txt");
            File.Delete(filePath);
        }
        // The selection is dropped only when the deleted deck was the selected one.
        // UpdateDeckDisplay below clears it in any case.
        if (mSelectedDeck == mDeckPendingDelete)
        {
            mSelectedDeckWidget = null;
            mSelectedDeck = null;
        }
        mDeckPendingDelete = null;
        UpdateDeckDisplay();
    }

    private void OnDeckWidgetClicked(DeckWidget deckWidget)
    {
        if (mMode == DeckManagerMode.Select)
        {
            DeckSelected?.Invoke(deckWidget.GetDeck());
        }
        else
        {
            // The previous widget, if any, is unmarked before the new one is marked, so at most
            // one widget shows as selected.
            mSelectedDeck = deckWidget.GetDeck();
            mSelectedDeckWidget?.SetIsSelected(false);
            mSelectedDeckWidget = deckWidget;
            mSelectedDeckWidget.SetIsSelected(true);
            mEditButton.interactable = true;
            mDeleteButton.interactable = true;
        }
    }

    public void Init(DeckRepository deckRepository, ImageCache imageCache, CardDatabase cardDatabase)
    {
        mDeckRepository = deckRepository;
        mImageCache = imageCache;
        mCardDatabase = cardDatabase;
        mImportDialog.Init(mCardDatabase, mImageCache);
    }

    public void SetMode(DeckManagerMode mode)
    {
        // Manage mode shows its own top bar and the bottom bar, while Select mode shows only its
        // own top bar.
        mMode = mode;

        mTopBar_Manage.gameObject.SetActive(mode == DeckManagerMode.Manage);
        mTopBar_Select.gameObject.SetActive(mode == DeckManagerMode.Select);

        if (mMode == DeckManagerMode.Manage)
        {
            mBottomBar_Manage.gameObject.SetActive(true);
        }
        else
        {
            mBottomBar_Manage.gameObject.SetActive(false);
        }
    }

    public void SetSideFilter(PlayerSide side)
    {
        mSideFilter = side;
    }

    public void UpdateDeckDisplay()
    {
        // Rebuilding destroys the old widgets, so a kept selection would point at a destroyed
        // widget; it is cleared first.
        mSelectedDeck = null;
        mSelectedDeckWidget = null;

        List<Deck> displayedDecks = null;
        if (mSideFilter == PlayerSide.Corporation)
        {
            // Single-side filters pass the repository's own list. Both builds a new list with corp
            // decks before runner decks.
            displayedDecks = mDeckRepository.CorpDecks;
        }
        else if (mSideFilter == PlayerSide.Runner) {
            displayedDecks = mDeckRepository.RunnerDecks;
        }
        else
        {
            displayedDecks = mDeckRepository.CorpDecks.Concat(mDeckRepository.RunnerDecks).ToList();
        }

        mDeckListWidget.SpawnDecks(displayedDecks, mImageCache);

        mEditButton.interactable = false;
        mDeleteButton.interactable = false;
    }

    public bool HandleEscape()
    {
        // Escape closes the innermost open dialog, the confirmation before the import dialog, and
        // returns true when it handled the key. Hiding the confirmation here raises no
        // CancelClicked, so mDeckPendingDelete keeps its value until the next BeginDelete replaces
        // it.
        if (mDeleteDeckConfirmation.gameObject.activeInHierarchy)
        {
            mDeleteDeckConfirmation.gameObject.SetActive(false);
            return true;
        }
        else if (mImportDialog.gameObject.activeInHierarchy)
        {
            mImportDialog.Clear();
            mImportDialog.gameObject.SetActive(false);
            return true;
        }

        return false;
    }
}
