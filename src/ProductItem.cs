/*
 * One product of an offer (users.payment-products): the server's offer id, the product the store
 * sells (the Facebook product URL, or the store's product id on mobile), and the coins and price
 * shown.
 */
public class ProductItem
{
    public string ProductId;
    public string Url;
    public string Quantity;
    public string Price;
}
