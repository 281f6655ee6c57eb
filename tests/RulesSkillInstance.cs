/*
 * Shared helpers start fresh scenes and build roles and skills. The SkillInstance tests step a
 * skill's clock with Update and check when triggers fire, how triggers are pooled and reused, when
 * the skill ends, and how events combine. Each Update advances the clock by 0.02 s times the
 * skill's time scale, as the step counts below trace.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Shared set-up of the rule tests.
internal static class Rules
{
    // The host of the scene started last.
    public static Host Host;

    // The role of a fresh animation-test scene.
    public static Edtior_BattleRole Role()
    {
        Host = Scene.Start("animation-test");
        return Host.Find("role_a(Clone)").GetComponent<Edtior_BattleRole>();
    }

    // The editor of a fresh skill-editor scene, which fills SkillEditor.effectPrefabs.
    public static SkillEditor Editor()
    {
        Host = Scene.Start("skill-editor");
        return Host.Find("Canvas").GetComponent<SkillEditor>();
    }

    public static Edtior_BattleRole Copy(Edtior_BattleRole role, float x, float y)
    {
        // The role's whole GameObject is instantiated, and the copy is placed at (x, y, 0).
        Edtior_BattleRole copy = UnityEngine.Object.Instantiate(role.gameObject).GetComponent<Edtior_BattleRole>();
        copy.transform.position = new Vector3(x, y, 0);
        return copy;
    }

    public static SkillInstance Skill(Edtior_BattleRole role, params Edtior_BattleRole[] enemies)
    {
        // The skill gets no self roles, and its hit prefab name is emptied.
        SkillInstance skill = new SkillInstance(role, enemies.ToList(), new List<Edtior_BattleRole>());
        skill.hitPrefabs = string.Empty;
        return skill;
    }

    public static List<GameObject> Roots(string name)
    {
        // Destroyed objects compare equal to null in Unity, so the null check drops them along
        // with the name filter.
        return EngineLoop.rootObjects.Where(go => go != null && go.name == name).ToList();
    }

    public static void Near(Vector3 expected, Vector3 actual)
    {
        // Unity's Vector3 == is approximate, so tiny float errors pass.
        Assert.True(expected == actual, "expected " + expected + " but was " + actual);
    }
}

public class RulesSkillInstance
{
    [Fact]
    public void TriggerFiresOnceWhenTheClockMinusTheOffsetReachesItsTime()
    {
        Edtior_BattleRole role = Rules.Role();
        SkillInstance skill = Rules.Skill(role);
        // One AnimationTrg is set at 0.05 within a total time of 1.
        skill.Start(new List<string> { "AnimationTrg+0.05|attack_1+1" }, 1f, string.Empty);
        for (int i = 0; i < 3; i++)
        {
            skill.Update();
        }
        // The clock is at 0.06, the triggers are driven at 0.04.
        Assert.Equal("idle", role.armatureComponent.animation.lastAnimationName);
        // The fourth step puts the clock at 0.08 and the triggers at 0.06, past 0.05, so attack_1
        // plays.
        skill.Update();
        Assert.Equal("attack_1", role.armatureComponent.animation.lastAnimationName);
        // Playing idle by hand and stepping twice more shows the trigger does not fire again.
        role.armatureComponent.animation.Play("idle");
        skill.Update();
        skill.Update();
        Assert.Equal("idle", role.armatureComponent.animation.lastAnimationName);
    }

    [Fact]
    public void GetSkillTriggerReusesAFinishedTriggerAndMakesANewOneWhileAllAreBusy()
    {
        SkillInstance skill = Rules.Skill(Rules.Role());
        AbSkillTrigger first = skill.GetSkillTrigger(SkillTriggerType.AnimationTrg);
        // An unused pooled trigger comes back on every call.
        Assert.Same(first, skill.GetSkillTrigger(SkillTriggerType.AnimationTrg));
        first.Init("attack_1+1", 0f);
        // Init makes the pooled trigger busy, so a new one is made.
        AbSkillTrigger second = skill.GetSkillTrigger(SkillTriggerType.AnimationTrg);
        Assert.NotSame(first, second);
        Assert.IsType<AnimationTrigger>(second);
        // The one made while all were busy is not pooled.
        Assert.Single(skill.skillTriggerDic[SkillTriggerType.AnimationTrg]);
        first.End();
        // After End, the pooled trigger is handed out again.
        Assert.Same(first, skill.GetSkillTrigger(SkillTriggerType.AnimationTrg));
    }

    [Fact]
    public void InitTriggerSkipsAnEntryWithAnUnreadableTime()
    {
        Edtior_BattleRole role = Rules.Role();
        // SkillTriggerType.None yields no trigger.
        Assert.Null(Rules.Skill(role).GetSkillTrigger(SkillTriggerType.None));
        SkillInstance skill = Rules.Skill(role);
        // Both entries have "soon" as their time, so neither is set up and idle keeps playing.
        skill.Start(new List<string> { "None+soon|x", "AnimationTrg+soon|attack_1+1" }, 1f, string.Empty);
        skill.Update();
        skill.Update();
        Assert.Equal("idle", role.armatureComponent.animation.lastAnimationName);
    }

    /// <summary>
    /// The total time is 0.09. At scale 1 the clock reaches 0.10 on step 5, after 0.08 on step 4;
    /// at scale 2, 0.04 a step, it reaches 0.12 on step 3, after 0.08 on step 2.
    /// </summary>
    [Theory]
    [InlineData(1f, 5)]
    [InlineData(2f, 3)]
    public void SkillEndsOnTheStepItsScaledClockReachesTheTotalTime(float timeScale, int steps)
    {
        SkillInstance skill = Rules.Skill(Rules.Role());
        int ended = 0;
        skill.SkillEnd += () => ended++;
        // An event and an effect are added so that the clean-up at the end can be seen.
        skill.AddEvent("Hit", () => { });
        GameObject effect = new GameObject("fire$1");
        skill.InstanceEffect.Add(effect.name, effect);
        skill.Start(new List<string>(), 0.09f, string.Empty, timeScale);
        for (int i = 1; i < steps; i++)
        {
            skill.Update();
        }
        Assert.Equal(0, ended);
        Assert.True(skill.isStart);
        skill.Update();
        Assert.Equal(1, ended);
        Assert.False(skill.isStart);
        Assert.Empty(skill.eventDic);
        Assert.Empty(skill.InstanceEffect);
        // A further Update and an engine step do not end the skill again, and by then the effect
        // object has been destroyed.
        skill.Update();
        EngineLoop.Step();
        Assert.Equal(1, ended);
        // Unity's overloaded == reports a destroyed object as null.
        Assert.True(effect == null);
    }

    [Fact]
    public void AddEventCombinesHandlersAndAnUnknownEventDoesNothing()
    {
        SkillInstance skill = Rules.Skill(Rules.Role());
        int a = 0;
        int b = 0;
        skill.AddEvent("Hit", () => a++);
        skill.AddEvent("Hit", () => b++);
        // Adding the same handler twice runs it twice.
        skill.AddEvent("Hit", () => a++);
        skill.DispatchEvent("Hit");
        // An unknown event name is ignored.
        skill.DispatchEvent("Miss");
        Assert.Equal(2, a);
        Assert.Equal(1, b);
    }
}
