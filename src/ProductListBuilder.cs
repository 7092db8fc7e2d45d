/*
 * Builds, once, the Unity IAP ConfigurationBuilder that holds the game's fixed product catalogue,
 * giving each product one ID for the Apple App Store and one for Google Play.
 * GetConfigurationBuilder creates the builder on its first call and keeps it in a static field. It
 * then registers every product through the Add helpers, which all route to AddProduct. Later calls
 * return the same instance without adding products again.
 */
using UnityEngine.Purchasing;
using UnityEngine;

public class ProductListBuilder {

	public ProductListBuilder() {}

	/// <summary>
	/// Shared by all callers; stays null until the first GetConfigurationBuilder call.
	/// </summary>
	static ConfigurationBuilder builder = null;

	public static ConfigurationBuilder GetConfigurationBuilder() {
		// Only the first call builds and fills the catalogue, so no product is registered twice.
		if (builder == null) {
			//create the configuration builder
			builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

			//hard currency packages
			AddConsumableProduct("com.duellogames.miraTo2.xs_coin","com.duellogames.mirato2.xs_coin");
			AddConsumableProduct("com.duellogames.miraTo2.s_coin","com.duellogames.mirato2.s_coin");
			AddConsumableProduct("com.duellogames.miraTo2.m_coin","com.duellogames.mirato2.m_coin");
			AddConsumableProduct("com.duellogames.miraTo2.l_coin","com.duellogames.mirato2.l_coin");
			AddConsumableProduct("com.duellogames.miraTo2.xl_coin","com.duellogames.mirato2.xl_coin");

			//bundles
			AddConsumableProduct("com.duellogames.miraTo2.starterpack","com.duellogames.mirato2.starterpack");
			AddConsumableProduct("com.duellogames.miraTo2.2ndchancepack","com.duellogames.mirato2.2ndchancepack");
			AddConsumableProduct("com.duellogames.miraTo2.xs2_coin","com.duellogames.mirato2.xs2_coin");
			AddConsumableProduct("com.duellogames.miraTo2.xl2_coin","com.duellogames.mirato2.xl2_coin");
			AddConsumableProduct("com.duellogames.miraTo2.coinstarterpack","com.duellogames.mirato2.coinstarterpack");
			// Only these two entries are non-consumable; every other product is consumable.
			AddNonConsumableProduct("com.duellogames.miraTo2.premiumpack","com.duellogames.mirato2.premiumpack");
			AddNonConsumableProduct("com.duellogames.miraTo2.specialpack","com.duellogames.mirato2.specialpack");
		}

		return builder;
	}

	//ADD LIST OF DESIRED CONSUMABLE PRODUCTS
	private static void AddConsumableProduct(string unifiedAndAppStoreId, string googlePlayId)
	{ 
		AddProduct (unifiedAndAppStoreId, googlePlayId, ProductType.Consumable);
	}
	
	private static void AddNonConsumableProduct(string unifiedAndAppStoreId, string googlePlayId)
	{ 
		AddProduct (unifiedAndAppStoreId, googlePlayId, ProductType.NonConsumable);
	}
	
	/// <summary>
	/// Does nothing while builder is null, so the helpers only take effect when called from
	/// GetConfigurationBuilder after the assignment.
	/// </summary>
	private static void AddProduct(string unifiedAndAppStoreId, string googlePlayId, ProductType productType)
	{
		if (builder != null) {
			// The first ID serves as both the product's own ID and its App Store ID; the Google
			// Play ID differs from it only in letter case.
			builder.AddProduct(unifiedAndAppStoreId, productType, new IDs
            {
				{unifiedAndAppStoreId, AppleAppStore.Name},
				{googlePlayId, GooglePlay.Name}, 
			});        
		}		
	}
}
