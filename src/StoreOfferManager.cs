/*
 * Holds the store's offer packs parsed from XML and updates the user's saved special offers
 * against them. GetSpecialOffers walks the user's offer list, marks Running offers whose end time
 * has passed as Expired, and can start the timer of offers that were never started. It reports
 * each change to GSManager and writes the user data once at the end. An offer counts as available
 * only while a pack with the same id exists in the current catalog.
 */
using System.Collections.Generic;
using System.Xml;
using Ixtefen;

public class StoreOfferManager
{
    DataManager dataManager;
    StoreOfferPack[] _offerPacks;

    public StoreOfferManager(DataManager dataManager)
    {
        this.dataManager = dataManager;
    }

    public StoreOfferPack[] offerPacks
    {
        get
        {
            return _offerPacks;
        }
    }

    public void SetOfferPacks(XmlNodeList offers)
    {
        // A null list keeps the packs that were loaded before, while an empty list clears them.
        if (offers == null) return;
        int count = offers.Count;

        if (count > 0)
        {
            _offerPacks = new StoreOfferPack[count];
            int i = 0;

            foreach (XmlNode node in offers)
            {
                _offerPacks[i++] = new StoreOfferPack(node);
            }
        }
        else _offerPacks = null;
    }

    /// <summary>
    /// Linear search that returns the first pack with a matching id, or null when no packs are
    /// loaded.
    /// </summary>
    public StoreOfferPack GetOfferPack(string id)
    {
        if (_offerPacks != null)
        {
            foreach (StoreOfferPack pack in _offerPacks)
            {
                if (pack.id == id)
                    return pack;
            }
        }
        return null;
    }

    public List<SpecialOfferData> GetSpecialOffers(bool setNewOffersTimer)
    {
        UserData userData = dataManager.userData;
        List<SpecialOfferData> offers = userData.specialOffers;
        // Null means the user has no offer list yet, which is different from an empty result.
        if (offers == null) return null;
        List<SpecialOfferData> availableOffers = new List<SpecialOfferData>(offers.Count);

        long nowSeconds = Utils.GetGMTInSeconds();
        // Each status change is made with save false and collected here, so at most one Save
        // happens per call.
        bool requireSave = false;

        foreach (SpecialOfferData offer in offers)
        {
            string offerId = offer.id;
            SpecialOfferData.SpecialOfferStatus status = offer.status;
            bool available = GetOfferPack(offerId) != null;

            if (status == SpecialOfferData.SpecialOfferStatus.Running)
            {
                // Expiry is checked even for offers whose pack is gone from the catalog, so stale
                // timers are still closed.
                if (offer.endTime <= nowSeconds)
                {
                    bool changed = SpecialOfferExpired(offerId, false);
                    if (changed) requireSave = true;
                }
            }
            else if (setNewOffersTimer && status == SpecialOfferData.SpecialOfferStatus.NotSetted && available)
            {
                long duration = offer.duration;

                // A zero or negative duration leaves the offer NotSetted, so it is tried again on
                // the next call. For example, at now = 1000 s with duration 3600 the offer runs
                // until endTime 4600.
                if (duration > 0)
                {
                    long endTime = nowSeconds + duration;
                    bool changed = userData.ChangeSpecialOfferStatus(offerId, offer.number, SpecialOfferData.SpecialOfferStatus.Running,
                        offer.duration, endTime, false);

                    // GSManager is told only when the stored status really changed, so a start is
                    // never reported twice.
                    if (changed)
                    {
                        GSManager.Instance.SpecialOfferStarted(offerId, endTime);
                        requireSave = true;
                    }
                }
            }

            // Offers of every status are returned, expired ones included, as long as their pack is
            // still in the catalog.
            if (available)
            {
                availableOffers.Add(offer);
            }
        }

        if (requireSave) userData.Save();
        return availableOffers;
    }

    /// <summary>
    /// Returns true only on a real status change, which keeps the "Expired" report to GSManager to
    /// a single send per offer.
    /// </summary>
    public bool SpecialOfferExpired(string offerId, bool save = true)
    {
        bool changed = dataManager.userData.ChangeSpecialOfferStatus(offerId, SpecialOfferData.SpecialOfferStatus.Expired, save);

        if (changed)
        {
            GSManager.Instance.SpecialOfferEnded(offerId, "Expired");
            return true;
        }

        return false;
    }
}
