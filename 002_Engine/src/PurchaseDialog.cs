using System;
using System.Collections.Generic;
using System.Linq;
using Engine;
using UnityEngine;

/// <summary>
/// The credit store. The pre-placed Rows show the catalogue (PlatformConstants.PurchasePackages)
/// by Order, one pack per row, so the regular packs fill them and the promotional ones (Order 99)
/// are left for sales, which buy by product id. The component stays on an active object
/// (LobbyLogic finds it by type); only Content is shown and hidden.
/// </summary>
public class PurchaseDialog : MonoBehaviour
{
    public GameObject Content;
    public PurchaseButton[] Rows;
    public tk2dUIItem BuyButton;
    public tk2dUIItem CloseButton;
    /// <summary>
    /// Shown inside Content when a purchase fails; holds SupportButton.
    /// </summary>
    public GameObject FailedNotice;
    public tk2dUIItem SupportButton;

    public event EventHandler OnPurchaseComplete;
    public event EventHandler OnClose;

    string source;
    bool isSale;
    string selectedID;
    PurchaseFailedPayload failedPurchase;

    void Start()
    {
        BuyButton.OnClick += BuyButton_OnClick;
        CloseButton.OnClick += CloseButton_OnClick;
        SupportButton.OnClick += SupportButton_OnClick;
        foreach (PurchaseButton row in Rows)
        {
            row.OnSelected += Row_OnSelected;
        }
    }

    /// <summary>
    /// source says where the store was opened from ("lobby", "menu", "ooCreditsDialog", "Sale")
    /// and goes with every purchase event; isSale marks a store opened by a sale ad, which buys
    /// its product right away. The first row starts selected.
    /// </summary>
    public void Open(string source, bool isSale)
    {
        this.source = source;
        this.isSale = isSale;

        List<PurchasePackage> packages = PlatformConstants.PurchasePackages.OrderBy(p => p.Order).ToList();
        for (int i = 0; i < Rows.Length; i++)
        {
            if (i < packages.Count)
            {
                PurchasePackage package = packages[i];
                Rows[i].Setup(package.ProductName, package.BaseCredits, package.BonusPercent, package.FinalCredits, package.CostCents, i == 0);
                Rows[i].gameObject.SetActive(true);
            }
            else
            {
                Rows[i].gameObject.SetActive(false);
            }
        }
        selectedID = packages[0].ProductName;

        FailedNotice.SetActive(false);
        Content.SetActive(true);

        StatsManager.Instance.LogEvent("purchaseDialogOpen", new Dictionary<string, object>
        {
            { "source", source },
            { "sale", isSale.ToString() }
        });
    }

    /// <summary>
    /// The billing plugin calls back when the store has answered. A bought product is consumed
    /// first and credited only once the consume succeeds, so a pack is never credited twice; a
    /// pack bought but not consumed stays with the store for ConsumeLeftoverItems.
    /// </summary>
    public void Purchase(string productId)
    {
        if (FindPackage(productId) == null)
        {
            Debug.LogError("Purchase: no package " + productId);
            return;
        }

        FailedNotice.SetActive(false);
        StatsManager.Instance.LogEvent("purchaseStart", new Dictionary<string, object>
        {
            { "productId", productId },
            { "source", source },
            { "sale", isSale.ToString() }
        });

        IAP.purchaseProduct(productId, delegate(bool bought, string error) {
            if (bought)
            {
                IAP.consumeProduct(productId, delegate(bool consumed, string consumeError) {
                    if (consumed)
                    {
                        GrantPurchase(productId, source, isSale);
                    }
                });
                if (Content.activeSelf)
                {
                    Close();
                }
            }
            else
            {
                PurchaseFailed(productId, error);
            }
        });
    }

    /// <summary>
    /// Credits the packs the store still holds as bought but not consumed, for example when the
    /// game stopped between payment and credit.
    /// </summary>
    public void ConsumeLeftoverItems()
    {
        IAP.getPurchasedItems(delegate(List<string> productIds) {
            foreach (string productId in productIds)
            {
                string id = productId;
                if (FindPackage(id) == null)
                {
                    continue;
                }
                IAP.consumeProduct(id, delegate(bool consumed, string error) {
                    if (consumed)
                    {
                        GrantPurchase(id, "leftover", false);
                    }
                });
            }
        });
    }

    PurchasePackage FindPackage(string productId)
    {
        return PlatformConstants.PurchasePackages.Find(p => p.ProductName == productId);
    }

    /// <summary>
    /// Grants the pack's final credits and records the payer stats. Prices are in dollars
    /// (CostCents / 100). The first purchase also fixes the player's level and, when the install
    /// date is known, the days since install.
    /// </summary>
    void GrantPurchase(string productId, string source, bool isSale)
    {
        PurchasePackage package = FindPackage(productId);
        User user = UserManager.Instance.User;
        double price = package.CostCents / 100.0;

        user.UpdateResource(new Resource() { Name = "Credits", Count = package.FinalCredits });
        user.Stats.TrackInflow("purchase", package.FinalCredits);

        if (!user.Stats.PayerStatus)
        {
            user.Stats.PayerStatus = true;
            user.Stats.FirstPurchasePrice = price;
            user.Stats.FirstPurchaseLevel = user.Level.LevelNum;
            if (user.Stats.InstallDate.HasValue)
            {
                user.Stats.FirstPurchaseTenure = (int)(DateTime.UtcNow - user.Stats.InstallDate.Value).TotalDays;
            }
        }
        user.Stats.SumPurchases += price;
        user.Stats.LastPurchase = DateTime.UtcNow;
        user.Stats.TotalTransactions++;

        UserManager.Instance.Save(true);

        StatsManager.Instance.LogEvent("purchaseComplete", new Dictionary<string, object>
        {
            { "productId", productId },
            { "price", price.ToString() },
            { "source", source },
            { "sale", isSale.ToString() },
            { "playerLevel", user.Level.LevelNum.ToString() },
            { "totalTransactions", user.Stats.TotalTransactions.ToString() }
        }, currencyAmount: package.FinalCredits, sendImmediately: true);

        if (OnPurchaseComplete != null) OnPurchaseComplete(this, EventArgs.Empty);
    }

    /// <summary>
    /// Keeps what the support mail needs to trace the payment, and offers that mail.
    /// </summary>
    void PurchaseFailed(string productId, string error)
    {
        failedPurchase = new PurchaseFailedPayload()
        {
            PackageName = productId,
            PurchaseTime = DateTime.Now,
            TimeZone = TimeZoneInfo.Local.StandardName
        };

        StatsManager.Instance.LogEvent("purchaseFailed", new Dictionary<string, object>
        {
            { "productId", productId },
            { "source", source },
            { "error", error }
        });

        FailedNotice.SetActive(true);
    }

    void Row_OnSelected(string id)
    {
        selectedID = id;
        foreach (PurchaseButton row in Rows)
        {
            row.Selected = row.ID == id;
        }
    }

    void BuyButton_OnClick()
    {
        Purchase(selectedID);
    }

    void SupportButton_OnClick()
    {
        UserManager.Instance.InvokeSupportEmail("Purchase", failedPurchase);
    }

    void CloseButton_OnClick()
    {
        Close();
    }

    void Close()
    {
        Content.SetActive(false);
        if (OnClose != null) OnClose(this, EventArgs.Empty);
    }
}
