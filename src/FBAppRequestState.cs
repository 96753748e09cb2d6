/// <summary>
/// Two request states, Pending being 0 and the default.
/// </summary>
public enum FBAppRequestState
{
    Pending,
    Deleted
}
