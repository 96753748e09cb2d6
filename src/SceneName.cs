/// <summary>
/// Two scene names, Main being 0 and the default.
/// </summary>
public enum SceneName
{
    Main,
    GamePlay
}
