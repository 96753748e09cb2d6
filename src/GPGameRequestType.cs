/// <summary>
/// Request types numbered explicitly 1 and 2, so zero names none.
/// </summary>
public enum GPGameRequestType
{
    TYPE_GIFT = 1,
    TYPE_WISH = 2
}
