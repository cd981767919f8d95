/*
 * Yes/no dialog in which each button first hides the dialog's GameObject and then raises its
 * matching callback, so handlers run with the dialog already hidden and can reopen it. SetText
 * sets the prompt.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BasicConfirmationDialog : MonoBehaviour
{
    [SerializeField]
    private Button mCancelButton;

    [SerializeField]
    private Button mConfirmButton;

    [SerializeField]
    private TextMeshProUGUI mText;

    public Action CancelClicked;
    public Action ConfirmClicked;

    void Awake()
    {
        mCancelButton.onClick.AddListener(() =>
        {
            gameObject.SetActive(false);
            CancelClicked?.Invoke();
        });

        mConfirmButton.onClick.AddListener(() =>
        {
            gameObject.SetActive(false);
            ConfirmClicked?.Invoke();
        });
    }

    public void SetText(string text)
    {
        mText.text = text;
    }
}
