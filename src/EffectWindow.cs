/*
 * Manages ShowTemp effect instances on the skill timeline. It loads them from saved strings, edits
 * the selected one's rotation, scale, speed and sort order, and writes each one's GetOperationStr
 * as a Trigger record. showTemp is the selection that the edit buttons and Update act on, while
 * showTemps holds every loaded instance for scrubbing, playing, hiding and clearing. BornTest runs
 * a preview: it resets the armature, gathers skillEditor's Trigger strings followed by the
 * effects' own, hides the editor instances and starts skillEditor.skillInstance, showing them
 * again when SkillEnd fires.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class EffectWindow : BaseWindow
{
    public InputField rotationInput;

    public Button rotationSure;

    public InputField scaleInput;

    public Button scaleBtn;

    public InputField speedInput;

    public Button speedBtn;

    public Button testClickBtn;

    public Button DeleteBtn;

    public Button sureBtn;

    public Button cancleBtn;

    /// <summary>
    /// Instantiated under transform.root for each loaded entry, and its scale is copied onto each
    /// copy.
    /// </summary>
    public ShowTemp prefabsShowTemp;

    public Text objName;

    /// <summary>
    /// Set by Init and by every LoadOperationStr, so after loading it is the last entry loaded.
    /// </summary>
    public ShowTemp showTemp;

    public Text startTime;

    public Text endTime;

    public InputField sorderInder;

    public Button sortBtn;

    private float sumTime;

    /// <summary>
    /// End time last shown by Update.
    /// </summary>
    private float endT;

    /// <summary>
    /// 特效列表
    /// </summary>
    public List<ShowTemp> showTemps = new List<ShowTemp>();

    /// <summary>
    /// 已赋值显示列表
    /// </summary>
    public List<ShowTemp> noShowTemps = new List<ShowTemp>();
    // Start is called before the first frame update
    void Start()
    {
        rotationSure.onClick.AddListener(RotationClick);
        scaleBtn.onClick.AddListener(ScaleBtnClick);
        speedBtn.onClick.AddListener(SpeedBtnClick);
        sureBtn.onClick.AddListener(SureBtnClick);
        cancleBtn.onClick.AddListener(CancleBtnClick);
        DeleteBtn.onClick.AddListener(DeleteBtnClick);
        testClickBtn.onClick.AddListener(TestBtnClick);
        sortBtn.onClick.AddListener(SortBtn);
    }

    public void Init(string objName, ShowTemp showTemp)
    {
        this.objName.text = objName;
        this.showTemp = showTemp;
    }

    private void OnEnable()
    {
        // Each time the window opens, every loaded effect jumps to the slider time so it matches
        // the current frame.
        for (int i = 0; i < showTemps.Count; i++)
        {
            ShowTemp showTemp = showTemps[i];
            showTemp.PlayGoToTime(skillEditor.moveSlider.value);
        }
    }

    /// <summary>
    /// Last value parsed in SpeedBtnClick, kept across selections.
    /// </summary>
    private float speed = 1;
    // Update is called once per frame
    void Update()
    {
        if (gameObject.activeInHierarchy)
        {
            if (showTemp != null)
            {
                startTime.text = "开始时间:" + showTemp.time.ToString("f3") + string.Empty;
                // End time divides by the selected effect's own speed; e.g. start 1.0, length 2.0,
                // speed 2 gives 2.000.
                endT = showTemp.time + showTemp.TotleTime / showTemp.PlaySpeed;
                endTime.text = "结束时间:" + endT.ToString("f3");
            }
        }
    }

    public void SortBtn()
    {
        if (showTemp != null)
        {
            int sortInder = 1;
            string sortStr = sorderInder.text;
            // A failed parse falls back to the preset 1.
            if (!int.TryParse(sortStr, out sortInder))
                sortInder = 1;
            showTemp.SortInder = sortInder;
        }
    }

    /// <summary>
    /// Unlike the other windows, it adds one Trigger record per loaded effect itself and returns
    /// null.
    /// </summary>
    public override string BornOperationStr()
    {
        for (int i = 0; i < showTemps.Count; i++)
        {
            ShowTemp showTemp = showTemps[i];
            string str = showTemp.GetOperationStr();
            Debug.Log("生成特效操作符:" + str);
            skillEditor.AddRecordItem("Trigger", str, str);
        }

        return null;
    }

    public override void LoadOperationStr(float playTime, string str)
    {
        base.LoadOperationStr(playTime, str);
        // Fields by index: 0 holds the name, with the part before '$' being the effect name; 1–3
        // hold the offset, 5 the rotation and 6 the speed; 4 is not read. At least seven fields
        // are needed.
        string[] strs = str.Split('+');
        if (strs.Length > 0)
        {
            string strName = strs[0];
            string[] strNames = strName.Split('$');
            string showTempName = strNames[0];

            float tarX = 0, tarY = 0, tarZ = 0;
            float rotationZ = 0, speed = 1f;
            float.TryParse(strs[1], out tarX);
            float.TryParse(strs[2], out tarY);
            float.TryParse(strs[3], out tarZ);
            float.TryParse(strs[5], out rotationZ);
            float.TryParse(strs[6], out speed);

            Vector3 vector3_offset = new Vector3(tarX, tarY, tarZ);
            Edtior_BattleRole role = skillEditor.Edtior_Battle;
            Vector3 tar = role.transform.position;

            // The offset is subtracted from the character; e.g. role (0,0,0) and offset (1,2,0)
            // place the effect at (-1,-2,0).
            Vector3 correctPos = tar - vector3_offset;
            showTemp = Instantiate(prefabsShowTemp, transform.root);
            showTemp.transform.position = correctPos;
            showTemp.transform.localScale = prefabsShowTemp.transform.localScale;
            // Receives both the full first field and the name before '$'.
            showTemp.Init(skillEditor, strName, showTempName, playTime);
            // Stays stopped until it is played or scrubbed.
            showTemp.Stop();
            showTemp.RotationZ = rotationZ;
            showTemp.PlaySpeed = speed;
            showTemps.Add(showTemp);
        }
    }

    public void SureBtnClick()
    {
        BornOperationStr();
    }

    public void CancleBtnClick()
    {
        this.gameObject.SetActive(false);
        PlayAll();
    }

    public void ScaleBtnClick()
    {
        string scaleStr = scaleInput.text;
        float scaleF = 1;
        // Only a parsable value with a selection is applied; the same holds for rotation below.
        if (float.TryParse(scaleStr, out scaleF))
        {
            if (showTemp != null)
                showTemp.ScaleF = scaleF;
        }
    }

    public void RotationClick()
    {
        string rorationStr = rotationInput.text;
        float roraionF = 0;
        if (float.TryParse(rorationStr, out roraionF))
        {
            if (showTemp != null)
                showTemp.RotationZ = roraionF;
        }
    }

    public void SpeedBtnClick()
    {
        string speedStr = speedInput.text;
        // The parse writes the shared speed field even when no effect is selected.
        if (float.TryParse(speedStr, out speed))
        {
            if (showTemp != null)
                showTemp.PlaySpeed = speed;
        }

        if (showTemp != null)
            sumTime = showTemp.time + showTemp.TotleTime / speed;
    }

    /// <summary>
    /// Removes the selection from both lists before destroying its object.
    /// </summary>
    public void DeleteBtnClick()
    {
        if (noShowTemps.Contains(showTemp))
        {
            noShowTemps.Remove(showTemp);
        }

        if (showTemps.Contains(showTemp))
        {
            showTemps.Remove(showTemp);
        }

        if (showTemp != null)
            Destroy(showTemp.gameObject);
    }

    public override void Clear()
    {
        base.Clear();
        for (int i = 0; i < showTemps.Count; i++)
        {
            showTemps[i].End();
        }

        for (int i = 0; i < noShowTemps.Count; i++)
        {
            noShowTemps[i].End();
        }

        // End is called on each instance before the lists are emptied.
        showTemps.Clear();
        noShowTemps.Clear();
    }

    public void TestBtnClick()
    {
        BornTest();
    }

    public void BornTest()
    {
        // The armature animation is reset so the preview starts from a clean pose.
        skillEditor.Edtior_Battle.armatureComponent.animation.Reset();
        List<string> callData = new List<string>();
        for (int i = 0; i < showTemps.Count; i++)
        {
            callData.Add(showTemps[i].GetOperationStr());
        }

        // Read after the effects' commands, which clear their own earlier records.
        callData.InsertRange(0, skillEditor.BornOperationInDir("Trigger").Split(new[] { '\n' }, System.StringSplitOptions.RemoveEmptyEntries));

        //战斗开始
        Hide();
        for (int i = 0; i < callData.Count; i++)
        {
            Debug.Log("操作符:" + callData[i]);
        }

        // The preview runs for the slider's maximum value and passes skillEditor.hitEffectStr
        // through unchanged.
        float time = skillEditor.moveSlider.maxValue;
        skillEditor.skillInstance.Start(callData, time, skillEditor.hitEffectStr, 1f);
        // Show unsubscribes itself, so it runs once per test run.
        skillEditor.skillInstance.SkillEnd += Show;
    }

    public void GoToPlayTime(float time)
    {
        for (int i = 0; i < showTemps.Count; i++)
        {
            showTemps[i].PlayGoToTime(time);
        }
    }

    public void PlayAll()
    {
        for (int i = 0; i < showTemps.Count; i++)
        {
            // Called when the window closes, so the effects go back to playing.
            showTemps[i].Play();
        }
    }

    public void Hide()
    {
        for (int i = 0; i < showTemps.Count; i++)
        {
            showTemps[i].gameObject.SetActive(false);
        }
    }

    public void Show()
    {
        Debug.Log("TestEnd");
        for (int i = 0; i < showTemps.Count; i++)
        {
            showTemps[i].gameObject.SetActive(true);
        }

        skillEditor.skillInstance.SkillEnd -= Show;
    }
}
