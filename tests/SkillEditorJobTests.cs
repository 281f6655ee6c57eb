/*
 * Drives the skill editor end to end through the example host, using text commands such as choose,
 * click, type, toggle, slide, mouse, press, release, key and wait. Each test opens a fresh copy of
 * the "skill-editor" scene with Scene.Start, sends its commands through Host.Run or Act, and then
 * reads the SkillEditor on "Canvas". Results are checked through the editor's own outputs: the
 * operation strings from BornOperationInDir, the record texts and the saved skill file.
 * PlaceEffect and PlacedName set up and name the placed fire effect that several jobs need.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// One test a job of the skill editor, acting through the example host as a user would.
public class SkillEditorJobTests
{
    private static SkillEditor Editor
    {
        // Looked up again on each access, so it follows the scene the latest start opened.
        get { return Scene.Get<SkillEditor>("Canvas"); }
    }

    private static string[] Records()
    {
        // Texts of the RecordItem children under recordContent, in hierarchy order.
        return Editor.recordContent.GetComponentsInChildren<RecordItem>().Select(r => r.tipText.text).ToArray();
    }

    private static string Operation(string sign)
    {
        // The operation string the editor builds for a key such as "TotleTime" or "Trigger".
        return Editor.BornOperationInDir(sign);
    }

    // A character chosen, edit mode on, and a fire effect dragged from the palette to screen (1200, 540).
    private static Host PlaceEffect()
    {
        Host host = Scene.Start("skill-editor");
        host.Act("choose characterDrodown role_a\nclick editorBtn\nclick editorWindow/effectBtn\nmouse 1200 540\npress effectItem(Clone)/fire(Clone)\nrelease effectItem(Clone)/fire(Clone)");
        return host;
    }

    private static string PlacedName
    {
        // The name the editor gave the placed effect, which the recorded triggers refer to.
        get { return Scene.Get<ShowTemp>("ShowTemp(Clone)").prefabsName; }
    }

    [Fact]
    public void StartListsSkillFilesPalettesAndCharacters()
    {
        Scene.Start("skill-editor");
        // The character names are sorted before comparing, so only their members are checked, "-"
        // included, not their order.
        Assert.Contains("sample.txt", Scene.Get<Dropdown>("skillDataDrodown").options.Select(o => o.text));
        Assert.Equal(new[] { "-", "role_a", "role_b" }, Scene.Get<Dropdown>("characterDrodown").options.Select(o => o.text).OrderBy(t => t));
        Assert.Equal(5, Editor.effectTemps.Count);
        Assert.Contains(Editor.effectTemps, e => e.prefabs.name == "fire");
        Assert.Equal(1, Editor.weaponContent.childCount);
        Assert.NotNull(Editor.weaponContent.GetChild(0).GetComponent<WeaponTemp>());
    }

    [Fact]
    public void ChoosingACharacterSpawnsCasterAndTarget()
    {
        Host host = Scene.Start("skill-editor");
        host.Run("choose characterDrodown role_b");
        // role_b's caster spawns at (-2,-1,0) and is both the executing role and the only self,
        // with one enemy at (2,-1,0). The skill name input is filled with "skill_role_b".
        Assert.Equal("role_b(Clone)", Editor.Edtior_Battle.name);
        Assert.Equal(new Vector3(-2, -1, 0), Editor.Edtior_Battle.transform.position);
        Assert.Same(Editor.Edtior_Battle, Editor.skillInstance.excuteBattle);
        Assert.Same(Editor.Edtior_Battle, Editor.skillInstance.selfList.Single());
        Assert.Equal(new Vector3(2, -1, 0), Editor.skillInstance.enemyList.Single().transform.position);
        Assert.Equal("skill_role_b", Scene.Get<InputField>("skillNameInput").text);
    }

    [Fact]
    public void EditModeSetsTheTotalTime()
    {
        Host host = Scene.Start("skill-editor");
        // A total time of 2 sets the slider's maxValue and is written with three decimals in both
        // the operation string and the record.
        host.Act("click editorBtn\ntype editorWindow/totleTime 2\nclick editorWindow/timeBtn");
        Assert.True(Editor.editorWindow.gameObject.activeSelf);
        Assert.Equal(2f, Editor.moveSlider.maxValue);
        Assert.Equal("2.000", Operation("TotleTime"));
        Assert.Equal(new[] { "技能总时间:2.000" }, Records());
    }

    [Fact]
    public void AnimationTriggerIsRecordedAndScrubbed()
    {
        Host host = Scene.Start("skill-editor");
        // The 刀剑 sort narrows the animation list to three knife animations, with knife_attack_1
        // first.
        host.Act("choose characterDrodown role_a\nclick editorBtn\nclick editorWindow/aniamtionBtn\nchoose animationWindow/animationSort 刀剑");
        Assert.Equal(new[] { "knife_attack_1", "knife_skill_1", "knife_shield_attack_1" }, Editor.animationWindow.animationDro.options.Select(o => o.text));
        // Confirming records the first animation at time 0 with speed 1. Sliding to 0.3 then
        // scrubs the caster to 0.3 s and leaves the animation paused.
        host.Act("click animationWindow/speedBtn\nclick animationWindow/sureBtn\nslide moveSlider 0.3");
        Assert.Equal("AnimationTrg+0|knife_attack_1+1\n", Operation("Trigger"));
        DragonBones.AnimationState state = Editor.Edtior_Battle.armatureComponent.animation.lastAnimationState;
        Assert.Equal("knife_attack_1", state.name);
        Assert.Equal(0.3f, state.currentTime, 3);
        Assert.False(state.isPlaying);
    }

    [Fact]
    public void EffectIsPlacedAdjustedTestPlayedConfirmedAndScrubbed()
    {
        Host host = PlaceEffect();
        ShowTemp placed = Scene.Get<ShowTemp>("ShowTemp(Clone)");
        // Screen point (1200,540) maps to world point (2.22,0,0).
        Assert.Equal(new Vector3(2.22f, 0, 0), placed.transform.position, new VectorComparer());
        // Test play spawns the effect at the placed spot with the typed scale of 2 and hides the
        // placeholder, which shows again once the 1.1 s wait has ended the skill.
        host.Act("type effectWindow/scaleInput 2\nclick effectWindow/scaleBtn\nclick effectWindow/testClickBtn");
        GameObject spawned = Editor.skillInstance.InstanceEffect[placed.prefabsName];
        Assert.Equal(placed.transform.position, spawned.transform.position);
        Assert.Equal(2f, spawned.transform.localScale.x);
        Assert.False(placed.gameObject.activeSelf);
        host.Run("wait 1.1");
        Assert.False(Editor.skillInstance.isStart);
        Assert.True(placed.gameObject.activeSelf);
        host.Act("click effectWindow/sureBtn\nslide moveSlider 0.5");
        // The recorded offset, -4.22, is the caster's x of -2 minus the effect's x of 2.22. The
        // effect's time is the slider's 0.5.
        Assert.StartsWith("EffectTrg+0|" + placed.prefabsName + "+-4.22", Operation("Trigger"));
        Assert.Contains("+2+1+1+1\n", Operation("Trigger"));
        Assert.Equal(0.5f, placed.time);
        // Tested again once confirmed: the effect's record and the effect itself send one trigger.
        host.Act("click effectWindow/testClickBtn");
        // Half a second in, exactly one fire instance exists, and 0.6 s later the skill has ended.
        host.Run("wait 0.5");
        Assert.Single(Rules.Roots("fire(Clone)"));
        host.Run("wait 0.6");
        Assert.False(Editor.skillInstance.isStart);
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void EffectPanelSpeedAndDeleteWithNoEffectSelectedDoNothing()
    {
        Host host = Scene.Start("skill-editor");
        // Pressing speedBtn and DeleteBtn with no effect selected must log no exception.
        host.Act("choose characterDrodown role_a\nclick editorBtn\nclick editorWindow/effectBtn\ntype effectWindow/speedInput 2\nclick effectWindow/speedBtn\nclick effectWindow/DeleteBtn");
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void HitEffectIsPickedFromAPlacedEffect()
    {
        Host host = PlaceEffect();
        // Clicking the placed effect in hit mode picks its prefab name, "fire", as the hit effect
        // and records it.
        host.Act("click editorWindow/hitBtn\nclick ShowTemp(Clone)\nclick hitWindow/sureBtn");
        Assert.Equal("fire", Editor.hitEffectStr);
        Assert.Equal(new[] { "受击特效:fire" }, Records());
    }

    [Fact]
    public void ColliderPanelDrawsMovesStoresClearsAndCancels()
    {
        Host host = Scene.Start("skill-editor");
        // Dragging from screen (1000,600) to (1300,400) draws the area as a LineRenderer of five
        // points.
        host.Act("choose characterDrodown role_a\nclick editorBtn\nclick editorWindow/checkBtn\nclick straightWindow/checkBtnCick\nenter Canvas\nmouse 1000 600\nbutton 0 down\nmouse 1300 400\nbutton 0 up");
        LineRenderer line = Scene.Get<LineRenderer>("lineBar(Clone)");
        Assert.Equal(5, line.positionCount);
        Assert.Equal(new Vector3(3.148f, -1.296f, 0), line.GetPosition(2), new VectorComparer());
        // In edit mode, dragging the first corner point to (900,650) moves line point 0, and the
        // edit button's text changes to "取消".
        host.Act("click colliderWindow/recEditorBtn\npress Canvas/ColliderPoint(Clone)#1\nmouse 900 650\nrelease Canvas/ColliderPoint(Clone)#1");
        Assert.Equal("取消", Scene.Get<Text>("recEditorBtn/Text").text);
        Assert.Equal(new Vector3(-0.556f, 1.019f, 0), line.GetPosition(0), new VectorComparer());
        host.Act("toggle colliderWindow/isAll on\nclick colliderWindow/sureBtn");
        // The stored Collider entry is read back as eight invariant-culture floats, with isAll
        // kept alongside it. Confirming closes the panel.
        float[] area = Editor.straightWindow.recordData["Collider"].Trim('(', ')').Split(',').Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray();
        Assert.Equal(new[] { -1.444f, 2.019f, 5.148f, 1.556f, 5.148f, 0.296f, -2.370f, 0.296f }, area, new FloatComparer());
        Assert.True(Editor.straightWindow.colliderDATA.isAll);
        Assert.False(Editor.colliderWindow.gameObject.activeSelf);
        // Reopening with isDistance on and then clearing empties the line and turns isDistance
        // off. Cancel then closes the panel.
        host.Act("click straightWindow/checkBtnCick\ntoggle colliderWindow/isDistance on\nmouse 1000 600\nbutton 0 down\nbutton 0 up\nclick colliderWindow/recClearBtn");
        Assert.Equal(0, line.positionCount);
        Assert.False(Editor.colliderWindow.isDistance.isOn);
        host.Run("click colliderWindow/cancleBtn");
        Assert.False(Editor.colliderWindow.gameObject.activeSelf);
    }

    [Fact]
    public void StraightAttackIsRecordedForThePlacedEffectAndLoadsBackAsSaved()
    {
        Host host = PlaceEffect();
        host.Act("click editorWindow/checkBtn\nclick ShowTemp(Clone)\ntype straightWindow/straighSpeed 0.3\ntoggle straightWindow/isDestory on\ntoggle straightWindow/isPointEnemy on\nclick straightWindow/sureClick");
        // The saved string holds the effect name, speed 0.3, Destory mode, isPointEnemy true, the
        // run operation and an empty area. LoadOperationStr followed by BornOperationStr must give
        // back both this string and a variant with an event operation and an area.
        string saved = "StraightAttackTrg+0|" + PlacedName + "+0.3+Destory+true*(Run,)*(None,Collider,None)+";
        Assert.Equal(saved + "\n", Operation("Trigger"));
        foreach (string line in new[] { saved, saved.Replace("(Run,)", "(EventOp,Boom)") + "(1,1,1,1,1,1,1,1)" })
        {
            Editor.straightWindow.LoadOperationStr(0f, line);
            Assert.Equal(line, Editor.straightWindow.BornOperationStr());
        }
    }

    [Fact]
    public void MeleeIsRecorded()
    {
        Host host = Scene.Start("skill-editor");
        host.Act("click editorBtn\nclick editorWindow/closeBtn\nclick closeBattleWindow/sureBtn");
        // Confirming the melee window unchanged records the "Attack" event operation with an empty
        // area.
        Assert.Equal("CloseBattleTrg+0|(EventOp,Attack)*(None,None,Distance)+\n", Operation("Trigger"));
    }

    [Fact]
    public void CurveAttackIsRecordedForThePlacedEffect()
    {
        Host host = PlaceEffect();
        host.Act("click editorWindow/curverBtn\nclick ShowTemp(Clone)\ntype curveAttackWindow/speedText 1\ntype curveAttackWindow/heightText 2\ntoggle curveAttackWindow/isDestory on\nclick curveAttackWindow/sureBtn");
        // The typed speed 1 and height 2 are recorded after the effect name, with Destory mode and
        // an event operation that has no event name.
        Assert.Equal("CurverTrg+0|" + PlacedName + "+1+2+Destory*(EventOp,)*(None,None,None)+\n", Operation("Trigger"));
        // The curve window's check button then hands the clicked placed effect to the collider
        // window as its flowTarget.
        host.Act("click curveAttackWindow/check\nclick ShowTemp(Clone)");
        Assert.Same(Scene.Get<ShowTemp>("ShowTemp(Clone)"), Editor.colliderWindow.flowTarget);
    }

    [Fact]
    public void SummonIsRecordedForThePlacedEffect()
    {
        Host host = PlaceEffect();
        host.Act("click editorWindow/summoneBtn\nclick ShowTemp(Clone)\nclick summonWindow/sureBtn");
        Assert.Equal("SummoneTrg+0|" + PlacedName + "*(EventOp,)*(None,None,None)+\n", Operation("Trigger"));
    }

    [Fact]
    public void EventTriggerIsRecordedWithItsTimedEvents()
    {
        Host host = Scene.Start("skill-editor");
        // With both toggles on, adding "Boom" at slider time 0.5 records it as "(Boom,0.5)" after
        // both event kinds.
        host.Act("click editorBtn\nclick editorWindow/evenBtn\ntoggle eventWindow/dragonT on\ntoggle eventWindow/customT on\ntype eventWindow/custonEventInput Boom\nslide moveSlider 0.5\nclick eventWindow/addBtn\nclick eventWindow/sureBtn");
        Assert.Equal("EventTrg+0|DragonEvent+CustomEvent*(Boom,0.5)\n", Operation("Trigger"));
        Assert.Equal(new[] { "事件(Boom,0.5)" }, Records());
    }

    [Fact]
    public void RecordsAreSelectedAndDeleted()
    {
        Host host = Scene.Start("skill-editor");
        // This makes two records, total time and then melee. Selecting the second and then the
        // first leaves only the first one red. Deleting the first record clears TotleTime and
        // leaves one record.
        host.Act("click editorBtn\nclick editorWindow/timeBtn\nclick editorWindow/closeBtn\nclick closeBattleWindow/sureBtn\nclick RecordItem(Clone)#2/clickButton\nclick RecordItem(Clone)#1/clickButton");
        RecordItem[] items = Editor.recordContent.GetComponentsInChildren<RecordItem>();
        Assert.Equal(Color.red, items[0].tipText.color);
        Assert.Equal(Color.white, items[1].tipText.color);
        host.Run("click RecordItem(Clone)#1/deleteButton");
        Assert.Equal(string.Empty, Operation("TotleTime"));
        Assert.Single(Records());
    }

    [Fact]
    public void BuildPutsTheSkillIntoTheSkillList()
    {
        Host host = Scene.Start("skill-editor");
        // Building the skill as skill_c wraps its fields into one text block, empty ones included.
        // It then adds a list item, clears the records and closes the edit window.
        host.Act("click editorBtn\nclick editorWindow/closeBtn\nclick closeBattleWindow/sureBtn\ntype editorWindow/inputName skill_c\nclick editorWindow/sureBtn");
        SkillItemUI item = Scene.Get<SkillItemUI>("SkillItemUI(Clone)");
        Assert.Equal("skill_c", item.tipText.text);
        Assert.Equal("skill_c:{\nTotleTime:\nHitEffect:\nTrigger:\n{\nCloseBattleTrg+0|(EventOp,Attack)*(None,None,Distance)+\n}\n}", item.OperationStr);
        Assert.Empty(Records());
        Assert.False(Editor.editorWindow.gameObject.activeSelf);
    }

    [Fact]
    public void SkillLoadsBackFromTheListAndIsDeleted()
    {
        Host host = Scene.Start("skill-editor");
        // Loading the sample file's second skill fills the records from its three entries and
        // marks its list item red. Deleting it leaves only skill_a.
        host.Act("choose characterDrodown role_a\nchoose skillDataDrodown sample.txt\nclick SkillItemUI(Clone)#2/clickButton");
        Assert.Equal(new[] { "技能总时间:1", "受击特效:hit", "AnimationTrg+0|scourge_attack_2+1" }, Records());
        Assert.Equal(Color.red, Scene.Get<SkillItemUI>("SkillItemUI(Clone)#2").tipText.color);
        host.Run("click SkillItemUI(Clone)#2/deleteButton");
        Assert.Equal(new[] { "skill_a" }, Editor.skillContent.GetComponentsInChildren<SkillItemUI>().Select(s => s.tipText.text));
        Assert.Null(Editor.GetSkillItemUI("skill_b"));
    }

    [Fact]
    public void PlayingTheSampleSkillRunsEveryTrigger()
    {
        Host host = Scene.Start("skill-editor");
        // Playing the first sample skill: at 0.1 s attack_1 is running. By 0.6 s colliders exist,
        // three effects are live, fire$1 is hidden, blade$2 has passed x = -1, and no hit at y =
        // -0.5 exists yet. After 2 s more the skill has ended, its effects are gone and four hits
        // remain: three at (2,0,0) and one at (2,-0.5,0).
        host.Act("choose characterDrodown role_a\nchoose skillDataDrodown sample.txt\nclick SkillItemUI(Clone)#1/clickButton\nclick playBtn\nwait 0.1");
        Assert.Equal("attack_1", Editor.Edtior_Battle.armatureComponent.animation.lastAnimationState.name);
        host.Run("wait 0.5");
        Assert.NotEmpty(Editor.skillInstance.colliderList);
        Assert.Equal(3, Editor.skillInstance.InstanceEffect.Count);
        Assert.False(Editor.skillInstance.InstanceEffect["fire$1"].activeSelf);
        Assert.True(Editor.skillInstance.InstanceEffect["blade$2"].transform.position.x > -1);
        Assert.DoesNotContain(Hits(), h => h.y == -0.5f);
        host.Run("wait 2");
        Assert.False(Editor.skillInstance.isStart);
        Assert.Empty(Editor.skillInstance.InstanceEffect);
        Vector3[] hits = Hits();
        Assert.Equal(4, hits.Length);
        Assert.Equal(3, hits.Count(h => h == new Vector3(2, 0, 0)));
        Assert.Contains(new Vector3(2, -0.5f, 0), hits);
        Assert.Empty(EngineLoop.exceptions);
    }

    private static Vector3[] Hits()
    {
        // Positions of the root objects named "hit(Clone)" that Rules.Roots returns.
        return Rules.Roots("hit(Clone)").Select(go => go.transform.position).ToArray();
    }

    [Fact]
    public void SkillListIsSavedToAFileAndLoadedBack()
    {
        Host host = Scene.Start("skill-editor");
        // Adding skill_c to the two sample skills and pressing buildBtn writes skill_role_a.txt,
        // in which '&' separates the three skills.
        host.Act("choose characterDrodown role_a\nchoose skillDataDrodown sample.txt\nclick editorBtn\ntype editorWindow/inputName skill_c\nclick editorWindow/sureBtn\nclick buildBtn");
        string saved = Path.Combine(Application.dataPath, "Res", "SkillText", "skill_role_a.txt");
        Assert.Equal(3, File.ReadAllText(saved).Split('&').Length);
        // A second host on the same data path reads the file back: deleting one item and pressing
        // loadTextBtn restores all three skills from it.
        host = Host.Start("skill-editor", Application.dataPath, Scene.Output);
        host.Act("choose skillDataDrodown skill_role_a.txt\nclick SkillItemUI(Clone)#1/deleteButton\nclick loadTextBtn");
        Assert.Equal(new[] { "skill_a", "skill_b", "skill_c" }, Editor.skillContent.GetComponentsInChildren<SkillItemUI>().Select(s => s.tipText.text));
    }

    [Fact]
    public void WeaponSkinGoesOnTheCaster()
    {
        Host host = Scene.Start("skill-editor");
        // The sword skin goes on the caster only, and the enemy keeps an empty skin name.
        host.Act("choose characterDrodown role_a\nclick weaponBtn\nclick WeaponTemp(Clone)");
        Assert.Equal("sword", Editor.Edtior_Battle.armatureComponent.armature.skin.name);
        Assert.Equal(string.Empty, Editor.skillInstance.enemyList[0].armatureComponent.armature.skin.name);
    }

    [Fact]
    public void KeysNAndMPlayTestAttacksInHalfASecond()
    {
        Host host = Scene.Start("skill-editor");
        // Key N plays scourge_attack_2 at timeScale 4/3, and it has stopped after the 0.5 s wait.
        // Key M then plays shield_attack_1.
        host.Act("choose characterDrodown role_a\nkey N");
        DragonBones.AnimationState state = Editor.Edtior_Battle.armatureComponent.animation.lastAnimationState;
        Assert.Equal("scourge_attack_2", state.name);
        Assert.Equal(4f / 3f, state.timeScale, 3);
        host.Run("wait 0.5");
        Assert.False(state.isPlaying);
        host.Run("key M");
        Assert.Equal("shield_attack_1", Editor.Edtior_Battle.armatureComponent.animation.lastAnimationState.name);
    }
}
