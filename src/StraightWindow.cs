/*
 * Edits a straight-line flying attack. A chosen object, a speed, the destroy and point-at-enemy
 * toggles, and the shared collider settings are joined into one "StraightAttackTrg" string for the
 * skill editor's records. SetShowTemp picks the object, and CheckWindow hands this window to the
 * collider window for the area settings. SureClick records the string and clears, while
 * LoadOperationStr parses such a string back into the fields.
 */
using UnityEngine;
using DragonBones;
using UnityEngine.UI;
using DG.Tweening;

public class StraightWindow : BaseWindow
{

    public InputField straighSpeed;
    public Button sureClick;
    public Button cancleClick;
    public Button checkBtnCick;

    public Text textName;
    public ShowTemp showTemp;
    public Toggle isDestory;
    public Toggle isSpear;
    public Toggle isPointEnemy;

    public InputField targetFlow;
    private string operationObj;
    private string tip = string.Empty;
    public string OperationObj
    {
        get
        {
            return operationObj;
        }
        set
        {
            operationObj = value;
            // Setting the name also updates the label, so assign through the property rather than
            // the field.
            textName.text = operationObj;
        }
    }

    public void SetShowTemp(ShowTemp showTemp)
    {
        // Choosing a different prefab clears the old settings first; reselecting the same prefab
        // keeps them.
        if (this.showTemp != null && this.showTemp.prefabsName != showTemp.prefabsName)
        {
            Clear();
        }
        this.showTemp = showTemp;
        time = showTemp.time;

        OperationObj = showTemp.prefabsName;

        targetFlow.text = showTemp.prefabsName;
    }
    void Start()
    {
        sureClick.onClick.AddListener(SureClick);
        cancleClick.onClick.AddListener(CancleClick);
        checkBtnCick.onClick.AddListener(CheckWindow);

        // A new window starts with run activation and collision detection switched on.
        colliderDATA.isRun = true;
        colliderDATA.isCollider = true;
    }

    public void CheckWindow()
    {
        skillEditor.colliderWindow.gameObject.SetActive(true);
        skillEditor.colliderWindow.SelectTargetFlow(showTemp);
        skillEditor.colliderWindow.SetOpertionWindow(this);
    }

    public void SureClick()
    {
        string str = BornOperationStr();
        // The built string is passed as both arguments, and Clear follows so the next trigger
        // starts from empty settings.
        skillEditor.AddRecordItem("Trigger",str,str);
        Clear();
    }

    public override string BornOperationStr()
    {
        //类型,战斗真实时间,飞行的物体(主角)(临时guid)+速度
        string typeId = "StraightAttackTrg";
        tip += "穿透";
        string speed = straighSpeed.text == string.Empty ? "0" : straighSpeed.text;
        tip = tip + "|速度:" + speed;
        string area = string.Format("({0},{1},{2})", colliderDATA.isAll ? "All" : "None", colliderDATA.isCollider ? "Collider" : "None", colliderDATA.isDistance ? "Distance" : "None");
        tip = tip + "|检测:" + area;
        string activityString = colliderDATA.isRun ? "(Run,)" : "(EventOp," + colliderDATA.eventStr + ")";
        tip = tip + "|激活事件:" + activityString;
        string isDestoryStr = isDestory.isOn ? "Destory" : "Spear";
        string isPointEnemyStr = isPointEnemy.isOn ? "true" : "false";
        // Example: time 0.5, object "arrow", empty speed, Destroy on, point-enemy off, run
        // activation and only collision on give
        // "StraightAttackTrg+0.5|arrow+0+Destory+false*(Run,)*(None,Collider,None)+" followed by
        // any Collider record.
        string operation = typeId + "+" + time + "|" + OperationObj + "+" + speed + "+" + isDestoryStr + "+"  + isPointEnemyStr + "*" + activityString;
        // With collision on but no Collider record, the area segment is written with an empty area.
        if (colliderDATA.isCollider)
        {
            if (recordData.ContainsKey("Collider"))
            {
                string data = recordData["Collider"];
                operation = operation + "*" + area + "+" + data;
                tip += "|碰撞:";
            }
            else
            {
                operation = operation + "*" + area + "+";
            }
        }
        else
        {
            operation = operation + "*" + area + "+";
        }

        return operation;
    }

    public override void LoadOperationStr(float playTime, string str)
    {
        Clear();
        // Parses the layout BornOperationStr writes: the part before "|" holds the type and time,
        // and the part after it holds the straight data, activation and area, separated by "*".
        string[] mainSegmentations = str.Split('|');

        string param = mainSegmentations[1];
        string[] segmentations = mainSegmentations[0].Split('+');
        float.TryParse(segmentations[1], out time);

        string[] dataSegmentations = param.Split('*');

        // Only the speed is taken from the straight part; the Destroy and point-enemy toggles keep
        // their current state.
        ParseStraight(dataSegmentations[0]);
        ParseActivity(dataSegmentations[1]);
        ParseRange(dataSegmentations[2]);
    }

    public void ParseStraight(string str)
    {
        string[] temStrs = str.Split('+');
        if (temStrs.Length > 0)
        {
            // Index 1 is the speed because index 0 holds the object name.
            straighSpeed.text = temStrs[1];
        }
    }

    public void ParseActivity(string str)
    {
        // Parentheses become spaces and are trimmed away, so "(Run,)" yields ["Run", ""] and
        // "(EventOp,e1)" yields ["EventOp", "e1"].
        string temStr = str.Replace('(', ' ').Replace(')', ' ').Trim();
        string[] tems = temStr.Split(',');
        if (tems.Length > 0)
        {
            if (tems[0] == "EventOp")
            {
                colliderDATA.isEvent = true;
                colliderDATA.isRun = false;
                colliderDATA.eventStr = tems[1];
            }

            if (tems[0] == "Run")
            {
                // Run sets only isRun; isEvent and eventStr are left as they were.
                colliderDATA.isRun = true;
            }
        }
    }

    public void ParseRange(string str)
    {
        string[] temStrs = str.Split('+');
        if (temStrs.Length > 0)
        {
            ParseRangeStr(temStrs[0]);
            string rootStr = temStrs[1];
            // The text after the first "+" is stored as the Collider record, which
            // BornOperationStr appends again when collision is on.
            recordData.Add("Collider", rootStr);
        }
    }

    public void ParseRangeStr(string str)
    {
        string temStr = str.Replace('(', ' ').Replace(')', ' ').Trim();
        string[] temStrs = temStr.Split(',');
        // Flags are only ever set to true here; a "None" leaves the current value unchanged.
        if (temStrs.Length >= 3)
        {
            if (temStrs[0] == "All")
            {
                colliderDATA.isAll = true;
            }

            if (temStrs[1] == "Collider")
            {
                colliderDATA.isCollider = true;
            }

            if (temStrs[2] == "Distance")
            {
                colliderDATA.isDistance = true;
            }
        }
    }
    public override void Clear()
    {
        base.Clear();
        showTemp = null;
        tip = string.Empty;
    }

    public void CancleClick()
    {
        this.gameObject.SetActive(false);
    }

    public void LoadStr(string str,float startTime)
    {
        // Only the start time is taken; the string is not read.
        time = startTime;
    }
}
