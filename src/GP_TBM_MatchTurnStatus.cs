/// <summary>
/// Four turn statuses valued 0 to 3 in declaration order.
/// </summary>
public enum GP_TBM_MatchTurnStatus
{
    MATCH_TURN_STATUS_INVITED,
    MATCH_TURN_STATUS_MY_TURN,
    MATCH_TURN_STATUS_THEIR_TURN,
    MATCH_TURN_STATUS_COMPLETE
}
