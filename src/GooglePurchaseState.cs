/// <summary>
/// Three purchase states, PURCHASED being 0 and the default.
/// </summary>
public enum GooglePurchaseState
{
    PURCHASED,
    CANCELED,
    REFUNDED
}
