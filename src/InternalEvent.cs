/// <summary>
/// One string constant, Collider, whose value is the same text as its name.
/// </summary>
public class InternalEvent
{
    public const string Collider = "Collider";
}
