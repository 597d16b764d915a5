/*
 * One offer a popup holds: which products it sells and the items that show them, in order.
 */
[System.Serializable]
public class Offer
{
    public OfferName Type;
    public OfferItem[] Items;
}
