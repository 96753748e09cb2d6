/// <summary>
/// Four connection states valued 0 to 3, unconfigured being the default.
/// </summary>
public enum GPConnectionState
{
    STATE_UNCONFIGURED,
    STATE_DISCONNECTED,
    STATE_CONNECTING,
    STATE_CONNECTED
}
