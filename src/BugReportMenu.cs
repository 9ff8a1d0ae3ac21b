/*
 * Sends the text of an input field as one form field in a POST to a fixed URL, and credits a
 * bug-report achievement only when the local social user is signed in. PostConditions keeps the
 * post button disabled while the text is empty.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;

public class BugReportMenu : MonoBehaviour
{
    [SerializeField] private Button postButton;
    private const string BASE_URL = "https://docs.google.com/forms/d/e/YOUR_FORM_ID/formResponse";
      // See your form in a browser to see what field IDs need to be supplied.
    [SerializeField] private TMP_InputField reportText;

    IEnumerator PostReport(string reportDesc) {
        WWWForm reportForm = new WWWForm();   // New Form
        // The report text goes under a single field key that the receiving form must expect.
        reportForm.AddField("entry.1350575292", reportDesc);
        byte[] rawData = reportForm.data;
        string url = BASE_URL;
        WWW www = new WWW(url, rawData);
        yield return www;
    }

    public void Post() {

        StartCoroutine(PostReport(reportText.text));
        // The report has already been started at this point, so signed-out users still send it and
        // only miss the achievement.
        if(Social.localUser.authenticated == false)
            return;

        FindObjectOfType<AchievementUIManag>().CompleteBugAchievement();
    }

    public void PostConditions(string text)
    {
        postButton.interactable = !string.IsNullOrEmpty(text);
    }
    
}
