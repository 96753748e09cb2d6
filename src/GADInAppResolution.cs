/// <summary>
/// Four resolution outcomes, success being 0 and the default value.
/// </summary>
public enum GADInAppResolution
{
    RESOLUTION_SUCCESS,
    RESOLUTION_FAILURE,
    RESOLUTION_INVALID_PRODUCT,
    RESOLUTION_CANCELLED
}
