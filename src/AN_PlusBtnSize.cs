/// <summary>
/// Four size options, valued 0 through 3 as declared.
/// </summary>
public enum AN_PlusBtnSize
{
    SIZE_SMALL,
    SIZE_MEDIUM,
    SIZE_TALL,
    SIZE_STANDARD
}
