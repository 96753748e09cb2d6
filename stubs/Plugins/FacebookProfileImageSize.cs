/// <summary>
/// Names are lowercase, and ToString() returns them exactly as written here.
/// </summary>
public enum FacebookProfileImageSize
{
    large,
    normal,
    small,
    square
}
