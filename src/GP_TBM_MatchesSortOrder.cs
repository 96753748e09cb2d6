/// <summary>
/// Two match sort orders; most recent first is 0 and default.
/// </summary>
public enum GP_TBM_MatchesSortOrder
{
    SORT_ORDER_MOST_RECENT_FIRST,
    SORT_ORDER_SOCIAL_AGGREGATION
}
