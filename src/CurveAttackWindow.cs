/*
 * Builds a "CurverTrg" trigger string from the text fields, the destroy toggle and the collider
 * settings that ColliderWindow stores on this window, then adds it through
 * skillEditor.AddRecordItem. The check button opens ColliderWindow bound to this window with no
 * followed target.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class CurveAttackWindow : BaseWindow
{
    public InputField speedText;
    public InputField heightText;
    public InputField flowInput;
    public ShowTemp showTemp;
    public Button check;
    public Button sureBtn;
    public Button cancleBtn;
    public Toggle isDestory;
    public Toggle isSpear;
    // Start is called before the first frame update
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
        skillEditor.colliderWindow.SetOpertionWindow(this);
    }

    public override string BornOperationStr()
    {
        string AllStr = string.Format("({0},{1},{2})",
            colliderDATA.isAll ? "All" : "None",
            colliderDATA.isCollider ? "Collider" : "None",
            colliderDATA.isDistance ? "Distance" : "None");

        string triggerStr = colliderDATA.isRun ? "(Run,)" : "(EventOp," + colliderDATA.eventStr + ")";
        // Any state other than isDestory on writes "Spear"; isSpear is not read here.
        string destoryStr = isDestory.isOn ? "Destory" : "Spear";

        // E.g. flow "A", speed "5", height "2", destroy on, run on and collider off give
        // "CurverTrg+0|A+5+2+Destory*(Run,)*(None,None,None)+".
        string str =
            $"CurverTrg+0|{flowInput.text}+{speedText.text}+{heightText.text}+{destoryStr}*{triggerStr}";
        if (colliderDATA.isCollider)
        {
            // With the collider check on but no saved area, nothing is added after the trigger
            // part.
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

    public void OnSureClick()
    {
        string str = BornOperationStr();
        Debug.Log("添加触发器:" + str);
        skillEditor.AddRecordItem("Trigger", str, str);
    }

    public void SelectShowTemp(ShowTemp showTemp)
    {
        this.showTemp = showTemp;
        // The effect's prefabsName becomes the first field after "|" in the built string.
        flowInput.text = showTemp.prefabsName;
    }

    public void OnCancleClick()
    {
        this.gameObject.SetActive(false);
    }
}
