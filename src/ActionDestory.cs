/// <summary>
/// Two string constants, "Destory" and "Spear", each equal to its own name.
/// </summary>
public class ActionDestory
{
    public const string Destory = "Destory";

    public const string Spear = "Spear";
}
