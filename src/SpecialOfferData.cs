/*
 * Holds one saved special offer: its id, number, duration and end time in seconds, and its
 * lifecycle status. It also turns a status string into the enum.
 */
using System;

public class SpecialOfferData
{
    public string id;
    public long number;
    /// <summary>
    /// Seconds; StoreOfferManager adds it to the current GMT seconds to set endTime when the offer
    /// starts.
    /// </summary>
    public long duration;
    public long endTime;
    public SpecialOfferStatus status;

    public SpecialOfferData(string id, long number, long duration, long endTime, SpecialOfferStatus status)
    {
        this.id = id;
        this.number = number;
        this.duration = duration;
        this.endTime = endTime;
        this.status = status;
    }

    /// <summary>
    /// Any string that Enum.Parse rejects, including null or a name with different letter case,
    /// falls back to NotSetted instead of throwing.
    /// </summary>
    public static SpecialOfferStatus GetOfferStatus(string type)
    {
        SpecialOfferStatus status = SpecialOfferStatus.NotSetted;

        try
        {
            status = (SpecialOfferStatus) Enum.Parse(typeof(SpecialOfferStatus), type);
        }
        catch (Exception)
        {
            // Error occured while parsing enum value
        }

        return status;
    }

    public enum SpecialOfferStatus
    {
        NotSetted,
        Running,
        Expired,
        Bought
    }
}
