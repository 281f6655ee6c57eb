/*
 * Builds a "SummoneTrg" trigger from the object name in the flow input and the shared collider
 * settings, then adds it to the skill editor's records.
 */
using UnityEngine;
using UnityEngine.UI;

public class SummonWindow : BaseWindow
{
    public InputField flowInput;
    public Button check;
    public Button sureBtn;
    public Button cancleBtn;
    public ShowTemp showTemp;

    public void Start()
    {
        check.onClick.AddListener(OnCheckClick);
        sureBtn.onClick.AddListener(OnSureClick);
        cancleBtn.onClick.AddListener(OnCancleClick);
    }

    public void OnCheckClick()
    {
        skillEditor.colliderWindow.gameObject.SetActive(true);
        skillEditor.colliderWindow.SelectTargetFlow(null);
        // The collider window opens with no target object, and this window is passed to it as the
        // operation window.
        skillEditor.colliderWindow.SetOpertionWindow(this);
    }

    public override string BornOperationStr()
    {
        string area = string.Format("({0},{1},{2})", colliderDATA.isAll ? "All" : "None", colliderDATA.isCollider ? "Collider" : "None", colliderDATA.isDistance ? "Distance" : "None");
        string activityString = colliderDATA.isRun ? "(Run,)" : "(EventOp," + colliderDATA.eventStr + ")";
        // Example: flow "wolf", run activation, collision only and no Collider record give
        // "SummoneTrg+0|wolf*(Run,)*(None,Collider,None)+"; the time field is always 0.
        string operation = "SummoneTrg+0|" + flowInput.text + "*" + activityString;
        if (colliderDATA.isCollider)
        {
            if (recordData.ContainsKey("Collider"))
            {
                string data = recordData["Collider"];
                operation = operation + "*" + area + "+" + data;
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

    public void OnSureClick()
    {
        string str = BornOperationStr();
        Debug.Log("添加触发器:" + str);
        // Unlike the straight window, confirming neither clears nor hides, so several summons can
        // be added in a row.
        skillEditor.AddRecordItem("Trigger", str,str);
    }

    public void SelectShowTemp(ShowTemp showTemp)
    {
        this.showTemp = showTemp;
        flowInput.text = showTemp.prefabsName;
    }

    public void OnCancleClick()
    {
        this.gameObject.SetActive(false);
    }
}
