/*
 * The header's adverts from users.get-adds: seconds to the next free gift and the offer popups
 * it rotates, with the picture of each.
 */
public class AddsData
{
    private static readonly AddsData _instance = new AddsData();

    public static AddsData Instance { get { return _instance; } }

    public int GiftTime;
    public PopupName[] OfferAddsPopups;
    public string[] OfferAddsUrls;
}
