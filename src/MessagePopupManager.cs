using UnityEngine;

/// <summary>
/// Single shared popup. Showing a message while one is open replaces its text and callbacks.
/// </summary>
public class MessagePopupManager : MonoBehaviour {

    public static MessagePopupManager Instance;

    public delegate void CallbackFunction();


    #region UI stuff.
    public GameObject Container;
    public UILabel TitleLabel;
    public UILabel BodyLabel;

    public GameObject YesContainer;
    public GameObject NoContainer;
    public GameObject OkContainer;

    public UILabel YesLabel;
    public UILabel NoLabel;
    public UILabel OkLabel;

    private CallbackFunction StoredYesFunction;
    private CallbackFunction StoredNoFunction;
    #endregion

    #region Check methods.
    void Awake() {
        // Assign the current MessagePopupManager to the static variable for easy reference
        Instance = (Instance == null) ? this : Instance;
    }
    #endregion
    #region User method calls.
    public void ShowMessage(string Title, string Body) {
        ShowStandardMessage(Title, Body, null);
    }

    public void ShowMessage(string Title, string Body, CallbackFunction Y) {
        ShowStandardMessage(Title, Body, Y);
    }

    public void ShowMessage(string Title, string Body, CallbackFunction Y, string ConfirmString) {
        ShowStandardMessage(Title, Body, Y, ConfirmString);
    }

    public void ShowMessage(string Title, string Body, CallbackFunction Y, CallbackFunction N) {
        ShowQuestionMessage(Title, Body, Y, N);
    }

    public void ShowMessage(string Title, string Body, CallbackFunction Y, CallbackFunction N, string YesString, string NoString) {
        ShowQuestionMessage(Title, Body, Y, N, YesString, NoString);
    }

    /// <summary>
    /// Only the Ok button is shown. Y is stored as the yes callback and runs from OnYesClick. The
    /// banner is hidden while the popup is open.
    /// </summary>
    private void ShowStandardMessage(string Title, string Body, CallbackFunction Y = null, string ConfirmString = "Ok") {
        SoundManager.Instance.PlaySound(SoundManager.SoundList.NotificationBeep, 1f, 1f, false);

        Container.SetActive(true);

        TitleLabel.text = Title;
        BodyLabel.text = Body;

        YesContainer.SetActive(false);
        NoContainer.SetActive(false);
        OkContainer.SetActive(true);
        OkLabel.text = ConfirmString;

        StoredYesFunction = Y;


        // Hide ad so that the message can be seen.
        AdMob_Manager.Instance.HideBanner(true);
    }

    /// <summary>
    /// Yes and No buttons replace Ok, and each stores its own callback.
    /// </summary>
    private void ShowQuestionMessage(string Title, string Body, CallbackFunction Y, CallbackFunction N, string YesString = "Yes", string NoString = "No") {
        SoundManager.Instance.PlaySound(SoundManager.SoundList.NotificationBeep, 1f, 1f, false);

        Container.SetActive(true);

        TitleLabel.text = Title;
        BodyLabel.text = Body;

        YesContainer.SetActive(true);
        NoContainer.SetActive(true);
        OkContainer.SetActive(false);
        YesLabel.text = YesString;
        NoLabel.text = NoString;

        StoredYesFunction = Y;
        StoredNoFunction = N;

        // Hide ad so that the message can be seen.
        AdMob_Manager.Instance.HideBanner(true);
    }

    /// <summary>
    /// Cleanup hides the popup and drops both stored callbacks before the chosen one runs, so each
    /// runs at most once per message and a popup it opens stays shown.
    /// </summary>
    public void OnYesClick() {
        CallbackFunction Y = StoredYesFunction;
        // Clean up.
        CleanupStoredFunctions();
        if (Y != null) {
            Y();
        }
    }

    public void OnNoClick() {
        CallbackFunction N = StoredNoFunction;
        // Clean up.
        CleanupStoredFunctions();
        if (N != null) {
            N();
        }
    }

    private void CleanupStoredFunctions() {
        StoredYesFunction = null;
        StoredNoFunction = null;
        Container.SetActive(false);


        // Show the banner again.
        AdMob_Manager.Instance.ShowBanner(false);
    }
    #endregion

}
