/*
 * Runs one skill cast for a caster against given enemy and ally lists. Start parses each operation
 * string into a trigger, taken from a per-type pool or newly created, and initialises it with its
 * args and start time. Each Update advances time, calls Excute on every running trigger, drops
 * triggers whose isExcute turned false, and calls End once time reaches totleTime. Triggers share
 * state through the event dictionary, the named effects in InstanceEffect, and colliderList. End
 * invokes SkillEnd, destroys the effects, ends triggers still running and resets the cast, while
 * the trigger pool is kept for reuse.
 */
using System;
using System.Collections.Generic;
using DragonBones;
using UnityEngine;

public class SkillInstance {
    public Edtior_BattleRole excuteBattle;
    private List<string> operationList;
    public List<Edtior_BattleRole> enemyList = new List<Edtior_BattleRole>();
    public List<Edtior_BattleRole> selfList = new List<Edtior_BattleRole>();
    /// <summary>
    /// Named effect objects of this cast. Triggers look them up through GetInstanceEffectObj, and
    /// End destroys all of them.
    /// </summary>
    public Dictionary<string, GameObject> InstanceEffect = new Dictionary<string, GameObject>();
    public string hitPrefabs;
    public bool isStart = false;
    public bool isReverse;
    public DragonBones.AnimationState animationState;
    /// <summary>
    /// Hits reported by triggers through AddColliderRelative; End clears it.
    /// </summary>
    public List<ColliderDataEditor> colliderList = new List<ColliderDataEditor>();
    public Dictionary<string, Action> eventDic = new Dictionary<string, Action>();
    private float textTime = 0f;
    // 执行改技能的触发器
    List<AbSkillTrigger> excuteTriggerList = new List<AbSkillTrigger>();
    // 没有激活的触发器
    List<AbSkillTrigger> noActivityTrigger = new List<AbSkillTrigger>();
    /// <summary>
    /// Trigger pool keyed by type name, kept across casts. A trigger is reusable once its isExcute
    /// is false.
    /// </summary>
    public Dictionary<string, List<AbSkillTrigger>> skillTriggerDic = new Dictionary<string, List<AbSkillTrigger>>();
    public float timeScale = 1f;

    public SkillInstance(Edtior_BattleRole excuteBattle, List<Edtior_BattleRole> enemyList, List<Edtior_BattleRole> selfList, bool isReverse = false)
    {
        this.excuteBattle = excuteBattle;
        // The lists are stored by reference, so the caller's later changes are visible to
        // triggers.
        this.enemyList = enemyList;
        this.selfList = selfList;
        this.isReverse = isReverse;
    }

    public GameObject GetInstanceEffectObj(string name)
    {
        if (InstanceEffect.ContainsKey(name))
        {
            return InstanceEffect[name];
        }
        return null;
    }


    public AbSkillTrigger GetSkillTrigger(string triggerName)
    {
        AbSkillTrigger skillTrigger;
        if (skillTriggerDic.ContainsKey(triggerName))
        {
            // Reuses the first idle pooled trigger of this type.
            skillTrigger = GetNoActivityTriggerObj(skillTriggerDic[triggerName]);
            if (skillTrigger == null)
            {
                // A trigger created when every pooled one is busy is returned without being added
                // to the pool list.
                skillTrigger = CreateTrigger(triggerName);
                if (skillTrigger == null)
                {
                    Debug.Log("创建触发器失败");
                }
            }
        }
        else
        {
            // The first request for a name creates its pool list holding the new trigger.
            var skillTriggers = new List<AbSkillTrigger>();
            skillTrigger = CreateTrigger(triggerName);
            if (skillTrigger == null)
            {
                Debug.Log("创建触发器失败");
            }
            else
            {
                skillTriggers.Add(skillTrigger);
                skillTriggerDic.Add(triggerName, skillTriggers);
            }
        }

        return skillTrigger;
    }

    // 获取没有执行过得 触发器
    public AbSkillTrigger GetNoActivityTriggerObj(List<AbSkillTrigger> skillTriggers)
    {
        for (int i = 0; i < skillTriggers.Count; i++)
        {
            if (!skillTriggers[i].isExcute)
            {
                return skillTriggers[i];
            }
        }
        return null;
    }

    public AbSkillTrigger CreateTrigger(string  triggerName)
    {
        AbSkillTrigger trigger = null;
        // An unknown name matches no case and returns null.
        switch (triggerName)
        {
            case SkillTriggerType.AnimationTrg:
                trigger = new AnimationTrigger(this);
                break;
            case SkillTriggerType.StraightAttackTrg:
                trigger = new StraightAttackTrigger(this);
                break;
            case SkillTriggerType.EffectTrg:
                trigger = new EffectTrigger(this);
                break;
            case SkillTriggerType.CheckColliderTrg:
                trigger = new CheckColliderTrigger(this);
                break;
            case SkillTriggerType.EventTrg:
                trigger = new EventTrigger(this);
                break;
            case SkillTriggerType.CloseBattleTrg:
                trigger = new CloseBattleTrigger(this);
                break;
            case SkillTriggerType.CurverTrg:
                trigger = new CurveAttackTrigger(this);
                break;
            case SkillTriggerType.SummoneTrg:
                trigger = new SummonTrigger(this);
                break;
        }
        return trigger;
    }

    public float time { get; set; }

    public float totleTime { get; set; }

    public Action SkillStart { get; set; }
    public Action SkillHitFont { get; set; }
    public Action SkillHitAfter { get; set; }
    public Action SkillEnd { get; set; }

    public void Start(List<string> operationList, float totleTime, string hitEffect, float timeScale = 1f)
    {
        time = 0f;
        this.totleTime = totleTime;
        // CloseBattleTrigger looks this trimmed name up in SkillEditor.effectPrefabs.
        hitPrefabs = hitEffect.Trim();
        this.timeScale = timeScale;
        isStart = true;
        // SkillStart runs before any trigger of this cast is created.
        SkillStart?.Invoke();
        this.operationList = operationList;
        InitTrigger();
    }

    /// <summary>
    /// 初始化触发器 放到集合里面执行
    /// </summary>
    public void InitTrigger()
    {
        if (operationList != null && operationList.Count > 0)
        {
            for (int i = 0; i < operationList.Count; i++)
            {
                string oper = operationList[i];
                string[] strings = oper.Split('|');
                // The format is "Name+StartTime|args"; for example, "AnimationTrg+0.5|Attack+1.2"
                // gives name AnimationTrg, start 0.5 and args "Attack+1.2".
                string args = strings[1];
                string[] infos = strings[0].Split('+');
                string triggerName = infos[0];
                string startTime = infos[1];
                float excuteTime = 0;
                // An operation whose start time does not parse is skipped.
                if (float.TryParse(startTime, out excuteTime))
                {
                    AbSkillTrigger trigger = GetSkillTrigger(triggerName);
                    // Init is what marks a trigger busy by setting isExcute; until then the pool
                    // still sees it as idle.
                    trigger.Init(args, excuteTime);
                    excuteTriggerList.Add(trigger);
                }
            }
        }
    }

    // 结束技能
    public void End()
    {
        // SkillEnd is invoked before teardown, so its listeners still see the cast's state.
        SkillEnd?.Invoke();
        foreach (var item in InstanceEffect.Values)
        {
            UnityEngine.Object.Destroy(item);
        }
        // Only triggers still in the running list are ended here; those removed earlier had
        // already set isExcute false.
        for (int i = 0; i < excuteTriggerList.Count; i++)
        {
            excuteTriggerList[i].End();
        }
        InstanceEffect.Clear();
        colliderList.Clear();
        eventDic.Clear();
        isReverse = false;
        animationState = null;
        operationList = null;
        excuteTriggerList.Clear();
        noActivityTrigger.Clear();
        time = 0f;
        isStart = false;
    }

    public void AddEvent(string eventName, Action action)
    {
        if (eventDic.ContainsKey(eventName))
        {
            // += combines handlers, so registering the same handler twice makes it run twice per
            // dispatch.
            eventDic[eventName] += action;
        }
        else
        {
            eventDic.Add(eventName, action);
        }
    }

    public void DispatchEvent(string eventName)
    {
        // An unregistered event name is ignored.
        if (eventDic.ContainsKey(eventName))
        {
            eventDic[eventName]?.Invoke();
        }
    }

    public void AddColliderRelative(ColliderDataEditor colliderDataEditor)
    {
        if (!colliderList.Contains(colliderDataEditor))
        {
            colliderList.Add(colliderDataEditor);
        }
    }

    public void Update()
    {
        if (!isStart)
        {
            return;
        }
        Excute();
        // Triggers that turned idle this tick are dropped before the end check, so End then ends
        // only those still active.
        RemoveNoExcuteTrigger();
        CheckSkillOver();
    }

    public void CheckSkillOver()
    {
        // With totleTime 0 the skill ends on its first Update.
        if (totleTime <= time)
        {
            End();
        }
    }

    float offsetTime = 0.02f;
    public void Excute()
    {
        // Time advances by the fixed step scaled by timeScale, however often Update is called; for
        // example, 0.02 × 0.5 adds 0.01 per call.
        time += Time.fixedDeltaTime * timeScale;
        if (excuteTriggerList.Count > 0)
        {
            for (int i = 0; i < excuteTriggerList.Count; i++)
            {
                Debug.Log(excuteTriggerList[i].GetSkillTriggerType());
                // Triggers see a time 0.02 behind. With fixedDeltaTime 0.02 and timeScale 1, the
                // first call gives time 0.02 and passes 0, so a trigger with startTime 0 fires on
                // the first tick.
                excuteTriggerList[i].Excute(time- offsetTime);
            }
        }
    }

    public void RemoveNoExcuteTrigger()
    {
        // Idle triggers are gathered first and removed in a second loop, so the running list is
        // not changed while it is iterated. noActivityTrigger keeps growing until End clears it,
        // and the Contains check skips entries already removed.
        for (int i = 0; i < excuteTriggerList.Count; i++)
        {
            if (!excuteTriggerList[i].isExcute)
            {
                noActivityTrigger.Add(excuteTriggerList[i]);
            }
        }
        for (int i = 0; i < noActivityTrigger.Count; i++)
        {
            if (excuteTriggerList.Contains(noActivityTrigger[i]))
            {
                excuteTriggerList.Remove(noActivityTrigger[i]);
            }
        }
    }
}
