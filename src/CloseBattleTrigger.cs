/*
 * Runs a melee hit when a named skill event fires. It asks a ColliderCheck which enemies are
 * within a left/right range of the caster and spawns the skill's hit effect once on each new role.
 * Init parses "Activity*Range": an "(EventOp,name)" activity registers ActivityRun with the skill
 * instance under that event name, and the range configures the checker. Excute does nothing, so
 * all work happens on event dispatch. End clears the checker and the list of roles already hit.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class CloseBattleTrigger : AbSkillTrigger
{
    float speed = 0.1f;
    ColliderCheck colliderCheck;
    bool isRun;
    bool isEvent;
    string eventStr = string.Empty;
    /// <summary>
    /// Roles already hit during this activation; End clears it.
    /// </summary>
    List<Edtior_BattleRole> record = new List<Edtior_BattleRole>();
    public CloseBattleTrigger(SkillInstance skillInstance) : base(skillInstance)
    {
        skillTriggerType = SkillTriggerType.CloseBattleTrg;
        colliderCheck = new ColliderCheck();
        // Every instance turns on drawing of its check area.
        colliderCheck.isDraw = true;
    }

    public override void End()
    {
        this.isExcute = false;
        if (colliderCheck != null)
        {
            colliderCheck.Clear();
        }
        record.Clear();
    }

    /// <summary>
    /// Intentionally empty: this trigger reacts only to its event. Its isExcute stays true, so it
    /// remains in the running list until the skill ends.
    /// </summary>
    public override void Excute(float time)
    {
    }

    /// <summary>
    /// args is "Activity*Range"; an empty args leaves isExcute false and nothing parsed, and without
    /// a '*' the range keeps its defaults.
    /// </summary>
    public override void Init(string args, float startTime)
    {
        if (args.Length > 0)
        {
            isExcute = true;
            string[] splitStr = args.Split('*');
            if (splitStr.Length > 0)
            {
                ParseActivity(splitStr[0]);
                if (splitStr.Length > 1)
                    ParseRange(splitStr[1]);
            }
        }

        if (colliderCheck != null)
        {
            // The caster is set as the checker's reference object even when args is empty.
            colliderCheck.SetRelativeObj(skillInstance.excuteBattle.gameObject);
        }
    }

    public void ParseActivity(string str)
    {
        string missStr = str.Replace('(', ' ').Replace(')', ' ').Trim();
        string[] splitStr = missStr.Split(',');
        if (splitStr.Length > 0)
        {
            // The expected format is "(EventOp,name)", and a second element must follow. For
            // example, "(EventOp,Collider)" runs ActivityRun each time CheckColliderTrigger
            // dispatches "Collider".
            if (splitStr[0] == "EventOp")
            {
                isEvent = true;
                eventStr = splitStr[1];
                Debug.Log("添加事件:" + eventStr);
                if (eventStr != string.Empty)
                {
                    skillInstance.AddEvent(eventStr, ActivityRun);
                }
            }

            if (splitStr[0] == "Run")
            {
                isRun = true;
            }
        }
    }

    public void ActivityRun()
    {
        // 模拟攻击
        if (colliderCheck != null)
        {
            // Asks the checker which roles from the enemy list fall in the configured range around
            // the caster.
            List<Edtior_BattleRole> roleList = colliderCheck.CheckObject(skillInstance.excuteBattle,skillInstance.enemyList);
            if (roleList.Count > 0)
            {
                for (int i = 0; i < roleList.Count; i++)
                {
                    Edtior_BattleRole role = roleList[i];
                    // A role is recorded before any effect is spawned, so even without a valid hit
                    // effect it is handled only once per activation.
                    if (!record.Contains(role))
                    {
                        Vector3 pos = role.transform.position;
                        string effectName = skillInstance.hitPrefabs;
                        Debug.Log("发送碰撞>>>>>>>>>>>>>>:" + roleList.Count);
                        record.Add(role);

                        if (effectName != string.Empty && SkillEditor.effectPrefabs.ContainsKey(effectName))
                        {
                            GameObject effect = SkillEditor.effectPrefabs[effectName];
                            // The effect is spawned one unit above the role and is not tracked by
                            // this trigger or the skill instance.
                            GameObject effectObj = GameObject.Instantiate(effect, pos + Vector3.up, effect.transform.rotation);
                            ParticleSystem[] systems = effectObj.GetComponentsInChildren<ParticleSystem>();
                            for (int j = 0; j < systems.Length; j++)
                            {
                                Renderer renderer = systems[j].GetComponent<Renderer>();
                                // Every particle renderer in the effect is moved to the "Top"
                                // sorting layer at order 0.
                                renderer.sortingLayerName = "Top";
                                renderer.sortingOrder = 0;
                            }
                        }
                    }
                }
            }
        }

    }

    /// <summary>
    /// Range is "Left+Right"; without a '+' it is not read.
    /// </summary>
    public void ParseRange(string str)
    {
        string[] splitStr = str.Split('+');
        if (splitStr.Length > 1)
        {
            string leftRangeStr = splitStr[0];
            string rightRangeStr = splitStr[1];
            // The left and right range strings are passed through as text for ColliderCheck to
            // interpret.
            colliderCheck.Init(leftRangeStr, rightRangeStr, skillInstance.excuteBattle);
        }
    }
}
