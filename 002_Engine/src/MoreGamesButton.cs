using System;
using System.Collections.Generic;
using Engine;
using UnityEngine;

/// <summary>
/// Sits on the slot screen's "more games" tk2dUIItem. The button is a cross-promotion: it is
/// shown only when the bundle config has a promotion for Placement that this user may still see,
/// and, as in the lobby, only above level 5. A click opens the promotion's link.
/// </summary>
public class MoreGamesButton : MonoBehaviour
{
    public string Placement = "MoreGames";

    void Start()
    {
        GetComponent<tk2dUIItem>().OnClick += MoreGamesButton_OnClick;
    }

    public bool ShouldShow
    {
        get
        {
            return UserManager.Instance.User.Level.LevelNum > 5 && GetPromotion() != null;
        }
    }

    CrossPromotion GetPromotion()
    {
        return UserManager.Instance.User.LastBundleConfig.GetCrossPromotion(UserManager.Instance.User, Placement, Application.platform == RuntimePlatform.IPhonePlayer);
    }

    /// <summary>
    /// A click counts toward the promotion's click limit, so the promotion can run out while the
    /// button is still shown; the button then hides itself.
    /// </summary>
    void MoreGamesButton_OnClick()
    {
        CrossPromotion promo = GetPromotion();
        if (promo != null)
        {
            UserManager.Instance.User.LastBundleConfig.RegisterCrossPromoClick(UserManager.Instance.User, promo);
            Application.OpenURL(promo.LinkURL);
            StatsManager.Instance.LogEvent("CrossPromoClick", new Dictionary<string, object>
            {
                { "promoID", promo.ID },
                { "source", promo.Placement }
            });
        }
        gameObject.SetActive(ShouldShow);
    }
}
