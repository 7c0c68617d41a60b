/*
 * One dialog serves both confirm prompts and notices. ShowDialog clears old button listeners, then
 * wires and labels each button whose handler is given and hides each button whose handler is null.
 * It then sets the text and unhides the dialog through the Animator's hidden flag, which
 * CloseDialog sets back.
 */
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine;

public class OkDialogControlller : MonoBehaviour
{
    public Text textField;
    public Button btOk;
    public Button btCancel;

    public void ShowDialog(string message,
        string okLabel, UnityAction okHandler,
        string cancelLabel, UnityAction cancelHandler)
    {
        GetComponent<Animator>().SetBool("hidden", false);
        // Listeners are cleared first so handlers from an earlier call can't fire together with
        // the new ones.
        btOk.onClick.RemoveAllListeners();
        btCancel.onClick.RemoveAllListeners();
        if (okHandler != null)
        {
            btOk.onClick.AddListener(okHandler);
            btOk.gameObject.SetActive(true);
            btOk.GetComponentInChildren<Text>().text = okLabel;
        }
        else
        {
            btOk.gameObject.SetActive(false);
        }

        if (cancelHandler != null)
        {
            btCancel.onClick.AddListener(cancelHandler);
            btCancel.gameObject.SetActive(true);
            btCancel.GetComponentInChildren<Text>().text = cancelLabel;
        }
        else
        {
            btCancel.gameObject.SetActive(false);
        }

        textField.text = message;
        gameObject.SetActive(true);
    }

    public void CloseDialog()
    {
        GetComponent<Animator>().SetBool("hidden", true);
    }

    public string Text
    {
        get { return textField.text; }
        set { textField.text = value; }
    }
}
