/// <summary>
/// Two package kinds, RELIABLE being 0 and the default.
/// </summary>
public enum GP_RTM_PackageType
{
    RELIABLE,
    UNRELIABLE
}
