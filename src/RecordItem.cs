/*
 * One entry in the skill editor's record list, holding the sign, tip and operation string set by
 * Init. Start wires its buttons: delete destroys the entry and asks the editor to drop its data by
 * sign, and click selects it. Hide and Activity colour the entry white or red.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class RecordItem : MonoBehaviour
{
    public Text tipText;
    public Button deleteButton;
    public Button clickButton;
    public string sign = "None";
    public SkillEditor skillEditor;
    public string recordOperation;
    void Start()
    {
        deleteButton.onClick.AddListener(DeleteButton);
        clickButton.onClick.AddListener(ClickButton);
    }

    public void DeleteButton()
    {
        GameObject.Destroy(this.gameObject);
        skillEditor.RemoveRecordData(sign, this);
    }

    public void ClickButton()
    {
        skillEditor.SelectRecordItem(this);
    }

    public void Hide()
    {
        tipText.color = Color.white;
    }

    public void Activity()
    {
        tipText.color = Color.red;
    }

    public void Init(string sign,string tip, string recordOperation, SkillEditor skillEditor)
    {
        this.tipText.text = tip;
        this.sign = sign;
        this.recordOperation = recordOperation;
        this.skillEditor = skillEditor;
    }
}
