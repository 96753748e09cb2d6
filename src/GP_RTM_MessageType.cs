/// <summary>
/// Two message kinds, Reliable being 0 and the default.
/// </summary>
public enum GP_RTM_MessageType
{
    Reliable,
    Unreliable
}
