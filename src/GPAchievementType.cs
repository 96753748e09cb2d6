/// <summary>
/// Two achievement kinds, standard being 0 and the default.
/// </summary>
public enum GPAchievementType
{
    TYPE_STANDARD,
    TYPE_INCREMENTAL
}
