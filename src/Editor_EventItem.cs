/*
 * Holds a list entry's button and text, found on Awake on itself or its children.
 */
using UnityEngine;
using UnityEngine.UI;

public class Editor_EventItem : MonoBehaviour
{
    public Button button;
    public Text tipText;
    void Awake()
    {
        this.button = this.GetComponentInChildren<Button>();
        this.tipText = this.GetComponentInChildren<Text>();
    }
    private void Update()
    {

    }
}
