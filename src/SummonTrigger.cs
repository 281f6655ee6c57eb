/*
 * Runs hit checks for a summon skill and spawns a hit effect once on each enemy role the collider
 * check finds. Init reads the effect name, the activity and the optional range, and binds the
 * collider check to the caster's own game object, not to the effect. ActivityRun runs when the
 * named skill event is dispatched. Excute only looks up the effect object by name on each tick
 * after startTime. End stops the trigger and clears the hit record.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 召唤类型
/// </summary>
public class SummonTrigger : AbSkillTrigger
{
    private ColliderCheck colliderCheck;
    private string eventStr = string.Empty;
    private string objectName = string.Empty;

    private bool isRun;
    private bool isEvent;
    private GameObject tempGameObj;

    //碰撞记录
    private List<Edtior_BattleRole> record = new List<Edtior_BattleRole>();
    public SummonTrigger(SkillInstance skillInstance) : base(skillInstance)
    {
        skillTriggerType = SkillTriggerType.SummoneTrg;
        colliderCheck = new ColliderCheck();
        colliderCheck.isDraw = true;

    }

    public override void End()
    {
        isExcute = false;
        if (colliderCheck != null)
        {
            colliderCheck.Clear();
        }
        record.Clear();
    }

    public override void Excute(float time)
    {
        // The comparison is strictly greater than startTime, so nothing happens on a tick exactly
        // at startTime.
        if (isExcute && time > startTime)
        {
            // The lookup repeats on every active tick. The result is kept only in tempGameObj and
            // is not used by the hit check.
            tempGameObj = skillInstance.GetInstanceEffectObj(objectName);
            if (tempGameObj != null)
            {
                Debug.Log("获取到特效物体");
            }
        }
    }

    public override void Init(string args, float startTime)
    {
        // The args take the form "name*activity*range". Without the range part the collider check
        // keeps its defaults.
        if (args.Length > 0)
        {
            this.startTime = startTime;
            isExcute = true;

            string[] tempStr = args.Split('*');
            if (tempStr.Length > 0)
            {
                objectName = tempStr[0];
                // tempStr[1] is read without a length check, so the args need at least one '*'.
                ParseActivity(tempStr[1]);
                if (tempStr.Length > 2)
                    ParseRange(tempStr[2]);
            }

            if (colliderCheck != null)
            {
                // SetRelativeObj gets the caster's game object, not the summoned effect's.
                colliderCheck.SetRelativeObj(skillInstance.excuteBattle.gameObject);
            }
        }


    }

    /// <summary>
    /// 活动类型
    /// </summary>
    /// <param name="str"></param>
    public void ParseActivity(string str)
    {
        string tempStr = str.Replace('(', ' ').Replace(')', ' ').Trim();
        string[] tempSplit = tempStr.Split(',');
        if (tempSplit.Length > 0)
        {

            if (tempSplit[0] == "EventOp")
            {
                isEvent = true;
                eventStr = tempSplit[1];

                Debug.Log("添加事件:" + eventStr);
                // Only a non-empty name after the comma registers ActivityRun with the skill.
                if (eventStr != string.Empty)
                {
                    skillInstance.AddEvent(eventStr, ActivityRun);
                }

            }

            if (tempSplit[0] == "Run")
            {
                isRun = true;
            }
        }
    }

    public void ActivityRun()
    {
        if (colliderCheck != null)
        {

            List<Edtior_BattleRole> findList = colliderCheck.CheckObject(skillInstance.excuteBattle, skillInstance.enemyList);

            if (findList.Count > 0)
            {
                for (int i = 0; i < findList.Count; i++)
                {

                    Edtior_BattleRole hitBattle = findList[i];

                    // A role hit once is skipped on later events until End clears the record.
                    if (!record.Contains(hitBattle))
                    {
                        Vector3 hitPos = hitBattle.transform.position;
                        string hitPerfabs = skillInstance.hitPrefabs;
                        Debug.Log("发送碰撞:" + findList.Count);
                        record.Add(hitBattle);
                        if (hitPerfabs != string.Empty)
                        {
                            Debug.Log("特效:" + hitPerfabs);
                            // The hit prefab name is trimmed before the lookup here, so spaces
                            // around it do not stop a match.
                            if (SkillEditor.effectPrefabs.ContainsKey(hitPerfabs.Trim()))
                            {
                                GameObject effectPrefab = SkillEditor.effectPrefabs[hitPerfabs.Trim()];
                                // The hit effect is spawned half a unit above the role.
                                GameObject effectObj = GameObject.Instantiate(effectPrefab, hitPos + Vector3.up * 0.5f, effectPrefab.transform.rotation);
                                ParticleSystem[] systems = effectObj.GetComponentsInChildren<ParticleSystem>();
                                for (int j = 0; j < systems.Length; j++)
                                {
                                    Renderer renderer = systems[j].GetComponent<Renderer>();
                                    renderer.sortingLayerName = "Top";
                                    renderer.sortingOrder = 0;

                                }
                            }

                        }
                    }
                }
            }
        }

    }

    public void ParseRange(string str)
    {
        string[] tempSplit = str.Split('+');
        if (tempSplit.Length > 1)
        {

            colliderCheck.Init(tempSplit[0], tempSplit[1], skillInstance.excuteBattle);
        }
    }
}
