/// <summary>
/// Three gender values, Unknown being 0 and so the default.
/// </summary>
public enum GoogleGender
{
    Unknown,
    Male,
    Female
}
