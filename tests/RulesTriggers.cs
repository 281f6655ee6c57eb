/*
 * Checks each skill trigger type on its own, without the editor UI. Each test builds a
 * SkillInstance through the Rules helpers and creates a trigger directly or through CreateTrigger.
 * It then calls Init with an argument string and a start time, drives the trigger with Excute,
 * End, DispatchEvent or EngineLoop.Step, and asserts on isExcute, spawned objects and positions.
 * Malformed or missing fields in the argument strings show what each trigger does when parsing
 * fails.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class RulesTriggers
{
    [Theory]
    [InlineData(SkillTriggerType.CloseBattleTrg)]
    [InlineData(SkillTriggerType.SummoneTrg)]
    public void EmptyArgsLeaveTheTriggerIdle(string trigger)
    {
        // With an empty argument string, both a close-battle and a summon trigger are expected to
        // stay idle rather than throw.
        AbSkillTrigger made = Rules.Skill(Rules.Role()).CreateTrigger(trigger);
        made.Init(string.Empty, 0f);
        Assert.False(made.isExcute);
    }

    [Theory]
    [InlineData(SkillTriggerType.CloseBattleTrg, "(EventOp,Boom)")]
    [InlineData(SkillTriggerType.CurverTrg, "p+1+2+Spear*(EventOp,Boom)")]
    [InlineData(SkillTriggerType.SummoneTrg, "p*(EventOp,Boom)")]
    public void ArgsWithoutARangePartStillSetTheTriggerUp(string trigger, string args)
    {
        // None of these strings has the trailing "*(…,…,…)+" part that other tests pass. The
        // trigger must still start running and register its "Boom" event in the skill's eventDic.
        SkillInstance skill = Rules.Skill(Rules.Role());
        AbSkillTrigger made = skill.CreateTrigger(trigger);
        made.Init(args, 0f);
        Assert.True(made.isExcute);
        Assert.True(skill.eventDic.ContainsKey("Boom"));
    }

    [Theory]
    [InlineData("attack_1+2", 2f)]
    [InlineData("attack_1+fast", 0f)]
    public void AnimationTriggerPlaysItsAnimationAtTheParsedSpeed(string args, float timeScale)
    {
        SkillInstance skill = Rules.Skill(Rules.Role());
        AnimationTrigger trigger = new AnimationTrigger(skill);
        // A speed field of "2" gives a timeScale of 2, while "fast" does not parse and the
        // expected timeScale is 0. A single Excute must play the animation and finish the trigger.
        trigger.Init(args, 0.1f);
        trigger.Excute(0.1f);
        Assert.Equal("attack_1", skill.animationState.name);
        Assert.Equal(timeScale, skill.animationState.timeScale);
        Assert.False(trigger.isExcute);
    }

    [Theory]
    [InlineData(false, 3f)]
    [InlineData(true, 7f)]
    public void EffectTriggerSpawnsAtTheRoleMinusItsOffsetMirroredWhenReversed(bool reverse, float x)
    {
        Edtior_BattleRole role = Rules.Editor().Edtior_Battle;
        // The role is at x = 5 and the first number after the effect name is 2. So the effect
        // lands at 5 - 2 = 3, or at 5 + 2 = 7 when the skill is built reversed, and y stays at the
        // role's 1.
        role.transform.position = new Vector3(5, 1, 0);
        SkillInstance skill = new SkillInstance(role, new List<Edtior_BattleRole>(), new List<Edtior_BattleRole>(), reverse);
        ParticleSystem.MainModule main = SkillEditor.effectPrefabs["fire"].GetComponent<ParticleSystem>().main;
        // The prefab's startSizeMultiplier is set to 3 so the check below can show it multiplied
        // by the scale of 2, giving 6.
        main.startSizeMultiplier = 3;
        EffectTrigger trigger = new EffectTrigger(skill);
        trigger.Init("fire$1+2+up+0+2+30+1+4", 0f);
        trigger.Excute(0f);
        GameObject fire = skill.GetInstanceEffectObj("fire$1");
        Rules.Near(new Vector3(x, 1, 0), fire.transform.position);
        Assert.Equal(2f, fire.transform.localScale.x, 3);
        Assert.Equal(30f, fire.transform.rotation.eulerAngles.z, 3);
        Assert.Equal(4, fire.GetComponent<Renderer>().sortingOrder);
        Assert.Equal(6f, fire.GetComponent<ParticleSystem>().main.startSizeMultiplier, 3);
        Assert.False(trigger.isExcute);
    }

    [Theory]
    [InlineData("fire+0+0+0+1+0+1")]
    [InlineData("smoke$1+0+0+0+1+0+1")]
    public void EffectTriggerWithoutADollarOrAKnownPrefabSpawnsNothingButEnds(string args)
    {
        // "fire" has no '$' part and "smoke" is not a key of SkillEditor.effectPrefabs. Either way
        // no instance is stored, yet the trigger still finishes on its first Excute.
        SkillInstance skill = Rules.Skill(Rules.Editor().Edtior_Battle);
        EffectTrigger trigger = new EffectTrigger(skill);
        trigger.Init(args, 0f);
        trigger.Excute(0f);
        Assert.Empty(skill.InstanceEffect);
        Assert.False(trigger.isExcute);
    }

    [Theory]
    [InlineData("p+0.5+Spear+true*(Run,)", 0f, 1f)]
    [InlineData("p+0.5+Spear+yes*(Run,)", -1f, 0f)]
    [InlineData("p+slow+Spear+false*(Run,)", -0.2f, 0f)]
    [InlineData("p+0.5+Spear+yes", 0f, 0f)]
    public void StraightAttackTriggerMovesItsObjectBySpeedEachStep(string args, float x, float y)
    {
        Edtior_BattleRole role = Rules.Role();
        // The enemy copy stands at (0,4) and p starts at the origin facing left. With "true", p
        // heads up toward the enemy to (0,1). "yes" is not read as true, so p goes left along its
        // facing to x = -1. The speed "slow" still moves it left, to -0.2. Without the "*(Run,)"
        // part, p never moves.
        SkillInstance skill = Rules.Skill(role, Rules.Copy(role, 0, 4));
        GameObject p = new GameObject("p");
        // p faces left.
        p.transform.rotation = Quaternion.Euler(0, 180, 0);
        skill.InstanceEffect.Add("p", p);
        StraightAttackTrigger trigger = new StraightAttackTrigger(skill);
        trigger.Init(args, 0f);
        for (int i = 0; i < 3; i++)
        {
            trigger.Excute(0f);
        }
        Rules.Near(new Vector3(x, y, 0), p.transform.position);
    }

    [Theory]
    [InlineData("Destory", false)]
    [InlineData("Spear", true)]
    public void StraightAttackTriggerEndsOnItsFirstHitOnlyInDestoryMode(string mode, bool goesOn)
    {
        Edtior_BattleRole role = Rules.Editor().Edtior_Battle;
        SkillInstance skill = Rules.Skill(role, Rules.Copy(role, 0.5f, 0));
        skill.hitPrefabs = "hit";
        GameObject p = new GameObject("p");
        skill.InstanceEffect.Add("p", p);
        StraightAttackTrigger trigger = new StraightAttackTrigger(skill);
        trigger.Init("p+0.1+" + mode + "+false*(Run,)*(None,Collider,None)+(1,1,1,1,1,1,1,1)", 0f);
        // The enemy copy at (0.5,0) is hit on the first Excute. In Destory mode that hit ends the
        // trigger and deactivates p, while in Spear mode both stay on. Either way exactly one root
        // "hit(Clone)" appears, on the "Top" sorting layer.
        trigger.Excute(0f);
        Assert.Equal(goesOn, trigger.isExcute);
        Assert.Equal(goesOn, p.activeSelf);
        Assert.Equal("Top", Assert.Single(Rules.Roots("hit(Clone)")).GetComponent<Renderer>().sortingLayerName);
    }

    // A projectile p, there before Init, flies 0.08 s from the origin to an enemy at (4,0,0).
    private static CurveAttackTrigger Fly(string height, out GameObject p)
    {
        Edtior_BattleRole role = Rules.Role();
        SkillInstance skill = Rules.Skill(role, Rules.Copy(role, 4, 0));
        p = new GameObject("p");
        skill.InstanceEffect.Add("p", p);
        CurveAttackTrigger trigger = new CurveAttackTrigger(skill);
        trigger.Init("p+0.08+" + height + "+Spear*(Run,)*(None,Collider,None)+(1,1,1,1,1,1,1,1)", 0f);
        trigger.Excute(0f);
        EngineLoop.Step();
        EngineLoop.Step();
        return trigger;
    }

    [Theory]
    [InlineData("2", 80f / 81f)]
    [InlineData("high", 40f / 81f)]
    public void CurveAttackTriggerFliesItsBezierPathToTheEnemy(string height, float y)
    {
        // On a quadratic Bezier curve, y(t) = 2t(1-t)·h, which is 40/81·h at both t = 4/9 and t =
        // 5/9. Height 2 gives 80/81, and "high", which does not parse, gives 40/81, as a height of
        // 1 would. x = 4t, so the two points average to 2.
        Fly(height, out GameObject p);
        // Halfway, between the points at t = 4/9 and 5/9 of the curve from (0,0,0) by (2,height,0)
        // to (4,0,0).
        Rules.Near(new Vector3(2, y, 0), p.transform.position);
        EngineLoop.Step();
        EngineLoop.Step();
        Rules.Near(new Vector3(4, 0, 0), p.transform.position);
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void CurveAttackTriggerEndedInFlightStopsThere()
    {
        // Ending the trigger mid-flight must freeze p: a further step leaves its position
        // unchanged and logs no exception.
        Fly("2", out GameObject p).End();
        Vector3 at = p.transform.position;
        EngineLoop.Step();
        Assert.Equal(at, p.transform.position);
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void SummonTriggerHitsEachEnemyOnceWhenItsEventIsDispatched()
    {
        Edtior_BattleRole role = Rules.Editor().Edtior_Battle;
        // The enemy copy stands at (6,0). Two "Boom" dispatches must still leave a single hit,
        // placed at (6,0.5,0) on the "Top" layer.
        SkillInstance skill = Rules.Skill(role, Rules.Copy(role, 6, 0));
        skill.hitPrefabs = "hit";
        new SummonTrigger(skill).Init("p*(EventOp,Boom)*(All,None,None)+", 0f);
        skill.DispatchEvent("Boom");
        skill.DispatchEvent("Boom");
        GameObject hit = Assert.Single(Rules.Roots("hit(Clone)"));
        Rules.Near(new Vector3(6, 0.5f, 0), hit.transform.position);
        Assert.Equal("Top", hit.GetComponent<Renderer>().sortingLayerName);
    }

    [Fact]
    public void CloseBattleTriggerHitsEnemiesInReachOnceWhenItsEventIsDispatched()
    {
        Edtior_BattleRole role = Rules.Editor().Edtior_Battle;
        // Of the two enemy copies, only the one at (1,-1) is in reach. Excute alone spawns no hit,
        // and the two dispatches together leave one hit, at (1,0,0).
        SkillInstance skill = Rules.Skill(role, Rules.Copy(role, 1, -1), Rules.Copy(role, 4, -1));
        skill.hitPrefabs = "hit";
        CloseBattleTrigger trigger = new CloseBattleTrigger(skill);
        trigger.Init("(EventOp,Attack)*(None,None,Distance)+", 0f);
        trigger.Excute(1f);
        Assert.Empty(Rules.Roots("hit(Clone)"));
        skill.DispatchEvent("Attack");
        skill.DispatchEvent("Attack");
        Rules.Near(new Vector3(1, 0, 0), Assert.Single(Rules.Roots("hit(Clone)")).transform.position);
    }

    [Fact]
    public void EventTriggerDispatchesCustomEventsOnceAtTheirTimesFromItsStart()
    {
        SkillInstance skill = Rules.Skill(Rules.Role());
        Dictionary<string, int> count = new Dictionary<string, int>();
        foreach (string name in new[] { "A", "B", "C", "D", "E" })
        {
            count[name] = 0;
            skill.AddEvent(name, () => count[name]++);
        }
        EventTrigger trigger = new EventTrigger(skill);
        // The trigger starts at 0.2 s. A has not fired at 0.15 and has fired once by 0.25. E fires
        // only on the 0.3 call, and the call at 1 s fires neither of them again.
        trigger.Init("None+CustomEvent*(A,0.1)+(B,0.1)+(C,x)+(D)+(E,0.3)", 0.2f);
        trigger.Excute(0.15f);
        Assert.Equal(0, count["A"]);
        trigger.Excute(0.2f);
        trigger.Excute(0.25f);
        Assert.Equal(1, count["A"]);
        Assert.Equal(0, count["E"]);
        trigger.Excute(0.3f);
        Assert.Equal(1, count["E"]);
        trigger.Excute(1f);
        Assert.Equal(1, count["A"]);
        Assert.Equal(1, count["E"]);
        // B shares A's time; C and D do not parse.
        Assert.Equal(0, count["B"] + count["C"] + count["D"]);
    }

    [Fact]
    public void EventTriggerPassesOnFrameEventsThatTheSkillHandlesUntilItEnds()
    {
        Edtior_BattleRole role = Rules.Role();
        SkillInstance skill = Rules.Skill(role);
        int attack = 0;
        skill.AddEvent("Attack", () => attack++);
        EventTrigger trigger = new EventTrigger(skill);
        // With "DragonEvent+None" the trigger passes the armature's frame events to the skill, so
        // 30 steps of attack_1 raise "Attack" exactly once.
        trigger.Init("DragonEvent+None", 0f);
        // attack_1 sends its frame event "Attack" at 0.25 s.
        role.armatureComponent.animation.Play("attack_1");
        for (int i = 0; i < 30; i++)
        {
            EngineLoop.Step();
        }
        Assert.Equal(1, attack);
        trigger.End();
        // The count must stay at 1 through the second play. The ended trigger no longer passes
        // events on, and a new one initialised from "DragonEvent" alone passes none either.
        new EventTrigger(skill).Init("DragonEvent", 0f);
        role.armatureComponent.animation.Play("attack_1");
        for (int i = 0; i < 30; i++)
        {
            EngineLoop.Step();
        }
        Assert.Equal(1, attack);
        Assert.Empty(EngineLoop.exceptions);
    }
}
