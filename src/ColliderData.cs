/*
 * Holds an event string and five switches; Clear turns all five switches off but leaves eventStr
 * unchanged.
 */
using UnityEngine;

public class ColliderDATA
{
    public string eventStr;
    public bool isAll;
    public bool isCollider;
    public bool isDistance;
    public bool isRun;
    public bool isEvent;
    public void Clear()
    {
        this.isAll = false;
        this.isCollider = false;
        this.isDistance = false;
        this.isRun = false;
        this.isEvent = false;
    }
}
