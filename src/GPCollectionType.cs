/// <summary>
/// Two collection scopes, GLOBAL being 0 and the default.
/// </summary>
public enum GPCollectionType
{
    GLOBAL,
    FRIENDS
}
