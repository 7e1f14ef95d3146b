// Plain stand-in for the app-store billing service (real-money purchases of the rebirth store),
// which cannot be had here: no product has a price to show, and a purchase always answers unpaid,
// unless a test sets one with SetPurchase.
using System;
using System.Collections.Generic;

public class Purchaser
{
    public static Purchaser single { get; } = new Purchaser();

    readonly HashSet<string> setPaid = new HashSet<string>();

    /// <summary>The store's price text of the product (a CC.ShopID): none here.</summary>
    public string GetProductPrice(Enum eID) => string.Empty;

    /// <summary>Buys the product; true only when a test has set it as paid, once.</summary>
    public bool BuyProduct(Enum eID) => setPaid.Remove(eID.ToString());

    /// <summary>For tests: the next purchase of the product answers paid.</summary>
    public void SetPurchase(Enum eID) => setPaid.Add(eID.ToString());
}
