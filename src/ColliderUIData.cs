/*
 * A UI entry that stores a collider's type, index, product object and four x/y point pairs. Awake
 * caches the Button, the Image and a child Text named "Text", which every other method relies on.
 * The image shows focus, and the text turns red after AddToPoduct and black after Clear, which
 * also zeroes all eight coordinates.
 */
using UnityEngine;
using UnityEngine.UI;
public class ColliderUIData : MonoBehaviour
{

    Image image;
    Text text;
    private Button button;
    public GameObject productObject;
    public int index;
    public ColliderTypeStr colliderType;
    public float x1, y1, x2, y2, x3, y3, x4, y4;
    
    // Use this for initialization
    void Awake()
    {
        button = GetComponent<Button>();
        image = GetComponent<Image>();
        text = transform.Find("Text").GetComponent<Text>();
    }
    public void SetFocus(bool isFocus)
    {
        image.enabled = isFocus;
    }
    public void SetText(string str)
    {
        text.text = str;
    }
    public void SetAction(UnityEngine.Events.UnityAction action)
    {
        // Clearing first leaves exactly one click handler, so repeated calls replace the action
        // instead of stacking it.
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(action);
    }
    public void AddToPoduct()
    {
        text.color = Color.red;
    }
    public void Clear()
    {
        x1 = 0; y1 = 0; x2 = 0; y2 = 0; x3 = 0; y3 = 0; x4 = 0; y4 = 0;
        text.color = Color.black;
    }
    // Update is called once per frame
    void Update()
    {

    }
}
