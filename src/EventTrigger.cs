/*
 * Fires named skill events either at scheduled times or when the caster's DragonBones animation
 * raises a frame event. Init reads a header such as "DragonEvent+CustomEvent" from the first '*'
 * part. The first word turns on the animation listener, and the second turns on the timed list
 * read from the second part. Excute dispatches every scheduled event whose time has passed and
 * then removes it, so each fires once. End clears the schedule and detaches the frame-event
 * listener.
 */
using System.Collections.Generic;
using DragonBones;
using UnityEngine;
/// <summary>
/// 事件触发器
/// </summary>
public class EventTrigger : AbSkillTrigger
{
    /// <summary>
    /// Maps a time to an event name. Because times are the keys, two events at the same time keep
    /// only the first one.
    /// </summary>
    private Dictionary<float, string> eventDic = new Dictionary<float, string>();
    /// <summary>
    /// Keys fired during one Excute are collected here and removed after the loop, because removing
    /// from eventDic while enumerating its Keys would throw.
    /// </summary>
    private List<float> removeEvent = new List<float>();

    private bool isDragon;
    private bool isCustom;

    public EventTrigger(SkillInstance skillInstance) : base(skillInstance)
    {
        skillTriggerType = SkillTriggerType.EventTrg;
    }

    public override void End()
    {
        eventDic.Clear();
        isExcute = false;
        Debug.Log("移除事件");
        // Detaches the handler Init added, so later animation frames no longer dispatch events for
        // this skill.
        skillInstance.excuteBattle.armatureComponent.RemoveDBEventListener("frameEvent", OnAnimationEventHandler);
    }

    public override void Excute(float time)
    {

        if (isExcute && startTime <= time)
        {
            foreach (var item in eventDic.Keys)
            {
                // Event times are compared with the same clock as startTime, not measured from it.
                // An event at 0.5 with startTime 1 fires on the first tick at or after 1.
                if (item <= time)
                {
                    Debug.Log("触发事件:" + eventDic[item]);
                    skillInstance.DispatchEvent(eventDic[item]);
                    removeEvent.Add(item);
                }
            }

            for (int i = 0; i < removeEvent.Count; i++)
            {
                if (eventDic.ContainsKey(removeEvent[i]))
                {
                    eventDic.Remove(removeEvent[i]);
                }
            }
            if (removeEvent.Count > 0)
            {
                removeEvent.Clear();
            }
        }


    }

    public override void Init(string args, float startTime)
    {
        if (args != null)
        {
            isExcute = true;
            this.startTime = startTime;
            string[] tempStr = args.Split('*');

            if (tempStr.Length > 0)
            {
                string[] drangonCustomSplit = tempStr[0].Split('+');
                Debug.Log(drangonCustomSplit.Length + " >>>>>>>>>>>>>>>>>>>>");
                if (drangonCustomSplit.Length > 1)
                {
                    if (drangonCustomSplit[0] == "DragonEvent")
                    {
                        isDragon = true;
                    }

                    if (drangonCustomSplit[1] == "CustomEvent")
                    {
                        isCustom = true;
                        // With custom events, tempStr is replaced by the '+'-split second part, so
                        // "(Hit,0.2)+(End,0.8)" gives two entries.
                        tempStr = tempStr[1].Split('+');
                    }

                }

            }
        

            if (isCustom)
            {
                for (int i = 0; i < tempStr.Length; i++)
                {
                    // Each "(name,time)" entry loses its parentheses before it is split. Entries
                    // without a time, or with a time that does not parse, are skipped.
                    string tempS = tempStr[i].Replace("(", " ").Replace(")", " ").Trim();
                    string[] tempSplit = tempS.Split(',');
                    if (tempSplit.Length >= 2)
                    {
                        var eventName = tempSplit[0];
                        var timeStr = tempSplit[1];
                        float time = 0;
                        if (float.TryParse(timeStr, out time))
                        {
                            if (!eventDic.ContainsKey(time))
                            {
                                eventDic.Add(time, eventName);
                            }
                        }
                    }
                }
            }
            
            if (isDragon)
            {
                // Without an armature on the caster, no listener is added even when DragonEvent is
                // set.
                if (skillInstance.excuteBattle.armatureComponent != null)
                {
                    skillInstance.excuteBattle.armatureComponent.AddDBEventListener
                      (EventObject.FRAME_EVENT, OnAnimationEventHandler);
                }
            }

        }
    }

    private void OnAnimationEventHandler(string type, EventObject eventObject)
    {
        // A frame event is forwarded only when the skill already has a handler registered under
        // the same name. Other frame events are ignored.
        if (eventObject.name != null && eventObject.name != string.Empty)
        {
            if (skillInstance.eventDic.ContainsKey(eventObject.name))
            {
                skillInstance.DispatchEvent(eventObject.name);
            }
        }
    }
}
