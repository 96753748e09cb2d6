/// <summary>
/// Banner sizes numbered from 1, so a zero default matches no member.
/// </summary>
public enum GADBannerSize
{
    BANNER = 1,
    SMART_BANNER,
    FULL_BANNER,
    LEADERBOARD,
    MEDIUM_RECTANGLE
}
