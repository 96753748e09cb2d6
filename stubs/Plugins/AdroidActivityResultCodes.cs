public enum AdroidActivityResultCodes
{
    /// <summary>
    /// RESULT_OK is -1, so RESULT_CANCELED becomes 0 and RESULT_FIRST_USER 1.
    /// </summary>
    RESULT_OK = -1,
    RESULT_CANCELED,
    RESULT_FIRST_USER
}
