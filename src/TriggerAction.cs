/*
 * Holds one scheduled skill step: the time it runs at and the operation string, both stored
 * unchanged by Init.
 */
using UnityEngine;

/// <summary>
/// 技能动作
/// </summary>
public class TriggerAction
{
    public float time;
    public string operationStr = string.Empty;

    public TriggerAction()
    {
    }

    public void Init(float time,string operationStr)
    {
        this.time = time;
        this.operationStr = operationStr;
    }
}
