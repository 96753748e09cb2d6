/// <summary>
/// Two quest sort orders; recently updated first is 0 and default.
/// </summary>
public enum GP_QuestSortOrder
{
    SORT_ORDER_RECENTLY_UPDATED_FIRST,
    SORT_ORDER_ENDING_SOON_FIRST
}
