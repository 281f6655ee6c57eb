/*
 * Holds the trigger name, object name, check range and role used for a collider. Init sets all
 * four, and Reset returns them to "None", empty, null and "All".
 */
using UnityEngine;

public class ColliderDataEditor
{
    public Edtior_BattleRole colliderRole;
    public string ActivityTriggerName="None";
    public string ActivityObjName = string.Empty;
    public string checkRange = "All";

    public void Init(string triggerName, string activityName, string checkRange, Edtior_BattleRole edtior_Battle)
    {
        this.ActivityTriggerName = triggerName;
        this.ActivityObjName = activityName;
        this.colliderRole = edtior_Battle;
        this.checkRange = checkRange;
    }

    public void Reset()
    {
        ActivityTriggerName = "None";
        ActivityObjName = string.Empty;
        colliderRole = null;
        checkRange = "All";
    }

}
