/// <summary>
/// Four request action kinds, valued 0 to 3, Undefined last.
/// </summary>
public enum FBAppRequestActionType
{
    Send,
    AskFor,
    Turn,
    Undefined
}
