/*
 * A window for choosing a hit effect by name. SetHitPrefabs fills the name field from a prefab,
 * Sure stores the typed name on the editor and adds a "HitEffect" record, and Cancel clears the
 * field and closes the window.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SelectHitWindow : BaseWindow
{
    public Button sureBtn;
    public Button cancleBtn;
    public GameObject hitPrefabs;
    public string Tip = string.Empty;
    public InputField targetName;

    public void Start()
    {
        sureBtn.onClick.AddListener(SureBtn);
        cancleBtn.onClick.AddListener(CancleBtn);
    }

    public void CancleBtn()
    {
        hitPrefabs = null;
        targetName.text = string.Empty;
        this.gameObject.SetActive(false);
    }

    public void SureBtn()
    {
        string text =  targetName.text;
        skillEditor.hitEffectStr = text;
        Tip = "受击特效:"+text;
        skillEditor.AddRecordItem("HitEffect", Tip, text);
    }

    public void SetHitPrefabs(GameObject prefabs)
    {
        this.hitPrefabs = prefabs;
        targetName.text = hitPrefabs.name;
    }
}
