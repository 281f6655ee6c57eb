/*
 * Tests the target rules of ColliderCheck and CheckColliderTrigger without scene input: range
 * strings of three flags, area strings of numbers, and which roles fall inside. ColliderCheck
 * measures its area from the object given to SetRelativeObj. CheckColliderTrigger builds its box
 * either from a centre plus eight signed offsets or around a followed effect, draws it as a
 * Line(Clone) outline, and records each role it finds once in the skill's colliderList. Roles come
 * from Rules, which starts a fresh scene each time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class RulesColliderCheck
{
    private static ColliderCheck Check(Edtior_BattleRole caster, string range, string pos)
    {
        ColliderCheck check = new ColliderCheck();
        check.isDraw = false;
        check.Init(range, pos, caster);
        // The area is measured from this new object at the origin, not from the caster.
        check.SetRelativeObj(new GameObject("centre"));
        return check;
    }

    [Fact]
    public void AreaIsABandInXFromTheInnerLeftToTheOuterRightCorner()
    {
        Edtior_BattleRole caster = Rules.Role();
        // The caster is placed far away to show the band does not move with it.
        caster.transform.position = new Vector3(50, 0, 0);
        // Left corners at -1 and -3, right corners at 2 and 4.
        ColliderCheck check = Check(caster, "(None,Collider,None)", "(1,0,2,0,4,0,3,0)");
        List<Edtior_BattleRole> inside = new List<Edtior_BattleRole> { Rules.Copy(caster, -1, 0), Rules.Copy(caster, 4, 0), Rules.Copy(caster, 0, 100) };
        // -1.5 and 4.5 lie just outside the band, while the role at y 100 is inside, so only x is
        // tested.
        List<Edtior_BattleRole> all = new List<Edtior_BattleRole>(inside) { Rules.Copy(caster, -1.5f, 0), Rules.Copy(caster, 4.5f, 0) };
        Assert.Equal(inside, check.CheckObject(caster, all));
    }

    [Fact]
    public void DistanceIsInclusiveOfTheAttackDistance()
    {
        Edtior_BattleRole caster = Rules.Role();
        ColliderCheck check = Check(caster, "(None,None,Distance)", string.Empty);
        // The test treats (3, 4) as 5 units from the caster, exactly the attack distance, and (0,
        // 5.01) as just beyond it.
        Edtior_BattleRole onTheEdge = Rules.Copy(caster, 3, 4);
        List<Edtior_BattleRole> found = check.CheckObject(caster, new List<Edtior_BattleRole> { onTheEdge, Rules.Copy(caster, 0, 5.01f) });
        Assert.Equal(5f, caster.AttackDistance);
        Assert.Equal(new List<Edtior_BattleRole> { onTheEdge }, found);
    }

    [Fact]
    public void AllReturnsEveryCandidateAndColliderWithDistanceIsAUnionWithoutDuplicates()
    {
        Edtior_BattleRole caster = Rules.Role();
        List<Edtior_BattleRole> roles = new List<Edtior_BattleRole> { Rules.Copy(caster, 0.5f, 0), Rules.Copy(caster, -4, 0), Rules.Copy(caster, 20, 0) };
        // All hands back the very list it was given.
        Assert.Same(roles, Check(caster, "(All,None,None)", "(1,0,1,0,1,0,1,0)").CheckObject(caster, roles));
        // The box spans x from -1 to 1. The role at 0.5 is both inside it and in range, the one at
        // -4 is only in range, and the one at 20 is in neither; 0.5 is still listed once.
        List<Edtior_BattleRole> found = Check(caster, "(None,Collider,Distance)", "(1,0,1,0,1,0,1,0)").CheckObject(caster, roles);
        Assert.Equal(new List<Edtior_BattleRole> { roles[0], roles[1] }, found);
    }

    /// <summary>
    /// Two parts set no flag, and a leading space stops Collider matching. All or Collider outside
    /// their own place are ignored, while Distance in third place still counts.
    /// </summary>
    [Theory]
    [InlineData("(All,Collider)", false, false, false)]
    [InlineData("(All, Collider, Distance)", true, false, false)]
    [InlineData("(Collider,All,Distance)", false, false, true)]
    public void ParseRangeStrSetsAFlagOnlyForItsExactWordInItsOwnPlace(string range, bool all, bool collider, bool distance)
    {
        ColliderCheck check = new ColliderCheck();
        check.ParseRangeStr(range);
        Assert.Equal(new[] { all, collider, distance }, new[] { check.isAll, check.isCollider, check.isDistance });
    }

    private static CheckColliderTrigger Box(SkillInstance skill, string target, string pos, string follow)
    {
        CheckColliderTrigger trigger = new CheckColliderTrigger(skill);
        trigger.Init(target + "+(None,Collider,None)+" + pos + "+" + follow, 0f);
        return trigger;
    }

    private static Vector3 Corner(int index)
    {
        // The box outline is the one root object named Line(Clone).
        return Assert.Single(Rules.Roots("Line(Clone)")).GetComponent<LineRenderer>().GetPosition(index);
    }

    [Fact]
    public void CheckColliderTriggerBuildsItsBoxFromElevenNumbersAndTestsOnlyX()
    {
        SkillInstance skill = Rules.Skill(Rules.Editor().Edtior_Battle);
        // The first three numbers, (1, 2, 0), are the centre and the rest are signed offsets.
        // Corner 0 is (1 - 3, 2 + 4) = (-2, 6), corner 1 is (1 + 5, 2 + 6) = (6, 8), corner 2 is
        // (1 + 7, 2 - 8) = (8, -6) and corner 3 is (1 - 9, 2 - 10) = (-8, -8).
        CheckColliderTrigger trigger = Box(skill, "Enemy", "(1,2,0,3,4,5,6,7,8,9,10)", "None");
        // Before the first Excute there is no box, so even the origin is outside.
        Assert.False(trigger.CheckCollider(Vector3.zero));
        trigger.Excute(0f);
        Rules.Near(new Vector3(-2, 6, 0), Corner(0));
        Rules.Near(new Vector3(6, 8, 0), Corner(1));
        Rules.Near(new Vector3(8, -6, 0), Corner(2));
        Rules.Near(new Vector3(-8, -8, 0), Corner(3));
        // The fifth point closes the outline.
        Rules.Near(Corner(0), Corner(4));
        // Only x between corner 0 and corner 1, from -2 to 6 inclusive, counts, whatever y is.
        Assert.True(trigger.CheckCollider(new Vector3(-2, 100, 0)));
        Assert.True(trigger.CheckCollider(new Vector3(6, -50, 0)));
        Assert.False(trigger.CheckCollider(new Vector3(-2.1f, 0, 0)));
        Assert.False(trigger.CheckCollider(new Vector3(6.1f, 0, 0)));
        // CheckDistance compares x alone: (5, 100) is 5 along x from the origin, within 5.
        Assert.True(trigger.CheckDistance(Vector3.zero, new Vector3(5, 100, 0), 5f));
        trigger.End();
        // The outline is gone one engine step after End.
        EngineLoop.Step();
        Assert.Empty(Rules.Roots("Line(Clone)"));
    }

    [Fact]
    public void CheckColliderTriggerWithFewerThanElevenNumbersPutsEveryCornerAtTheOrigin()
    {
        SkillInstance skill = Rules.Skill(Rules.Editor().Edtior_Battle);
        CheckColliderTrigger trigger = Box(skill, "Enemy", "(1,2,0,3,4,5,6,7,8,9)", "None");
        trigger.Excute(0f);
        for (int i = 0; i < 5; i++)
        {
            Rules.Near(Vector3.zero, Corner(i));
        }
    }

    [Fact]
    public void CheckColliderTriggerFollowsItsEffectWithTheWholeBox()
    {
        SkillInstance skill = Rules.Skill(Rules.Editor().Edtior_Battle);
        GameObject fire = new GameObject("fire$1");
        fire.transform.position = new Vector3(10, 0, 0);
        skill.InstanceEffect.Add(fire.name, fire);
        // The box follows fire$1, which starts at (10, 0).
        CheckColliderTrigger trigger = Box(skill, "Enemy", "(1,2,0,3,4,5,6,7,8,9,10)", "fire$1");
        trigger.Excute(0f);
        // Corner 0 is the effect's position plus (-3, 4); the centre numbers (1, 2, 0) are not
        // added.
        Rules.Near(new Vector3(7, 4, 0), Corner(0));
        fire.transform.position = new Vector3(20, 0, 0);
        // Moving the effect and running Excute again moves the whole box by the same 10 units.
        trigger.Excute(0.02f);
        Rules.Near(new Vector3(17, 4, 0), Corner(0));
        // Corner 1 is now at x 20 + 5 = 25, and that edge is inclusive.
        Assert.True(trigger.CheckCollider(new Vector3(25, 0, 0)));
    }

    [Theory]
    [InlineData("Enemy", 1)]
    [InlineData("Mine", 0)]
    [InlineData("SelfT", 0)]
    public void CheckColliderTriggerReportsARoleOfItsListInsideTheBoxOnce(string target, int reports)
    {
        Edtior_BattleRole role = Rules.Editor().Edtior_Battle;
        Edtior_BattleRole enemy = Rules.Copy(role, 0, 0);
        // The enemy list holds a role at the origin and one at x 30; the self list gets one at x
        // -30.
        SkillInstance skill = Rules.Skill(role, enemy, Rules.Copy(role, 30, 0));
        skill.selfList.Add(Rules.Copy(role, -30, 0));
        int dispatched = 0;
        skill.AddEvent(InternalEvent.Collider, () => dispatched++);
        // A zero centre and unit offsets make a box from x -1 to 1 around the origin.
        CheckColliderTrigger trigger = Box(skill, target, "(0,0,0,1,1,1,1,1,1,1,1)", "None");
        trigger.Excute(0f);
        // A second Excute does not report the same role again.
        trigger.Excute(0.02f);
        Assert.Equal(reports, dispatched);
        Assert.Equal(reports, skill.colliderList.Count);
        if (reports > 0)
        {
            ColliderDataEditor data = skill.colliderList[0];
            Assert.Same(enemy, data.colliderRole);
            // The record names the range that caught the role.
            Assert.Equal("Collider", data.checkRange);
        }
    }
}
