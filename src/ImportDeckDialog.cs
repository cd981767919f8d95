/*
 * Dialog for pasting a deck as text. Save shows a reading error and stays open, or hides itself and
 * then raises SaveDeckClicked, as BasicConfirmationDialog does.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ImportDeckDialog : MonoBehaviour
{
    [SerializeField]
    private TMP_InputField mInput;

    [SerializeField]
    private Button mSaveButton;

    [SerializeField]
    private TextMeshProUGUI mErrorText;

    public Action<Deck> SaveDeckClicked;

    private CardDatabase mCardDatabase;

    void Awake()
    {
        mSaveButton.onClick.AddListener(Save);
    }

    public void Init(CardDatabase cardDatabase, ImageCache imageCache)
    {
        mCardDatabase = cardDatabase;
    }

    public void Clear()
    {
        mInput.text = "";
        mErrorText.text = "";
    }

    private void Save()
    {
        Deck deck;
        try
        {
            deck = Deck.Read(mInput.text, mCardDatabase);
        }
        catch (FormatException e)
        {
            mErrorText.text = e.Message;
            return;
        }

        gameObject.SetActive(false);
        SaveDeckClicked?.Invoke(deck);
    }
}
