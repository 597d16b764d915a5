/*
 * Fills each offer group's tiles with product data from MenuModel, looked up by the Offer's Type,
 * every time the holder is enabled.
 */
using AlveMex.Models;
using UnityEngine;

public class OffersHolder : MonoBehaviour {
    public Offer[] Offers;

    private void OnEnable() {
        SetOfferItems();
    }

    private void SetOfferItems() {
        for (int i = 0; i < Offers.Length; i++) {
            SetData(Offers[i].Items, MenuModel.Instance.Products[Offers[i].Type]);
        }
    }

    /// <summary>
    /// Pairs tiles and products by index, so products needs at least as many entries as items.
    /// </summary>
    private void SetData(OfferItem[] items, ProductItem[] products) {
        for (int i = 0; i < items.Length; i++) {
            items[i].SetValues(products[i]);
        }
    }

    /// <summary>
    /// Gives every tile in the group the same product.
    /// </summary>
    private void SetData(OfferItem[] items, ProductItem product) {
        for (int i = 0; i < items.Length; i++) {
            items[i].SetValues(product);
        }
    }
}
