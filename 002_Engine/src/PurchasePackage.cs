/// <summary>
/// One credit pack of the store catalogue (PlatformConstants.PurchasePackages). BaseCredits is
/// the pack without its bonus, BonusPercent the bonus shown as "% FREE" and FinalCredits what the
/// player gets; CostCents is the price in cents (499 is $4.99). Order sorts the packs in the
/// purchase dialog; the promotional packs (names ending "_50off", "_100more", ...) all have 99.
/// </summary>
public class PurchasePackage
{
    public PurchasePackage(string productName, float baseCredits, float finalCredits, float bonusPercent, float costCents, int order, double storePrice)
    {
        ProductName = productName;
        BaseCredits = baseCredits;
        FinalCredits = finalCredits;
        BonusPercent = bonusPercent;
        CostCents = costCents;
        Order = order;
    }

    /// <summary>
    /// The store's product id.
    /// </summary>
    public string ProductName { get; private set; }

    public float BaseCredits { get; private set; }

    public float FinalCredits { get; private set; }

    public float BonusPercent { get; private set; }

    public float CostCents { get; private set; }

    public int Order { get; private set; }
}
