/*
 * Editor list row for one skill operation string. Clicking loads the row into the SkillEditor and
 * turns its label red, and NoActivity turns it black again. The delete button destroys the row and
 * tells the editor to remove it. Init must run before any click, since both handlers use the
 * skillEditor reference.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkillItemUI : MonoBehaviour
{
    public Text tipText;
    public Button clickButton;
    public Button deleteButton;
    public Image activityImage;
    [HideInInspector]
    public SkillEditor skillEditor;
    public string OperationStr = string.Empty;
    // Start is called before the first frame update
    void Start()
    {
        clickButton.onClick.AddListener(ClickButtonClick);
        deleteButton.onClick.AddListener(DeleteBtnClick);
    }

    public void ClickButtonClick()
    {
        skillEditor.LoadSkillItemUI(this);
        tipText.color = Color.red;
    }

    // 未激活
    public void NoActivity()
    {
        tipText.color = Color.black;
    }

    
    /// <summary>
    /// 移除技能SkillItemUI
    /// </summary>
    public void DeleteBtnClick()
    {
        // Unity defers Destroy until after the current frame's updates, so RemoveSkillUI still
        // receives a live object.
        Destroy(this.gameObject);
        skillEditor.RemoveSkillUI(this);
    }

    public void Init(string tipText,string operaton,SkillEditor skillEditor)
    {
        this.tipText.text = tipText;
        OperationStr = operaton;
        this.skillEditor = skillEditor;
    }
}
