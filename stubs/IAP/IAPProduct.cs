// Stand-in for the billing plugin (IAPProduct): a product the store reports; the stand-in knows ids only.
public class IAPProduct
{
    internal IAPProduct(string productId)
    {
        this.productId = productId;
    }

    public string productId { get; private set; }
}
