/// <summary>
/// Two string constants, "Run" and "EventOp", each holding exactly its own name.
/// </summary>
public class ActivityType
{
    public const string Run = "Run";
    public const string EventOp = "EventOp";
}
