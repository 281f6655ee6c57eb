/// <summary>
/// Four static string names for trigger lifecycle stages: init, start, execute and end.
/// </summary>
public class SkillTriggerExcuteType
{
    public static string TriggerInit = "TriggerInit";
    public static string TriggerStart = "TriggerStart";
    public static string TriggerExcute = "TriggerExcute";
    public static string TriggerEnd = "TriggerEnd";
}
