/*
 * Tests the skill editor's panels. These are: restoring each trigger kind from its saved operation
 * string, scrubbing recorded animations, the effect palette and weapons, the collider panel's area
 * strings, and writing a whole skill to text and loading it back. Every test starts a fresh
 * skill-editor scene through Rules.Editor. Unreadable numbers in saved strings are expected to
 * come back as 0. Area offsets follow one sign rule: for a centre c, press point p and release
 * point r, x1 = c.x - p.x, y1 = p.y - c.y, x2 = r.x - c.x and y3 = c.y - r.y.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class RulesSkillEditor
{
    [Fact]
    public void StraightWindowLoadOperationStrRestoresTimeSpeedActivityAndArea()
    {
        StraightWindow window = Rules.Editor().straightWindow;
        // Only the 0.2 start time, the 0.3 speed, the EventOp activity, the All and Distance flags
        // and the trailing area are checked from this line.
        string line = "StraightAttackTrg+0.2|p+0.3+Spear+false*(EventOp,Boom)*(All,None,Distance)+(1,2,3,4,5,6,7,8)";
        window.LoadOperationStr(0f, line);
        // The area record is cleared before it is added again.
        window.LoadOperationStr(0f, line);
        Assert.Equal(0.2f, window.time);
        Assert.Equal("0.3", window.straighSpeed.text);
        // EventOp sets isEvent.
        Assert.True(window.colliderDATA.isEvent && window.colliderDATA.isAll && window.colliderDATA.isDistance);
        Assert.Equal("(1,2,3,4,5,6,7,8)", window.recordData["Collider"]);
        // "late" is unreadable, so the time falls to 0; Run sets isRun, and an empty area is
        // stored as an empty string.
        window.LoadOperationStr(0f, "StraightAttackTrg+late|p+0.3+Spear+false*(Run,)*(None,None,None)+");
        Assert.Equal(0f, window.time);
        Assert.True(window.colliderDATA.isRun);
        Assert.Equal(string.Empty, window.recordData["Collider"]);
    }

    /// <summary>
    /// An empty string leaves idle playing at speed 1; a missing speed defaults to 1, and an
    /// unreadable one becomes 0.
    /// </summary>
    [Theory]
    [InlineData("attack_1+2", "attack_1", 2f, 0.2f)]
    [InlineData("attack_1", "attack_1", 1f, 0.1f)]
    [InlineData("attack_1+fast", "attack_1", 0f, 0f)]
    [InlineData("", "idle", 1f, 0f)]
    public void AnimationWindowLoadOperationStrPlaysTheAnimationAtItsSpeedAndScrubsAtIt(string operation, string name, float speed, float scrubbed)
    {
        SkillEditor editor = Rules.Editor();
        DragonBones.Animation animation = editor.Edtior_Battle.armatureComponent.animation;
        // The animation is loaded to start at 0.2.
        editor.animationWindow.LoadOperationStr(0.2f, operation);
        DragonBones.AnimationState state = animation.lastAnimationState;
        Assert.Equal(name, state.name);
        Assert.Equal(speed, state.timeScale);
        // 0.1 s past the start poses the loaded animation at 0.1 s times its speed; with none loaded nothing moves.
        editor.animationWindow.MoveTimeValues(0.3f);
        Assert.Equal(name, animation.lastAnimationState.name);
        // For attack_1+2 that is 0.1 * 2 = 0.2; for attack_1 it is 0.1 * 1 = 0.1.
        Assert.Equal(scrubbed, animation.lastAnimationState.currentTime - state.currentTime, 3);
    }

    [Theory]
    [InlineData("刀剑", "knife_attack_1,knife_skill_1,knife_attack_skill_2,knife_shield_attack_1")]
    [InlineData("盾", "shield_attack_1,knife_shield_attack_1")]
    [InlineData("-", "knife_attack_1,knife_skill_1,knife_attack_skill_2,shield_attack_1,knife_shield_attack_1,knife_idle")]
    public void AnimationSortListsTheWeaponsAttacksAndSkills(string sort, string expected)
    {
        AnimationWindow window = Rules.Editor().animationWindow;
        window.Init(new List<string> { "knife_attack_1", "knife_skill_1", "knife_attack_skill_2", "shield_attack_1", "knife_shield_attack_1", "knife_idle" });
        // The sort option is chosen by its text, not by a fixed index.
        window.AnimationSort(window.animationSort.options.FindIndex(option => option.text == sort));
        // Of these six names, the first option keeps those with knife and attack or skill, the
        // second keeps those with shield, and "-" keeps all six in their given order.
        Assert.Equal(expected, string.Join(",", window.animationDro.options.Select(option => option.text)));
    }

    [Fact]
    public void MoveTimeValuesPosesTheLatestStartedAnimationAtItsScaledTime()
    {
        SkillEditor editor = Rules.Editor();
        AnimationWindow window = editor.animationWindow;
        DragonBones.Animation animation = editor.Edtior_Battle.armatureComponent.animation;
        window.Init(new List<string> { "attack_1" });
        window.playSpeed.text = "2";
        editor.moveSlider.value = 0.2f;
        // attack_1 (0.5 s) from 0.2 at speed 2, knife_skill_1 (1 s) from 1.
        window.SpeedBtnClik();
        window.AddRecordPlay("knife_skill_1", 1f, 1f);
        // Before any recorded start, the current animation is left playing.
        window.MoveTimeValues(0.1f);
        Assert.True(animation.lastAnimationState.isPlaying);
        // This is (0.3 - 0.2) * 2 = 0.2 s into attack_1, and it stays paused there.
        window.MoveTimeValues(0.3f);
        DragonBones.AnimationState posed = animation.lastAnimationState;
        Assert.Equal("attack_1", posed.name);
        Assert.Equal(0.2f, posed.currentTime, 3);
        Assert.False(posed.isPlaying);
        window.MoveTimeValues(0.6f);
        // Past the end of attack_1 and before knife_skill_1 starts, the posed state is kept rather
        // than replaced.
        Assert.Same(posed, animation.lastAnimationState);
        window.MoveTimeValues(1.1f);
        Assert.Equal("knife_skill_1", animation.lastAnimationState.name);
        Assert.Equal(0.2f, animation.lastAnimationState.currentTime, 3);
    }

    [Fact]
    public void MoveTimeValuesPosesTheLatestStartedAnimationWhateverTheOrderTheyWereRecordedIn()
    {
        SkillEditor editor = Rules.Editor();
        editor.animationWindow.AddRecordPlay("knife_skill_1", 1f, 1f);
        editor.animationWindow.AddRecordPlay("attack_1", 0.2f, 1f);
        // At 1.1 the animation started at 1 wins over the one started at 0.2, though it was
        // recorded first.
        editor.animationWindow.MoveTimeValues(1.1f);
        Assert.Equal("knife_skill_1", editor.Edtior_Battle.armatureComponent.animation.lastAnimationState.name);
    }

    [Fact]
    public void EffectWindowLoadOperationStrPlacesTheEffectAtTheRoleMinusItsOffset()
    {
        SkillEditor editor = Rules.Editor();
        // With the role at (-2, -1), an x offset of -1 and the unreadable "b" read as 0 place the
        // effect at (-2 - (-1), -1 - 0) = (-1, -1).
        editor.effectWindow.LoadOperationStr(0.3f, "fire$1+-1+b+0+5+30+2");
        ShowTemp placed = Assert.Single(editor.effectWindow.showTemps);
        Rules.Near(new Vector3(-1, -1, 0), placed.transform.position);
        Assert.Equal(0.3f, placed.time);
        // The fifth part, the scale, is skipped.
        Assert.Equal(new[] { 1f, 30f, 2f }, new[] { placed.ScaleF, placed.RotationZ, placed.PlaySpeed });
        // Written back, the unreadable "b" becomes 0 and the skipped scale becomes 1.
        Assert.Equal("EffectTrg+0.3|fire$1+-1+0+0+1+30+2+1", placed.GetOperationStr());
        // Shown in the panel, its end time is at its own speed, not the panel's last one.
        editor.effectWindow.gameObject.SetActive(true);
        EngineLoop.Step();
        // The end time is the start plus the effect's total time over its own speed of 2, written
        // to three decimals.
        Assert.Equal("结束时间:" + (0.3f + placed.TotleTime / 2).ToString("f3"), editor.effectWindow.endTime.text);
    }

    [Fact]
    public void APaletteEntryOfParticlesOnlyIsHiddenAndShown()
    {
        // fire is a palette entry made of particles only.
        EffectTemp entry = Rules.Editor().effectTemps.Find(e => e.prefabs.name == "fire");
        entry.Hide();
        Assert.False(entry.image.enabled);
        entry.Show();
        Assert.True(entry.image.enabled);
    }

    [Fact]
    public void AWeaponWithoutAnArmatureLeavesTheCastersSkin()
    {
        SkillEditor editor = Rules.Editor();
        WeaponTemp weapon = UnityEngine.Object.Instantiate(editor.weaponTempPre, editor.weaponContent);
        weapon.Init(editor, new GameObject("bare"));
        weapon.OnPointerDown(null);
        Assert.Equal(string.Empty, editor.Edtior_Battle.armatureComponent.armature.skin.name);
    }

    private static ColliderWindow Panel(SkillEditor editor, float x, float y)
    {
        ColliderWindow window = editor.colliderWindow;
        window.gameObject.SetActive(true);
        // flowTarget is set only after the panel has been activated and stepped once; the new
        // instance is the effect the area is placed around.
        EngineLoop.Step();
        window.flowTarget = UnityEngine.Object.Instantiate(editor.effectWindow.prefabsShowTemp, editor.transform);
        window.flowTarget.transform.position = new Vector3(x, y, 0);
        return window;
    }

    private static void Outline(params Vector3[] corners)
    {
        LineRenderer line = Assert.Single(Rules.Roots("lineBar(Clone)")).GetComponent<LineRenderer>();
        // The outline must have exactly as many points as corners given.
        Assert.Equal(corners.Length, line.positionCount);
        for (int i = 0; i < corners.Length; i++)
        {
            Rules.Near(corners[i], line.GetPosition(i));
        }
    }

    /// <summary>
    /// A non-number becomes 0. With fewer than eight numbers every corner sits at the world origin,
    /// so around an effect at (2, 3) the offsets are x1 = 2 - 0 = 2, y1 = 0 - 3 = -3, x2 = 0 - 2 =
    /// -2 and y3 = 3 - 0 = 3.
    /// </summary>
    [Theory]
    [InlineData("(1,1,2,1,2,2,1,2)", "(1,1,2,1,2,2,1,2)")]
    [InlineData("(a,1,2,1,2,2,1,2)", "(0,1,2,1,2,2,1,2)")]
    [InlineData("(1,1,2)", "(2,-3,-2,-3,-2,3,2,3)")]
    public void ColliderWindowAreaStringRoundTripsAroundTheFollowedEffect(string area, string saved)
    {
        ColliderWindow window = Panel(Rules.Editor(), 2, 3);
        window.ParsePos(area);
        Assert.Equal(saved, window.BornColliderStr());
    }

    [Fact]
    public void ColliderWindowAreaIsPlacedAndMeasuredAroundTheCharacterWithoutAFollowedEffect()
    {
        ColliderWindow window = Panel(Rules.Editor(), 2, 3);
        // With no followed effect, the area is placed around the character.
        window.flowTarget = null;
        // Corner 0 is (-2 - 1, -1 + 1) = (-3, 0), corner 1 is (-2 + 2, -1 + 1) = (0, 0), corner 2
        // is (-2 + 2, -1 - 2) = (0, -3) and corner 3 is (-2 - 1, -1 - 2) = (-3, -3).
        window.LoadOperationStr(0f, "(1,1,2,1,2,2,1,2)");
        // The character stands at (-2,-1).
        Outline(new Vector3(-3, 0, 0), new Vector3(0, 0, 0), new Vector3(0, -3, 0), new Vector3(-3, -3, 0), new Vector3(-3, 0, 0));
        Assert.Equal("(1,1,2,1,2,2,1,2)", window.BornColliderStr());
    }

    [Fact]
    public void ColliderWindowAreaDrawnUpLeftAndOffTheEffectReloadsWhereItWasDrawn()
    {
        SkillEditor editor = Rules.Editor();
        ColliderWindow window = Panel(editor, 0, 0);
        // Pressed at (1,1), dragged to (0,2).
        foreach (string line in new[] { "enter Canvas", "mouse 1068 648", "button 0 down", "mouse 960 756", "button 0 up" })
        {
            // Each input line goes to the host of the scene that Rules.Editor started.
            Rules.Host.Run(line);
        }
        Outline(new Vector3(1, 1, 0), new Vector3(0, 1, 0), new Vector3(0, 2, 0), new Vector3(1, 2, 0), new Vector3(1, 1, 0));
        string area = window.BornColliderStr();
        // With the effect at (0, 0): x1 = 0 - 1 = -1, y1 = 1 - 0 = 1, x2 = 0 - 0 = 0 and y3 = 0 -
        // 2 = -2.
        Assert.Equal("(-1,1,0,1,0,-2,-1,-2)", area);
        window.LoadOperationStr(0f, area);
        // Reloading the saved string redraws the same outline.
        Outline(new Vector3(1, 1, 0), new Vector3(0, 1, 0), new Vector3(0, 2, 0), new Vector3(1, 2, 0), new Vector3(1, 1, 0));
    }

    /// <summary>
    /// Four triggers of three kinds, written and read back in this order; two of them are EventTrg
    /// lines.
    /// </summary>
    private static readonly string[] Triggers =
    {
        "AnimationTrg+0|attack_1+1",
        "EventTrg+0|None+CustomEvent*(Boom,1)",
        "CheckColliderTrg+0.4|Enemy+(None,Collider,None)+(2,-1,0,1,1,1,1,1,1,1,1)+None",
        "EventTrg+0.5|DragonEvent+None",
    };

    [Fact]
    public void SkillTextWrittenByBornOperationStrIsRestoredByLoadSkillItemUI()
    {
        SkillEditor editor = Rules.Editor();
        editor.AddRecordItem("TotleTime", "技能总时间:2.5", "2.5");
        editor.AddRecordItem("HitEffect", "受击特效:hit", "hit");
        foreach (string trigger in Triggers)
        {
            editor.AddRecordItem("Trigger", trigger, trigger);
        }
        // Writing the skill empties the records.
        editor.BornOperationStr("skill_x");
        Assert.Empty(editor.recordDic);
        SkillItemUI item = editor.GetSkillItemUI("skill_x");
        // The text nests the records under the skill name in braces, with the triggers in their
        // own braces in the order they were added.
        Assert.Equal("skill_x:{\nTotleTime:2.5\nHitEffect:hit\nTrigger:\n{\n" + string.Join("\n", Triggers) + "\n}\n}", item.OperationStr);
        editor.LoadSkillItemUI(item);
        Assert.Equal("2.5", Assert.Single(editor.recordDic["TotleTime"]).recordOperation);
        Assert.Equal("hit", Assert.Single(editor.recordDic["HitEffect"]).recordOperation);
        Assert.Equal(Triggers, editor.recordDic["Trigger"].Select(record => record.recordOperation));
        // With two EventTrg entries among the triggers, the event count label shows 2.
        Assert.Equal("事件数目:2", editor.eventCount.text);
        Assert.Equal("skill_x", editor.editorWindow.inputName.text);
    }

    [Fact]
    public void BornOperationStrOfAnExistingSkillNameRewritesItsItem()
    {
        SkillEditor editor = Rules.Editor();
        editor.AddRecordItem("TotleTime", "技能总时间:2", "2");
        editor.BornOperationStr("skill_x");
        editor.AddRecordItem("TotleTime", "技能总时间:1", "1");
        editor.BornOperationStr("skill_x");
        // A second write under the same name replaces the item's text instead of adding an item.
        Assert.Equal(1, editor.skillContent.childCount);
        Assert.StartsWith("skill_x:{\nTotleTime:1\n", editor.GetSkillItemUI("skill_x").OperationStr);
    }

    [Fact]
    public void LoadSkillItemUIReadsAnUnreadableTotalTimeAsZero()
    {
        SkillEditor editor = Rules.Editor();
        // "later" is unreadable, and the trigger block is empty.
        editor.AddSkillUI("skill_y", "skill_y:{\nTotleTime:later\nHitEffect:hit\nTrigger:\n{\n}\n}");
        editor.LoadSkillItemUI(editor.GetSkillItemUI("skill_y"));
        Assert.Equal("0", Assert.Single(editor.recordDic["TotleTime"]).recordOperation);
        // An empty trigger block leaves no Trigger records.
        Assert.False(editor.recordDic.ContainsKey("Trigger"));
    }
}
