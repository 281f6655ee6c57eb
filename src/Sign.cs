/*
 * String constants for record signs, each equal to its own name.
 */
using UnityEngine;

public class Sign
{
    public const string Trigger = "Trigger";
    public const string TotleTime = "TotleTime";
    public const string HitEffect = "HitEffect";
    public const string None = "None";
}
