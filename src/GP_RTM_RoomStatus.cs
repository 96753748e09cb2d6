/// <summary>
/// ROOM_VARIANT_DEFAULT is -1; the four statuses follow, valued 0 to 3.
/// </summary>
public enum GP_RTM_RoomStatus
{
    ROOM_VARIANT_DEFAULT = -1,
    ROOM_STATUS_INVITING,
    ROOM_STATUS_AUTO_MATCHING,
    ROOM_STATUS_CONNECTING,
    ROOM_STATUS_ACTIVE
}
