/*
 * Feedback popup with a form panel and a thanks panel, exactly one of which is shown at a time.
 * Send checks that the message is non-empty and the email matches a pattern, and turns the failing
 * field red. When both checks pass, it sends message and email to the server and swaps to the
 * thanks panel. Typing in a field resets its colours to white, and every enable shows the form
 * panel again so a reopened popup starts on the form.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

public class FeedbackPopup : MonoBehaviour 
{
    public GameObject FeedbackPanel;
    public InputField Message;
    public InputField Email;
    public Button SendBtn;

    public GameObject ThanksPanel;
    public Button OkBtn;

	
	private void Awake()
	{
        SendBtn.onClick.AddListener(() =>
		{
		    if (CheckValidation())
		    {
		        NetworkConnection.Instance.SendFeedback(Message.text, Email.text);
		        PanelsActivity(false); 
		    }
		});
	    
        // Only the message placeholder is ever turned red, so only it is reset here.
        Message.onValueChanged.AddListener((text) =>
        {
            Message.placeholder.color = Color.white;
        });
            
        Email.onValueChanged.AddListener((text) =>
        {
            Email.textComponent.color = Color.white;
            Email.placeholder.color = Color.white;
        });
            
        OkBtn.onClick.AddListener(() =>
        {
            PopupsController.Instance.HideActivePopup();
        });
	}

    private void OnEnable()
    {
        PanelsActivity(true);
    }


    private void PanelsActivity(bool feedBackActive)
    {
        FeedbackPanel.SetActive(feedBackActive);
        ThanksPanel.SetActive(!feedBackActive);
    }


    /// <summary>
    /// The message is checked first; when it is empty the email is not checked, so at most one
    /// field turns red per press.
    /// </summary>
    private bool CheckValidation()
    {
        if (string.IsNullOrEmpty(Message.text))
        {
            Message.placeholder.color = Color.red;
            return false;
        }

        if (!IsValidEmail())
        {
            Email.textComponent.color = Color.red;
            Email.placeholder.color = Color.red;
            return false;
        }

        return true;
    }


    private bool IsValidEmail()
    {
        string email = Email.text;
        string emailPattern = @"\A(?:[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?)\Z";
        return Regex.IsMatch(email, emailPattern, RegexOptions.IgnoreCase);
    }
}
