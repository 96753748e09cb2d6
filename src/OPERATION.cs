/// <summary>
/// Five operations valued 0 to 4, NULL being 0 and the default.
/// </summary>
public enum OPERATION
{
    NULL,
    PLUS,
    MINUS,
    MULTIPLE,
    DIVIDE
}
