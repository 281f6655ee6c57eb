/*
 * Collects a list of event entries, each built from the custom-event text and the editor slider's
 * current value. These entries and two toggles become one "EventTrg" trigger string that is
 * recorded in the skill editor. Add and Delete change the list and resize the scroll content,
 * confirm builds the string and record, and cancel hides the window.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Text;

public class EventWindow : BaseWindow
{
    public Toggle dragonT;
    public Toggle customT;
    public InputField custonEventInput;

    public ScrollRect scrollRect;
    public RectTransform content;
    public Button addBtn;
    public Button deleteBtn;
    public Button sureBtn;
    public Button cancleBtn;

    public Editor_EventItem prefabs;

    private Editor_EventItem currentSelect;
    /// <summary>
    /// Entries in the order they were added, which is the order they appear in the trigger string
    /// and tip.
    /// </summary>
    private List<Editor_EventItem> editor_EventItems = new List<Editor_EventItem>();

    private string tip = string.Empty;

    void Start()
    {
        addBtn.onClick.AddListener(AddClickBtn);
        deleteBtn.onClick.AddListener(DeleteClickBtn);
        sureBtn.onClick.AddListener(SureClickBtn);
        cancleBtn.onClick.AddListener(CancleClickBtn);
    }

    public void AddClickBtn()
    {
        // An entry reads e.g. "(hit,1.5)" for input "hit" and slider value 1.5; the new entry
        // becomes the selection, so Delete removes it.
        string descTip = "(" + custonEventInput.text + "," + skillEditor.moveSlider.value.ToString() + ")";
        var prefabItem = GameObject.Instantiate(prefabs, content.transform);
        prefabItem.tipText.text = descTip;
        prefabItem.tipText.color = Color.red;
        currentSelect = prefabItem;
        editor_EventItems.Add(prefabItem);
        ExtendContent();
    }

    public void DeleteClickBtn()
    {
        // Only the entry last added is ever selected in this class, and the selection is cleared
        // after deleting, so a second Delete does nothing until another Add.
        if (currentSelect != null)
        {
            if (editor_EventItems.Contains(currentSelect))
            {
                editor_EventItems.Remove(currentSelect);
            }
            GameObject.Destroy(currentSelect.gameObject);
            currentSelect = null;
            ExtendContent();
        }
    }

    public void SureClickBtn()
    {
        string str = BornTriggerStr();
        // The tip is only filled by BornTriggerStr, so that call must run before tip is passed
        // ahead of the built string.
        skillEditor.AddRecordItem("Trigger", tip, str);
    }

    public string BornTriggerStr()
    {
        var str = new StringBuilder();
        // Example: Dragon on, custom off and entries "(a,1)" and "(b,2)" give
        // "EventTrg+0|DragonEvent+None*(a,1)+(b,2)" and tip "事件(a,1)|(b,2)"; with no entries the
        // string ends at "*".
        str.Append("EventTrg+0|");
        if (dragonT.isOn)
        {
            str.Append("DragonEvent");
        }
        else
        {
            str.Append("None");
        }
        str.Append("+");
        if (customT.isOn)
        {
            str.Append("CustomEvent");
        }
        else
        {
            str.Append("None");
        }
        str.Append("*");
        // tip starts afresh, so each confirm's record describes only its own entries.
        tip = "事件";
        for (int i = 0; i < editor_EventItems.Count; i++)
        {
            if (i == editor_EventItems.Count - 1)
            {
                str.Append(editor_EventItems[i].tipText.text);
                tip += editor_EventItems[i].tipText.text;
            }
            else
            {
                str.Append(editor_EventItems[i].tipText.text);
                str.Append("+");
                tip += editor_EventItems[i].tipText.text + "|";
            }
        }
        return str.ToString();
    }

    public void CancleClickBtn()
    {
        Clear();
    }

    public override void Clear()
    {
        base.Clear();
        this.gameObject.SetActive(false);
        tip = string.Empty;
    }

    public void ExtendContent()
    {
        if (editor_EventItems.Count > 0)
        {
            float sum = 0f;
            Vector2 temSizeData = editor_EventItems[0].GetComponent<RectTransform>().sizeDelta;
            for (int i = 0; i < editor_EventItems.Count; i++)
            {
                sum += temSizeData.y;
            }
            Vector2 sizeData = content.GetComponent<RectTransform>().sizeDelta;
            // Height is one item per entry plus four spare items, all sized by the first entry:
            // three 30-high entries give 30*3 + 30*4 = 210. With no entries the height is left as
            // it was.
            sizeData.y = sum + temSizeData.y * 4;
            content.GetComponent<RectTransform>().sizeDelta = sizeData;
        }
    }
}
