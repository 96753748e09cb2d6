/// <summary>
/// Three achievement states, valued 0 to 2 as declared.
/// </summary>
public enum GPAchievementState
{
    STATE_UNLOCKED,
    STATE_REVEALED,
    STATE_HIDDEN
}
