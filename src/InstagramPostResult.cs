/// <summary>
/// Five post results, RESULT_OK being 0 and the default.
/// </summary>
public enum InstagramPostResult
{
    RESULT_OK,
    NO_APPLICATION_INSTALLED,
    USER_CANCELLED,
    SYSTEM_VERSION_ERROR,
    INTERNAL_EXCEPTION
}
