/*
 * Main skill-editor panel whose buttons open or close the editor's sub-windows, set the skill's
 * total time, and hand the typed skill name to the editor to build the final operation string. It
 * reads and writes the editor's time input and slider directly.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkillEditorWindow : MonoBehaviour
{

    public InputField inputName;
    public Button sureBtn;
    public Button cancleBtn;
    public Button checkBtn;

    public Button evenBtn;
    public Button hitBtn;
    public Button effectBtn;
    public Button aniamtionBtn;
    public Button closeBtn;
    public Button curverBtn;//曲线移动
    public Button summoneBtn;

    public SkillEditor skillEditor;

    public InputField totleTime;
    public Button timeBtn;
    

    private void Start()
    {
        sureBtn.onClick.AddListener(SureBtnClick);
        cancleBtn.onClick.AddListener(CancleBtnClick);
        checkBtn.onClick.AddListener(OpenStraightWindow);

        evenBtn.onClick.AddListener(EventBtn);
        hitBtn.onClick.AddListener(HitBtnClick);
        effectBtn.onClick.AddListener(EffectBtnClick);
        aniamtionBtn.onClick.AddListener(AnimationClick);
        timeBtn.onClick.AddListener(ClickTimeBtn);
        closeBtn.onClick.AddListener(CloseBtnClick);
        curverBtn.onClick.AddListener(CurverBtnClick);
        summoneBtn.onClick.AddListener(SummoneBtnClick);
    }

    private void OnEnable()
    {
        // Each time the panel opens, the field shows the editor's current total time.
        totleTime.text = skillEditor.timeInput.text;
    }

    public void ClickTimeBtn()
    {
        skillEditor.timeInput.text = totleTime.text;
        float time = 0f;
        // The slider maximum only changes if the text parses: "2.5" sets it to 2.5, while
        // unparsable text is still copied back and recorded below.
        if(float.TryParse(totleTime.text,out time))
        {
            skillEditor.moveSlider.maxValue = time;
        }
        // DeleteRecordData is called with the "TotleTime" key before the new item is added under
        // that same key; the tip then reads e.g. "技能总时间:2.5".
        skillEditor.DeleteRecordData("TotleTime", string.Empty, "技能总时间");
        string tipStr = "技能总时间:" + totleTime.text;
        skillEditor.AddRecordItem("TotleTime", tipStr, totleTime.text);
    }

    public void HitBtnClick()
    {
        // Toggles by activeInHierarchy, so a window under an inactive parent reads as hidden and
        // gets switched on; the other toggle handlers here work the same way.
        skillEditor.hitWindow.gameObject.SetActive(!skillEditor.hitWindow.gameObject.activeInHierarchy);
    }

    public void OpenStraightWindow()
    {
        skillEditor.straightWindow.gameObject.SetActive(!skillEditor.straightWindow.gameObject.activeInHierarchy);
    }

    public void CloseBtnClick()
    {
        skillEditor.closeBattleWindow.gameObject.SetActive(!skillEditor.closeBattleWindow.gameObject.activeInHierarchy);
    }

    public void EventBtn()
    {
        skillEditor.eventWindow.gameObject.SetActive(!skillEditor.eventWindow.gameObject.activeInHierarchy);
    }

    public void EffectBtnClick()
    {
        skillEditor.effectWindow.gameObject.SetActive(!skillEditor.effectWindow.gameObject.activeInHierarchy);
    }

    public void CurverBtnClick()
    {
        skillEditor.curveAttackWindow.gameObject.SetActive(!skillEditor.curveAttackWindow.gameObject.activeInHierarchy);
    }

    public void SummoneBtnClick()
    {
        skillEditor.summonWindow.gameObject.SetActive(!skillEditor.summonWindow.gameObject.activeInHierarchy);
    }

    public void SureBtnClick()
    {
        string str = inputName.text;
        // The name is passed as typed, even when empty.
        skillEditor.BornOperationStr(str);
    }

    public void AnimationClick()
    {
        skillEditor.animationWindow.gameObject.SetActive(!skillEditor.animationWindow.gameObject.activeInHierarchy);
    }

    public void CancleBtnClick()
    {
        // Hides this panel without resetting any of its fields.
        this.gameObject.SetActive(false);
    }
}
