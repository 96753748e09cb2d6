/// <summary>
/// Two invitation kinds, real-time being 0 and the default.
/// </summary>
public enum GP_InvitationType
{
    INVITATION_TYPE_REAL_TIME,
    INVITATION_TYPE_TURN_BASED
}
