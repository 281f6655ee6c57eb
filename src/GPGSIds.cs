/// <summary>
/// Holds one constant string used as an achievement identifier.
/// </summary>
public static class GPGSIds
{
    public const string achievement_achievement1 = "ACHIEVEMENT_ID_PLACEHOLDER";
}
