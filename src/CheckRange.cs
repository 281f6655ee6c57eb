/// <summary>
/// Four string constants, All through None, each value equal to its own name.
/// </summary>
public class CheckRange
{
    public const string All = "All";
    public const string Collider = "Collider";
    public const string Distance = "Distance";
    public const string None = "None";

}
