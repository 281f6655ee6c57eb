/*
 * Builds a "CloseBattleTrg" trigger string from colliderDATA and the area ColliderWindow saved in
 * recordData["Collider"], then adds it through skillEditor.AddRecordItem. The check button opens
 * ColliderWindow bound to this window, whose confirm writes both values that the sure button then
 * reads.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class CloseBattleWindow : BaseWindow
{
    public InputField speedText;

    public Button checkBtn;

    public Button sureBtn;

    public Button cancleBtn;
    void Start()
    {
        sureBtn.onClick.AddListener(OnSureBtnClick);
        cancleBtn.onClick.AddListener(OnCancleBtnClick);
        checkBtn.onClick.AddListener(OnCheckBtnClick);
        // Defaults before any collider edit: event "Attack" and the distance check on.
        colliderDATA.eventStr = "Attack";
        colliderDATA.isDistance = true;
    }

    public void OnCheckBtnClick()
    {
        skillEditor.colliderWindow.gameObject.SetActive(true);
        skillEditor.colliderWindow.SelectTargetFlow(null);
        skillEditor.colliderWindow.SetOpertionWindow(this);
    }

    public void OnSureBtnClick()
    {
        string str = BornOperationStr();
        Debug.Log("添加近战触发器:" + str);
        skillEditor.AddRecordItem("Trigger", str, str);
    }

    public override string BornOperationStr()
    {
        // E.g. all off but distance gives "(None,None,Distance)".
        string AllStr = string.Format("({0},{1},{2})",
            colliderDATA.isAll ? "All" : "None",
            colliderDATA.isCollider ? "Collider" : "None",
            colliderDATA.isDistance ? "Distance" : "None");

        string triggerStr = colliderDATA.isRun ? "(Run,)" : "(EventOp," + colliderDATA.eventStr + ")";

        // E.g. run off, event "Attack", collider off and distance on gives
        // "CloseBattleTrg+0|(EventOp,Attack)*(None,None,Distance)+".
        string str = "CloseBattleTrg+0|" + triggerStr;
        if (colliderDATA.isCollider)
        {
            // With the collider check on but no saved area, nothing follows the trigger part.
            if (recordData.ContainsKey("Collider"))
            {
                string data = recordData["Collider"];
                str = str + "*" + AllStr + "+" + data;
            }
        }
        else
        {
            str = str + "*" + AllStr + "+";
        }

        return str;
    }

    public void OnCancleBtnClick()
    {
        // Hides through the skillEditor.closeBattleWindow reference rather than this.gameObject.
        skillEditor.closeBattleWindow.gameObject.SetActive(false);
    }
}
