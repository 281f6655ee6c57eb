/*
 * Base for operation windows: holds the skillEditor link, collider settings and the recordData map
 * ColliderWindow writes into, plus virtual hooks to build, load and clear.
 */
using System.Collections.Generic;
using UnityEngine;

public class BaseWindow : MonoBehaviour
{
    public SkillEditor skillEditor;

    public float time;

    public Dictionary<string, string> recordData = new Dictionary<string, string>();

    public ColliderDATA colliderDATA = new ColliderDATA();

    public virtual string BornOperationStr()
    {
        return string.Empty;
    }

    public virtual void LoadOperationStr(float playTime, string str)
    {
    }

    public virtual void Clear()
    {
        recordData.Clear();
    }
}
