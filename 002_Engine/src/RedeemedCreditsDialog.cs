using System;
using Engine;
using UnityEngine;

/// <summary>
/// Tells the player the credits that an ad network paid out (a watched video or offer-wall
/// points). AdManager.OnCreditsRedeemed hands the amount only to this dialog, and its callers
/// refresh the credit display from User.Credits when it closes, so the dialog grants the credits:
/// once per Open, when it opens.
/// </summary>
public class RedeemedCreditsDialog : MonoBehaviour
{
    public GameObject Content;
    public tk2dTextMesh CreditsText;
    public tk2dUIItem OKButton;

    public event Action OnClose;

    double shownCredits;

    void Start()
    {
        OKButton.OnClick += OKButton_OnClick;
    }

    /// <summary>
    /// A second redemption while the dialog is still open is granted too and added to the amount
    /// shown.
    /// </summary>
    public void Open(float credits)
    {
        User user = UserManager.Instance.User;
        user.UpdateResource(new Resource() { Name = "Credits", Count = credits });
        user.Stats.TrackInflow("adRedeem", credits);
        UserManager.Instance.Save(true);

        if (!Content.activeSelf)
        {
            shownCredits = 0;
        }
        shownCredits += credits;

        CreditsText.text = "You have earned\r\n" + Util.CreditFormat(shownCredits) + " Credits!";
        CreditsText.Commit();
        Content.SetActive(true);
    }

    void OKButton_OnClick()
    {
        Content.SetActive(false);
        if (OnClose != null) OnClose();
    }
}
