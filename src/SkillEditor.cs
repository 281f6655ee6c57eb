/*
 * Drives a skill-authoring screen: at start it scans fixed folders for effect, weapon and
 * character prefabs and for saved skill text files, and fills static dictionaries, dropdowns and
 * scroll lists from them. A skill is text with a name header, a TotleTime line, a HitEffect line
 * and a Trigger block of "name+time|data" lines. ParseOperation reads that text into skillOpera,
 * totleT and hitEffectStr, while BornOperationStr and TestPlay rebuild it from the record items
 * kept in recordDic by sign. Selecting a skill turns its lines back into records and window state,
 * playing hands the parsed lines to skillInstance, and BuildBtnClick saves all listed skills into
 * one file.
 */
using DragonBones;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SkillEditor : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    /// <summary>
    /// These are static, so every SkillEditor shares them; the first four map prefab names to
    /// prefabs, and skillDataDic maps skill file names to their full paths.
    /// </summary>
    public static Dictionary<string, GameObject> weaponPrefabsDic = new Dictionary<string, GameObject>();
    public static Dictionary<string, GameObject> effectPrefabs = new Dictionary<string, GameObject>();
    public static Dictionary<string, GameObject> effectPrefabsUI = new Dictionary<string, GameObject>();
    public static Dictionary<string, GameObject> characterDic = new Dictionary<string, GameObject>();
    public static Dictionary<string, string> skillDataDic = new Dictionary<string, string>();
    /// <summary>
    /// The role that skills run on; it must be set before Start, which reads its armature flipX for
    /// skillInstance, and OnCharacterDown replaces it with the newly spawned self copy.
    /// </summary>
    public Edtior_BattleRole Edtior_Battle;
    public GameObject effectItem;
    public ScrollRect scrollRect;
    public RectTransform content;
    public List<EffectTemp> effectTemps;
    public SkillItemUI skillPrefabs;
    public ScrollRect skillRect;
    public RectTransform skillContent;
    [HideInInspector]
    public SkillItemUI currentSelectSkillUI;
    public RecordItem recordItemPrefabs;
    public ScrollRect recordRect;
    public RectTransform recordContent;
    [HideInInspector]
    public RecordItem currentSelectRecordItem;
    public WeaponTemp weaponTempPre;
    public ScrollRect weaponRect;
    public RectTransform weaponContent;
    public Slider moveSlider;
    public Slider showSlider;
    public Button playBtn;
    public Button editorBtn;
    public Button effectBtn;
    public Button weaponBtn;
    public Button buildBtn;
    public Button loadTextBtn;
    public Text eventCount;
    public Text timerText;
    public InputField timeInput;
    public Dropdown characterDrodown;
    public Dropdown skillDataDrodown;
    public InputField skillNameInput;
    public GameObject enemyPos, selfPos;
    /// <summary>
    /// State returned by InitAnimation's Play; EditorBtnClick stops it and TestUpdate reads its
    /// current time for the show slider.
    /// </summary>
    DragonBones.AnimationState animationState;
    List<Edtior_BattleRole> EnemyList = new List<Edtior_BattleRole>();
    List<Edtior_BattleRole> seflList = new List<Edtior_BattleRole>();
    List<SkillItemUI> skillItemUIs = new List<SkillItemUI>();
    List<WeaponTemp> weaponTemps = new List<WeaponTemp>();
    public SkillEditorWindow editorWindow;
    public StraightWindow straightWindow;
    public ColliderWindow colliderWindow;
    public EventWindow eventWindow;
    public SelectHitWindow hitWindow;
    public EffectWindow effectWindow;
    public AnimationWindow animationWindow;
    public CloseBattleWindow closeBattleWindow;
    public CurveAttackWindow curveAttackWindow;
    public SummonWindow summonWindow;
    public SkillInstance skillInstance;
    /// <summary>
    /// The ShowTemp picked in SelectShowTemp; while it is set, moving moveSlider rewrites its time,
    /// and a right click clears it.
    /// </summary>
    ShowTemp selectShowTemp;
    /// <summary>
    /// Record items grouped by sign; this class uses the signs "TotleTime", "HitEffect" and
    /// "Trigger", and BornOperationInDir joins each list in order to rebuild the skill text.
    /// </summary>
    public Dictionary<string, List<RecordItem>> recordDic = new Dictionary<string, List<RecordItem>>();
    public string path = string.Empty;
    public string pathUI = string.Empty;
    public string weaponPath = string.Empty;
    public string characterPath = string.Empty;
    public string playStr = "attack_1";
    public string hitEffectStr = string.Empty;
    string operaStr = string.Empty;
    float testTime;
    /// <summary>
    /// State of the last TestAttack play; TestUpdate times it while it is playing.
    /// </summary>
    DragonBones.AnimationState testAnimation;
    /// <summary>
    /// Total time last parsed by ParseOperation; it is never reset, so text without a TotleTime
    /// line keeps the earlier value.
    /// </summary>
    float totleT;
    /// <summary>
    /// Divisor for TestAttack's target play length: with 2, the test animation is scaled to last 1
    /// / 2 = 0.5 seconds.
    /// </summary>
    int count = 2;
    /// <summary>
    /// Trimmed "name+time|data" lines from the last ParseOperation call, in text order.
    /// </summary>
    List<string> skillOpera = new List<string>();
    string hitEffect = string.Empty;
    /// <summary>
    /// Reset for each loaded skill and shown as the event count.
    /// </summary>
    int eventCountNum;

    public void Start()
    {

        // Skill text folder; the build button lambda captures it, so saves go to the same folder
        // that LoadSkillText scans.
        string textPath = Application.dataPath + "/Res/SkillText";

        path = Application.dataPath + "/ColliderEditor/Effect"; weaponPath = Application.dataPath + "/ColliderEditor/weaponPrefabs"; characterPath = Application.dataPath + "/ColliderEditor/characterPrefabs";

        moveSlider.onValueChanged.AddListener(SliderValueChange);
        playBtn.onClick.AddListener(PlayBtnClick);
        editorBtn.onClick.AddListener(EditorBtnClick);
        effectBtn.onClick.AddListener(EffectBtnClick);
        weaponBtn.onClick.AddListener(WeaponClick);
        timeInput.onValueChanged.AddListener(TimeValuesChange);
        buildBtn.onClick.AddListener(() => BuildBtnClick(textPath));
        // Loads the current option again, because the dropdown reports a change only when its
        // value actually differs.
        loadTextBtn.onClick.AddListener(() => OnSkillDroDown(skillDataDrodown.value));

        characterDrodown.onValueChanged.AddListener(OnCharacterDown);
        skillDataDrodown.onValueChanged.AddListener(OnSkillDroDown);
        // Built before any character is picked, so it needs the Edtior_Battle assigned in the
        // inspector; later picks only swap its excuteBattle.
        skillInstance = new SkillInstance(Edtior_Battle, EnemyList, seflList, Edtior_Battle.armatureComponent.armature.flipX);

        // Skill files are read before AddOptions so the dropdown lists every file name found;
        // effectPrefabs and effectPrefabsUI are both filled from the same folder.
        LoadSkillText(textPath);
        skillDataDrodown.AddOptions(new List<string>(skillDataDic.Keys));
        LoadPrefabs(path, effectPrefabs);
        LoadPrefabs(path, effectPrefabsUI);
        LoadPrefabs(weaponPath, weaponPrefabsDic);
        LoadPrefabs(characterPath, characterDic);
        characterDrodown.AddOptions(new List<string>(characterDic.Keys));
        // The list UIs are built last because they walk the dictionaries filled above.
        InitEffectObject();
        InitWeaponObject();
    }

    /// <summary>
    /// Loads every prefab of the folder by its file name, as an editor tool loads assets.
    /// </summary>
    public void LoadPrefabs(string path, Dictionary<string, GameObject> prefabsDic)
    {
        // Only the folder's top level is scanned, because GetFiles does not recurse by default; a
        // later prefab with the same name overwrites the earlier entry.
        foreach (string file in Directory.GetFiles(path, "*.prefab"))
        {
            // AssetDatabase needs a project-relative path: with dataPath "/p/Assets" and file
            // "/p/Assets/ColliderEditor/Effect/a.prefab", the cut gives
            // "/ColliderEditor/Effect/a.prefab" and the prefix makes
            // "Assets/ColliderEditor/Effect/a.prefab".
            GameObject prefabs = UnityEditor.AssetDatabase.LoadAssetAtPath<GameObject>("Assets" + file.Substring(Application.dataPath.Length));
            prefabsDic[prefabs.name] = prefabs;
        }
    }

    /// <summary>
    /// Writes the skill list into one file, the skills joined by '&amp;' as OnSkillDroDown reads them.
    /// </summary>
    public void BuildBtnClick(string textPath)
    {
        List<string> skillTexts = new List<string>();
        for (int i = 0; i < skillItemUIs.Count; i++)
        {
            skillTexts.Add(skillItemUIs[i].OperationStr);
        }
        // The name input becomes the file name, so an existing file of that name is overwritten;
        // with no skills listed, the file is written empty.
        File.WriteAllText(textPath + "/" + skillNameInput.text + ".txt", string.Join("&", skillTexts));
    }

    /// <summary>
    /// Spawns two copies of the chosen character prefab under this object: one at enemyPos as the
    /// single enemy, and one at selfPos as the new Edtior_Battle.
    /// </summary>
    public void OnCharacterDown(int values)
    {
        Dropdown.OptionData optionData = characterDrodown.options[values];
        string str = optionData.text;
        if (characterDic.ContainsKey(str))
        {
            // Both lists are filled together below, so an empty enemy list means there are no old
            // roles to remove; Destroy takes effect at the end of the frame.
            if (EnemyList != null && EnemyList.Count > 0)
            {
                for (int i = 0; i < EnemyList.Count; i++)
                {
                    if (EnemyList[i].gameObject != null)
                    {
                        Destroy(EnemyList[i].gameObject);
                    }
                }
                for (int i = 0; i < seflList.Count; i++)
                {
                    if (seflList[i].gameObject != null)
                    {
                        Destroy(seflList[i].gameObject);
                    }
                }
                EnemyList.Clear();
                seflList.Clear();
            }

            Edtior_Battle = null;
            GameObject prefabs = characterDic[str];
            RectTransform rectTransform = GetComponent<RectTransform>();
            GameObject enemyObj = GameObject.Instantiate(prefabs, rectTransform);
            enemyObj.transform.position = enemyPos.transform.position;
            GameObject selfObj = GameObject.Instantiate(prefabs, rectTransform);
            selfObj.transform.position = selfPos.transform.position;
            Edtior_BattleRole enemyRole = enemyObj.GetComponent<Edtior_BattleRole>();
            Edtior_Battle = selfObj.GetComponent<Edtior_BattleRole>();
            // The skill runner must act through the new self copy; otherwise it would keep driving
            // the destroyed one.
            if (skillInstance != null)
            {
                skillInstance.excuteBattle = Edtior_Battle;
            }
            seflList.Add(Edtior_Battle);
            EnemyList.Add(enemyRole);
            // Proposes a save name from the character; for example, picking "hero" gives
            // "skill_hero".
            skillNameInput.text = "skill_" + str;
        }
    }

    /// <summary>
    /// Replaces the skill list with the skills in the chosen file, destroying the old list items
    /// first.
    /// </summary>
    public void OnSkillDroDown(int values)
    {

        Dropdown.OptionData optionData = skillDataDrodown.options[values];
        string str = optionData.text;
        if (skillDataDic.ContainsKey(str))
        {
            for (int i = 0; i < skillItemUIs.Count; i++)
            {
                SkillItemUI skillItemUI = skillItemUIs[i];
                Destroy(skillItemUI.gameObject);
            }
            skillItemUIs.Clear();
            string path = skillDataDic[str];
            string text = File.ReadAllText(path);
            // Each '&' piece is one skill as BuildBtnClick wrote it; an empty piece, such as the
            // one after a trailing '&', is skipped.
            string[] skills = text.Split('&');
            for (int i = 0; i < skills.Length; i++)
            {
                Debug.Log(skills[i]);
                if (skills[i] == string.Empty) continue;
                string[] strs = skills[i].Trim().Split('\n');
                // The list label is the text before the first ':' on the first line; for example,
                // "slash:{" gives "slash".
                string tipText = strs[0].Split(':')[0];
                AddSkillUI(tipText, skills[i]);
            }
        }
    }

    /// <summary>
    /// Only text that parses as a number changes the total time label and the move slider's range;
    /// other text leaves both unchanged. ParseOperation and InitAnimation set timeInput.text, which
    /// also lands here.
    /// </summary>
    public void TimeValuesChange(string values)
    {
        float time = 0;

        if (float.TryParse(values, out time))
        {
            editorWindow.totleTime.text = time.ToString("f3");
            moveSlider.maxValue = time;
        }

    }
    /// <summary>
    /// EffectBtnClick and WeaponClick switch between showing the effect list and the weapon list.
    /// </summary>
    public void EffectBtnClick()
    {
        content.gameObject.SetActive(true);
        weaponRect.gameObject.SetActive(false);
    }
    public void WeaponClick()
    {
        content.gameObject.SetActive(false);
        weaponRect.gameObject.SetActive(true);

    }

    public void PlayBtnClick()
    {
        StartSkill();
    }

    /// <summary>
    /// 编辑按钮的点击
    /// </summary>
    public void EditorBtnClick()
    {
        // Stops any preview and resets the armature, then swaps the playback showSlider for the
        // editing moveSlider alongside the editor window.
        if (animationState != null)
        {
            animationState.Stop();
        }
        Edtior_Battle.armatureComponent.animation.Reset();
        editorWindow.gameObject.SetActive(true);
        moveSlider.gameObject.SetActive(true);
        showSlider.gameObject.SetActive(false);
    }

    /// <summary>
    /// 初始化动画
    /// </summary>
    public void InitAnimation(string playStr, float timeScale, float totle)
    {
        // playStr, the time scale and both slider ranges are updated only when Play returns a
        // state; the total is shown with two decimals, so 1.5 appears as "1.50".
        animationState = Edtior_Battle.armatureComponent.animation.Play(playStr, 0);
        if (animationState != null)
        {
            this.playStr = playStr;
            animationState.timeScale = timeScale;
            showSlider.maxValue = totle;
            moveSlider.maxValue = totle;
            editorWindow.totleTime.text = totle.ToString("f2");
            timeInput.text = totle.ToString("f2");

        }
    }
    /// <summary>
    /// skillInstance advances on the fixed step, and TestUpdate measures test plays with
    /// fixedDeltaTime in the same step.
    /// </summary>
    private void FixedUpdate()
    {
        if (skillInstance != null)
        {
            skillInstance.Update();
        }
        TestUpdate();
    }

    private void TestUpdate()
    {
        //撤消
        if (Input.GetMouseButtonDown(1))
        {
            // A right click drops the ShowTemp selection and restores its white colour.
            if (selectShowTemp != null)
            {
                selectShowTemp.image.color = Color.white;
                selectShowTemp = null;
            }
        }

        // The N and M keys play two fixed test animations on Edtior_Battle.
        if (Input.GetKeyDown(KeyCode.N))
        {
            TestAttack("scourge_attack_2");
        }
        if (Input.GetKeyDown(KeyCode.M))
        {
            TestAttack("shield_attack_1");
        }
        // The show slider follows the preview only while it is visible, which is after a play
        // rather than in edit mode.
        if (Edtior_Battle.armatureComponent.animation.isPlaying && animationState != null && showSlider.gameObject.activeInHierarchy)
        {
            showSlider.value = animationState.currentTime;
            timerText.text = animationState.currentTime.ToString("f2") + ":";
        }
        // Adds up fixed steps while a test animation plays, so the logged time can be compared
        // with the 1/count seconds that TestAttack aims for.
        if (testAnimation != null && testAnimation.isPlaying)
        {
            testTime += Time.fixedDeltaTime;
            Debug.Log("时间：" + testTime);
        }
    }
    /// <summary>
    /// 测试动作
    /// </summary>
    public void TestAttack(string animation)
    {
        testTime = 0;
        var data = Edtior_Battle.armatureComponent.animation.animations[animation];
        float duration = data.duration;
        // Scales the animation so one play lasts 1/count seconds; for example, a 1.2 second
        // animation with count 2 gets a timeScale of 1.2 / 0.5 = 2.4.
        float playTime = 1f / count;
        float timeScale = duration / playTime;
        testAnimation = Edtior_Battle.armatureComponent.animation.Play(animation, -1);
        testAnimation.timeScale = timeScale;

    }

    /// <summary>
    /// 移动滑动条
    /// </summary>
    public void SliderValueChange(float values)
    {
        // Moving the slider also moves the selected ShowTemp to the new time.
        if (selectShowTemp != null)
        {
            selectShowTemp.time = values;
        }
        // The effect preview jumps only while its window is open; the animation window always
        // follows the slider.
        if (effectWindow.gameObject.activeInHierarchy)
        {
            effectWindow.GoToPlayTime(values);

        }
        timerText.text = values.ToString("f2") + ":";
        animationWindow.MoveTimeValues(values);
    }

    /// <summary>
    /// 生成操作字符串
    /// </summary>
    public void BornOperationStr(string skillName)
    {
        StringBuilder operationBuilder = new StringBuilder();
        StringBuilder nameBuilder = new StringBuilder();
        // Builds "name:{", "TotleTime:x", "HitEffect:y", "Trigger:", "{", the trigger lines, then
        // "}" and a closing "}", which is the shape that ParseOperation and OnSkillDroDown read.
        operationBuilder.Append(skillName + ":{\n");
        nameBuilder.Append(skillName);
        operationBuilder.Append("TotleTime:" + BornOperationInDir("TotleTime") + "\n");
        operationBuilder.Append("HitEffect:" + BornOperationInDir("HitEffect") + "\n");
        operationBuilder.Append("Trigger:\n{\n");
        operationBuilder.Append(BornOperationInDir("Trigger"));
        operationBuilder.Append("}");
        operationBuilder.Append("\n}");
        // A skill whose label already equals the name is rewritten in place; otherwise a new list
        // item is added.
        SkillItemUI skillItemUI = GetSkillItemUI(nameBuilder.ToString());
        if (skillItemUI != null)
        {
            skillItemUI.Init(nameBuilder.ToString(), operationBuilder.ToString(), this);
        }
        else
        {
            AddSkillUI(nameBuilder.ToString(), operationBuilder.ToString());
        }
        // After saving, the editor closes and the records are cleared, so the next edit starts
        // empty.
        operaStr = operationBuilder.ToString();
        editorWindow.gameObject.SetActive(false);
        effectWindow.Clear();
        ClearAllRecord();
    }

    /// <summary>
    /// Returns the first list item whose label equals skillId exactly, or null if none does.
    /// </summary>
    public SkillItemUI GetSkillItemUI(string skillId)
    {
        for (int i = 0; i < skillItemUIs.Count; i++)
        {
            if (skillItemUIs[i].tipText.text == skillId)
            {
                return skillItemUIs[i];
            }
        }
        return null;
    }

    public void ClearAllRecord()
    {

        // Every record object is destroyed before the map is cleared, and the lists are dropped
        // along with it.
        foreach (List<RecordItem> recordItems in recordDic.Values)
        {
            for (int i = 0; i < recordItems.Count; i++)
            {
                Destroy(recordItems[i].gameObject);
            }
        }
        effectWindow.Clear();
        animationWindow.Clear();
        recordDic.Clear();

    }

    /// <summary>
    /// 测试播放
    /// </summary>
    public void TestPlay()
    {
        // Builds the same text as BornOperationStr, but under the editor's name input and only
        // into operaStr, leaving the skill list unchanged.
        StringBuilder operationBuilder = new StringBuilder();
        StringBuilder nameBuilder = new StringBuilder();

        operationBuilder.Append(editorWindow.inputName.text + ":{\n");
        nameBuilder.Append(editorWindow.inputName.text);
        operationBuilder.Append("TotleTime:" + BornOperationInDir("TotleTime") + "\n");
        operationBuilder.Append("HitEffect:" + BornOperationInDir("HitEffect") + "\n");
        operationBuilder.Append("Trigger:\n{\n");
        operationBuilder.Append(BornOperationInDir("Trigger"));
        operationBuilder.Append("}");
        operationBuilder.Append("\n}");
        operaStr = operationBuilder.ToString();
        effectWindow.Hide();

    }
    /// <summary>
    /// Joins the operations under one sign in record order; a missing sign yields "", so the line
    /// "TotleTime:" would later parse to 0.
    /// </summary>
    public string BornOperationInDir(string sign)
    {
        StringBuilder builder = new StringBuilder();
        if (recordDic.ContainsKey(sign))
        {
            List<RecordItem> recordItems = recordDic[sign];
            for (int i = 0; i < recordItems.Count; i++)
            {
                builder.Append(recordItems[i].recordOperation);
                // Only trigger operations get a line break each, because TotleTime and HitEffect
                // each fill a single line after their label.
                if (sign == "Trigger")
                {
                    builder.Append("\n");
                }
            }
        }

        return builder.ToString();
    }



    /// <summary>
    /// 从已经保存的data中读取数据
    /// </summary>
    public void ParseOperation(string str)
    {
        // Resets the armature and clears skillOpera before the empty check, so empty text leaves
        // no operations behind.
        Edtior_Battle.armatureComponent.animation.Reset();
        skillOpera.Clear();
        if (str == string.Empty) return;
        string[] strs = str.Split('\n');
        // As in OnSkillDroDown, the name is the first line's text before ':'.
        string skillName = strs[0].Split(':')[0];
        editorWindow.inputName.text = skillName;
        string totleTime = string.Empty;
        string effect = string.Empty;
        for (int i = 0; i < strs.Length; i++)
        {
            string line = strs[i];
            // Any line containing '|' counts as a trigger operation; for TotleTime and HitEffect,
            // the last matching line wins.
            if (line != string.Empty && line.Contains("|"))
            {
                skillOpera.Add(line.Trim());
            }
            if (line != string.Empty && line.Contains("TotleTime"))
            {
                totleTime = line;
            }
            if (line != string.Empty && line.Contains("HitEffect"))
            {
                effect = line;
            }
        }
        if (totleTime != string.Empty)
        {
            // The value is the text after the first ':', so "TotleTime:1.5" gives 1.5; if the text
            // does not parse, TryParse sets totleT to 0.
            string[] str1s = totleTime.Split(':');
            string t = str1s[1];
            float.TryParse(t, out totleT);
            // Setting this text also runs TimeValuesChange, which updates the move slider's range.
            timeInput.text = totleT.ToString();
        }

        if (effect != string.Empty)
        {
            string[] strs2 = effect.Split(':');
            // For example, "HitEffect:" with nothing after it gives an empty hitEffectStr.
            hitEffectStr = strs2[1];
        }

    }
    /// <summary>
    /// 开始技能
    /// </summary>
    public void StartSkill()
    {
        // TestPlay builds operaStr from the records, and ParseOperation turns it into skillOpera,
        // totleT and hitEffectStr; only then is the armature stopped and skillInstance started at
        // speed 1.
        TestPlay();
        ParseOperation(operaStr);
        Edtior_Battle.armatureComponent.animation.Stop();
        skillInstance.SkillEnd += SkillEnd;
        skillInstance.Start(skillOpera, totleT, hitEffectStr, 1f);

    }

    /// <summary>
    /// 技能结束
    /// </summary>
    public void SkillEnd()
    {
        // Clearing the whole handler stops the += in StartSkill from stacking one extra call per
        // play.
        skillInstance.SkillEnd = null;
        // Shows effectWindow again after TestPlay hid it.
        effectWindow.Show();
        Debug.Log("End");
    }

    /// <summary>
    /// Highlights the new ShowTemp in black and returns the previous one to white.
    /// </summary>
    public void SelectShowTemp(ShowTemp showTemp)
    {
        if (selectShowTemp != null)
        {
            selectShowTemp.image.color = Color.white;
        }
        showTemp.image.color = Color.black;
        // The selection is set before the slider moves because the slider's callback writes its
        // value into selectShowTemp; a time beyond the slider's range is clamped and written back.
        selectShowTemp = showTemp;
        moveSlider.value = showTemp.time;
    }

    /// <summary>
    /// Loads a saved skill into the editor, rebuilding the records, the trigger windows and the
    /// event count from the item's text.
    /// </summary>
    public void LoadSkillItemUI(SkillItemUI skillItem)
    {
        ClearAllRecord();
        if (currentSelectSkillUI != null)
        {
            currentSelectSkillUI.NoActivity();
        }
        currentSelectSkillUI = skillItem;
        string str = skillItem.OperationStr;
        eventCountNum = 0;
        ParseOperation(str);
        // The TotleTime record uses timeInput.text, which ParseOperation set from the parsed
        // total.
        AddRecordItem("TotleTime", "技能总时间:" + timeInput.text, timeInput.text);
        AddRecordItem("HitEffect", "受击特效:" + hitEffectStr, hitEffectStr);
        for (int i = 0; i < skillOpera.Count; i++)
        {
            string opera = skillOpera[i];
            // A line such as "name+0.30|data" splits into trigger name "name", time 0.30 and
            // operation "data"; a trigger line without a '+' before the '|' would throw here.
            string[] strs = opera.Split('|');
            string operStr = strs[1];
            string[] strs2 = strs[0].Split('+');
            string triggerName = strs2[0];
            float splayTime = 0;
            float.TryParse(strs2[1], out splayTime);
            AddRecordItem("Trigger", opera, opera);
            Debug.Log(triggerName);
            // Events are counted by substring, while InitWindow below needs an exact name match.
            if (triggerName.Contains(SkillTriggerType.EventTrg))
            {
                eventCountNum++;
            }
            InitWindow(triggerName, splayTime, operStr);
        }
        eventCount.text = "事件数目:" + eventCountNum;
        // The label shown in the list takes priority over the name parsed from the text.
        editorWindow.inputName.text = skillItem.tipText.text;
    }

    /// <summary>
    /// 初始化道具的显示物体
    /// </summary>
    public void InitEffectObject()
    {
        foreach (GameObject item in effectPrefabsUI.Values)
        {
            // Creates one EffectTemp per prefab in effectPrefabsUI and adds each to the inspector
            // list before the content is widened.
            GameObject newItem = Instantiate(effectItem, content);
            EffectTemp itemTemp = newItem.GetComponent<EffectTemp>();
            itemTemp.Init(this, item);
            effectTemps.Add(itemTemp);
        }
        ExtendContent();
    }
    /// <summary>
    /// 初始化武器的显示物体
    /// </summary>
    public void InitWeaponObject()
    {
        foreach (GameObject item in weaponPrefabsDic.Values)
        {
            // Creates one WeaponTemp per weapon prefab; the weapon list is then widened to fit
            // them.
            WeaponTemp itemTemp = Instantiate(weaponTempPre, weaponContent);
            itemTemp.Init(this, item);
            weaponTemps.Add(itemTemp);
        }
        ExtendWeaponContent();
    }

    public void AddSkillUI(string tipText, string operation)
    {
        // The list height is recalculated after each new item.
        SkillItemUI skillItemUI = Instantiate(skillPrefabs, skillContent);
        skillItemUI.Init(tipText, operation, this);
        skillItemUIs.Add(skillItemUI);
        ExtendSkillContent();
    }

    public void RemoveSkillUI(SkillItemUI skillItemUI)
    {
        // Only drops the item from the list; nothing is destroyed and the list height is not
        // recalculated.
        if (skillItemUIs.Contains(skillItemUI))
        {
            skillItemUIs.Remove(skillItemUI);
        }
    }
    /// <summary>
    /// 添加事件列表Item
    /// </summary>
    public void AddRecordItem(string sign, string tipText, string operation)
    {

        RecordItem recordItem = Instantiate(recordItemPrefabs, recordContent);
        recordItem.Init(sign, tipText, operation, this);
        // The item is recorded before the resize so it counts toward the new height.
        AddRecordData(sign, recordItem);
        ExtentRecordItem();
        // Scrolls to the bottom so the newest record is visible.
        recordRect.verticalNormalizedPosition = 0;
    }

    /// <summary>
    /// Deletes the last record under sign whose label contains both triggerName and objectId; if
    /// none match, nothing happens.
    /// </summary>
    public void DeleteRecordData(string sign, string triggerName, string objectId)
    {
        if (recordDic.ContainsKey(sign))
        {
            RecordItem recordItem = null;
            List<RecordItem> recordItems = recordDic[sign];
            for (int i = 0; i < recordItems.Count; i++)
            {
                if (recordItems[i].tipText.text.Contains(triggerName) && recordItems[i].tipText.text.Contains(objectId))
                {
                    recordItem = recordItems[i];
                }
            }
            if (recordItem != null)
            {
                recordItem.DeleteButton();
            }
        }
    }

    /// <summary>
    /// Hides the previous selection before activating the new one, so picking the same item again
    /// leaves it active.
    /// </summary>
    public void SelectRecordItem(RecordItem recordItem)
    {
        if (currentSelectRecordItem != null)
        {
            currentSelectRecordItem.Hide();
        }
        recordItem.Activity();
        currentSelectRecordItem = recordItem;
    }

    /// <summary>
    /// Only animation and effect triggers restore window state; the other listed triggers, and any
    /// unknown name, do nothing. Case labels need constant strings, so these SkillTriggerType
    /// members are constants.
    /// </summary>
    public void InitWindow(string triggerName, float playTime, string operation)
    {
        switch (triggerName)
        {
            case SkillTriggerType.AnimationTrg:
                animationWindow.LoadOperationStr(playTime, operation);
                break;
            case SkillTriggerType.StraightAttackTrg:
                break;
            case SkillTriggerType.EffectTrg:
                effectWindow.LoadOperationStr(playTime, operation);
                break;

            case SkillTriggerType.CheckColliderTrg:
                break;
            case SkillTriggerType.EventTrg:
                break;
        }
    }

    /// <summary>
    /// A list is created for each sign the first time that sign is used.
    /// </summary>
    public void AddRecordData(string sign, RecordItem recordItem)
    {
        if (recordDic.ContainsKey(sign))
        {
            List<RecordItem> recordItems = recordDic[sign];
            recordItems.Add(recordItem);
        }
        else
        {
            List<RecordItem> recordItems = new List<RecordItem>();
            recordItems.Add(recordItem);
            recordDic.Add(sign, recordItems);
        }
    }

    /// <summary>
    /// An emptied list stays in recordDic, so the map still counts that sign.
    /// </summary>
    public void RemoveRecordData(string sign, RecordItem recordItem)
    {
        if (recordDic.ContainsKey(sign))
        {
            List<RecordItem> recordItems = recordDic[sign];
            if (recordItems.Contains(recordItem))
            {
                recordItems.Remove(recordItem);
            }
        }
    }

    /// <summary>
    /// Width is the item count times the first item's width, plus one spacing per item: 5 items 100
    /// wide with spacing 10 give 5 * 100 + 10 * 5 = 550. With no items, the width is unchanged.
    /// </summary>
    public void ExtendContent()
    {
        if (effectTemps.Count > 0)
        {
            float x = 0;
            Vector2 itemSize = effectTemps[0].GetComponent<RectTransform>().sizeDelta;
            for (int i = 0; i < effectTemps.Count; i++)
            {
                x += itemSize.x;
            }
            Vector2 contentSize = content.GetComponent<RectTransform>().sizeDelta;
            contentSize.x = x + content.GetComponent<HorizontalLayoutGroup>().spacing * effectTemps.Count;
            content.GetComponent<RectTransform>().sizeDelta = contentSize;
        }
    }

    /// <summary>
    /// Uses the same width rule as ExtendContent, applied to the weapon list.
    /// </summary>
    public void ExtendWeaponContent()
    {
        if (weaponTemps.Count > 0)
        {
            float x = 0;
            Vector2 itemSize = weaponTemps[0].GetComponent<RectTransform>().sizeDelta;
            for (int i = 0; i < weaponTemps.Count; i++)
            {
                x += itemSize.x;
            }
            Vector2 contentSize = weaponContent.GetComponent<RectTransform>().sizeDelta;
            contentSize.x = x + weaponContent.GetComponent<HorizontalLayoutGroup>().spacing * weaponTemps.Count;
            weaponContent.GetComponent<RectTransform>().sizeDelta = contentSize;
        }
    }

    /// <summary>
    /// Height is the item count times the first item's height, with no spacing; for example, 4
    /// items 30 high give 120.
    /// </summary>
    public void ExtendSkillContent()
    {
        if (skillItemUIs.Count > 0)
        {
            float y = 0;
            Vector2 itemSize = skillItemUIs[0].GetComponent<RectTransform>().sizeDelta;
            for (int i = 0; i < skillItemUIs.Count; i++)
            {
                y += itemSize.y;
            }
            Vector2 contentSize = skillContent.GetComponent<RectTransform>().sizeDelta;
            contentSize.y = y;
            skillContent.GetComponent<RectTransform>().sizeDelta = contentSize;
        }
    }
    /// <summary>
    /// The row count starts at 1, so the height is one prefab row more than the records: 3 records
    /// 40 high give (1 + 3) * 40 = 160. With no signs, the height is left unchanged.
    /// </summary>
    public void ExtentRecordItem()
    {
        if (recordDic.Count > 0)
        {
            float y = 0;
            Vector2 itemSize = recordItemPrefabs.GetComponent<RectTransform>().sizeDelta;
            int i = 1;
            foreach (List<RecordItem> recordList in recordDic.Values)
            {
                i += recordList.Count;
            }
            for (int j = 0; j < i; j++)
            {
                y += itemSize.y;
            }
            Vector2 contentSize = recordContent.GetComponent<RectTransform>().sizeDelta;
            contentSize.y = y;
            recordContent.GetComponent<RectTransform>().sizeDelta = contentSize;
        }
    }

    /// <summary>
    /// 选择轨道路径
    /// </summary>
    public void SelectFlowTarget(ShowTemp showTemp)
    {
        // Passes the ShowTemp on only while the collider window is open.
        if (colliderWindow.gameObject.activeInHierarchy)
        {
            colliderWindow.SelectTargetFlow(showTemp);
        }
    }

    /// <summary>
    /// colliderWindow draws only while the pointer is over this object's area.
    /// </summary>
    public void OnPointerEnter(PointerEventData eventData)
    {
        colliderWindow.isDraw = true;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        colliderWindow.isDraw = false;
    }

    /// <summary>
    /// Keys are file names with their extension, such as "skill_a.txt", and these names are what
    /// the skill dropdown shows.
    /// </summary>
    public void LoadSkillText(string path)
    {

        string[] files = Directory.GetFiles(path);

        for (int i = 0; i < files.Length; i++)
        {
            // Skips the .meta files that Unity writes beside assets.
            if (Path.GetExtension(files[i]) == ".meta")
            {
                continue;
            }
            string fileName = Path.GetFileName(files[i]);
            skillDataDic.Add(fileName, files[i]);
        }
    }

}
