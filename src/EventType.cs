/// <summary>
/// Three string constants, DragonEvent, CustomEvent and None, each matching its own name.
/// </summary>
public class EventType
{
    public const string DragonEvent = "DragonEvent";
    public const string CustomEvent = "CustomEvent";
    public const string None = "None";
}
