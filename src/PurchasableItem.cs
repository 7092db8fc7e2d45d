/*
 * Wraps a Unity IAP Product and exposes its store metadata (localized price text, ISO currency
 * code, decimal price) and its definition id as read-only properties.
 */
using UnityEngine;
using UnityEngine.Purchasing;

public class PurchasableItem {
    public Product product;

    public PurchasableItem(Product aProduct) { product = aProduct; }

    public string localizedPriceString { get { return product.metadata.localizedPriceString; } }
    public string isoCurrencySymbol { get { return product.metadata.isoCurrencyCode; } }
    public decimal priceInLocalCurrency { get { return product.metadata.localizedPrice; } }
    public string Id { get { return product.definition.id; } }
}
