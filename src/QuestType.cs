/// <summary>
/// Three quest types, NULL being 0 and the default.
/// </summary>
public enum QuestType
{
    NULL,
    CHECKSUM,
    CHECKCOMPARE
}
