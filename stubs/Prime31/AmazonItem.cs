// Stand-in for Prime31's Amazon In-App Purchasing AmazonItem (a product the store offers) and AmazonReceipt (a purchase).
public class AmazonItem
{
    public string sku;
    public string price;
}

public class AmazonReceipt
{
    public string sku;

    internal AmazonReceipt(string sku)
    {
        this.sku = sku;
    }

    public override string ToString()
    {
        return "<AmazonReceipt> sku: " + sku;
    }
}
