/*
 * Lets the user choose an armature animation and place it at the slider's time, either as a
 * Trigger record string or as an entry in a local preview map. Start fills the name dropdown from
 * the armature, and the category dropdown narrows it through InitAnimationData. SpeedBtnClik and
 * LoadOperationStr both go through AddRecordPlay, which stores the name under its start time and
 * passes the summed duration of stored animations to skillEditor.InitAnimation. MoveTimeValues
 * then poses the armature from that map for a given time, scaled by the speed field.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class AnimationWindow : BaseWindow
{
    /// <summary>
    /// Category dropdown whose option text AnimationSort maps to the tag searched for in animation
    /// names.
    /// </summary>
    public Dropdown animationSort;

    /// <summary>
    /// Offered animation names; the selected option's text is the name written by BornOperationStr
    /// and SpeedBtnClik.
    /// </summary>
    public Dropdown animationDro;

    public Button sureBtn;

    public Button cancleBtn;

    public Button deleteBtn;

    /// <summary>
    /// Full list passed to Init; InitAnimationData filters a copy, so each category switch starts
    /// from every name again.
    /// </summary>
    private List<string> aniamtionData;

    /// <summary>
    /// BornOperationStr copies this text unparsed, while SpeedBtnClik parses it into speed.
    /// </summary>
    public InputField playSpeed;

    public Button speedBtn;


    /// <summary>
    /// Keyed by start time on the timeline, kept in ascending order; setting the same time again
    /// replaces the animation rather than adding a second entry.
    /// </summary>
    SortedDictionary<float, string> record = new SortedDictionary<float, string>();
    /// <summary>
    /// One factor shared by all preview entries: MoveTimeValues applies the last value set to
    /// whichever entry it picks.
    /// </summary>
    private float speed = 1;
    /// <summary>
    /// Summary text built by BornOperationStr and emptied again once SureBtnClick has added the
    /// record.
    /// </summary>
    public string Tip = string.Empty;//提示
    /// <summary>
    /// Last selected name; MoveTimeValues and LoadOperationStr use locals of the same name instead.
    /// </summary>
    string playType;
    /// <summary>
    /// Replaces the dropdown options with the given names and keeps the list as the source for
    /// category filtering.
    /// </summary>
    public void Init(List<string> aniamtionDaata)
    {
        animationDro.ClearOptions();
        aniamtionData = aniamtionDaata;
        animationDro.AddOptions(aniamtionData);
    }
    // Start is called before the first frame update
    void Start()
    {
        sureBtn.onClick.AddListener(SureBtnClick);
        cancleBtn.onClick.AddListener(CancleBtnClick);
        // Matches the field's starting speed of 1.
        playSpeed.text = "1";
        animationSort.onValueChanged.AddListener(AnimationSort);
        speedBtn.onClick.AddListener(SpeedBtnClik);
        deleteBtn.onClick.AddListener(OnDeleteClick);

        // Runs after the listeners are attached, with the names of the armature on
        // skillEditor.Edtior_Battle.
        Init(skillEditor.Edtior_Battle.armatureComponent.animation.animationNames);
    }

    /// <summary>
    /// Builds "AnimationTrg+time|name+speed"; e.g. slider 0.5, name "A", speed text "2" gives
    /// "AnimationTrg+0.5|A+2".
    /// </summary>
    public override string BornOperationStr()
    {
        Dropdown.OptionData data = animationDro.options[animationDro.value];
        playType = data.text;
        Tip = $"动画|时间:{skillEditor.moveSlider.value}|播放:{playType}|播放速度{playSpeed.text}";
        string str = $"AnimationTrg+{skillEditor.moveSlider.value}|{playType}+{playSpeed.text}";
        return str;
    }

    /// <summary>
    /// Empties only the preview map; records already added through skillEditor.AddRecordItem are
    /// not touched.
    /// </summary>
    public void OnDeleteClick()
    {
        record.Clear();
        Debug.Log("清空成功");
    }

    public void MoveTimeValues(float currentTime)
    {
        string playType = string.Empty;
        float beginTime = 0;
        // Picks the latest start time not after currentTime, as the keys come back in ascending
        // order; with no such key playType stays empty and nothing is posed.
        foreach (float playTime in record.Keys)
        {
            if (currentTime >= playTime)
            {
                playType = record[playTime];
                beginTime = playTime;
            }
        }

        // E.g. map {0:A, 1.5:B} and currentTime 2 choose B with time 0.5; speed 2 turns that into
        // 1.0 of B.
        float time = currentTime - beginTime;
        if (playType != string.Empty)
        {
            DragonBones.AnimationData data = skillEditor.Edtior_Battle.armatureComponent.animation.animations[playType];
            time *= speed;
            // Past the animation's duration nothing is posed for this time.
            if (time <= data.duration)
            {

                DragonBones.AnimationState state = skillEditor.Edtior_Battle.armatureComponent.animation.GotoAndPlayByTime(playType, time);
                // Stopping right after the jump holds the armature on that frame instead of
                // letting it play on.
                state.Stop();
            }
        }
    }

    public override void LoadOperationStr(float playTime, string str)
    {
        base.LoadOperationStr(playTime, str);
        // Expects "name+speed"; a missing speed keeps the current one, and a failed parse sets it to 0.
        string[] strs = str.Split('+');
        string playType = string.Empty;
        if (strs.Length > 0)
        {
            playType = strs[0];
        }

        if (strs.Length > 1)
        {
            float.TryParse(strs[1], out speed);
        }

        // An empty name adds nothing to the map.
        if (playType != string.Empty)
        {
            AddRecordPlay(playType, playTime, speed);
        }
    }

    /// <summary>
    /// Labels not listed below leave the current options unchanged.
    /// </summary>
    public void AnimationSort(int i)
    {
        Dropdown.OptionData data = animationSort.options[i];
        switch (data.text)
        {
            case "刀剑":
                InitAnimationData("knife");
                break;
            case "盾":
                InitAnimationData("shield");
                break;
            case "盾剑":
                InitAnimationData("knife_shield");
                break;
            case "鞭":
                InitAnimationData("scourge");
                break;
            case "弓":
                InitAnimationData("bow");
                break;
            case "矛":
                InitAnimationData("spear");
                break;
            case "法杖":
                InitAnimationData("wand");
                break;
            case "空手":
                // The last label maps to "_", which matches any name containing an underscore.
                InitAnimationData("_");
                break;
        }
    }

    /// <summary>
    /// The local list shadows the field; this.aniamtionData is the full list. E.g. tag "bow" keeps
    /// "bow_attack1" and drops "bow_idle".
    /// </summary>
    public void InitAnimationData(string id)
    {
        animationDro.ClearOptions();
        List<string> aniamtionData = new List<string>();
        for (int i = 0; i < this.aniamtionData.Count; i++)
        {
            string str = this.aniamtionData[i];
            // Keeps only names holding the weapon tag and "attack" or "skill"; a name holding both
            // words is added once.
            if (str.Contains(id))
            {
                if (str.Contains("attack"))
                    aniamtionData.Add(str);
                else if (str.Contains("skill"))
                {
                    aniamtionData.Add(str);
                }
            }
        }

        animationDro.AddOptions(aniamtionData);
    }

    /// <summary>
    /// Passes the same string as both arguments of AddRecordItem.
    /// </summary>
    public void SureBtnClick()
    {
        string str = BornOperationStr();
        Debug.Log("动作：\n" + str);
        skillEditor.AddRecordItem("Trigger", str, str);
        Tip = string.Empty;
    }

    public void CancleBtnClick()
    {
        // Only hides the window; the preview map and dropdown options stay as they are.
        this.gameObject.SetActive(false);
    }

    public override void Clear()
    {
        base.Clear();
        // Also empties the preview map on top of recordData.
        record.Clear();
    }

    public void SpeedBtnClik()
    {
        Dropdown.OptionData data = animationDro.options[animationDro.value];
        playType = data.text;
        float playTime = skillEditor.moveSlider.value;
        // Text that is not a number gives speed 0, as TryParse writes 0 when it fails.
        float.TryParse(playSpeed.text, out speed);
        AddRecordPlay(playType, playTime, speed);
    }

    public void AddRecordPlay(string playType, float playTime, float playSpeed)
    {
        if (record.ContainsKey(playTime))
        {
            record[playTime] = playType;
        }
        else
        {
            record.Add(playTime, playType);
        }

        // Sums the durations of every stored name found on the armature, ignoring start times and
        // speed; e.g. entries of 1.2 and 0.8 give 2.0.
        float time = 0;
        foreach (string paly in record.Values)
        {
            if (skillEditor.Edtior_Battle.armatureComponent.animation.animations.ContainsKey(paly))
            {
                DragonBones.AnimationData data =
                    skillEditor.Edtior_Battle.armatureComponent.animation.animations[paly];
                time += data.duration;
            }
        }

        // Passes the name just stored, the given speed and that total.
        skillEditor.InitAnimation(playType, playSpeed, time);
    }
}
