/// <summary>
/// Six dialog outcomes, valued 0 to 5 in declaration order.
/// </summary>
public enum AndroidDialogResult
{
    YES,
    NO,
    RATED,
    REMIND,
    DECLINED,
    CLOSED
}
