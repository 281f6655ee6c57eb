/*
 * Shows a weapon preview in the editor and, when clicked, puts the preview armature's default skin
 * onto the editor's battle character. Init instantiates the given prefab under this object and
 * keeps its armature. OnPointerDown first re-applies the character's own default skin and then
 * applies the preview's skin, always in that order.
 */
using DragonBones;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 编辑器看板娘武器样式
/// </summary>
public class WeaponTemp : MonoBehaviour, IPointerDownHandler
{
    public UnityArmatureComponent armatureComponent;
    public Image image;
    public SkillEditor skillEditor;
    public GameObject prefabs;

    public UnityArmatureComponent characterArmature;
    private ArmatureData characterDefaultData;

    private void Awake()
    {
        image = GetComponentInChildren<Image>();
    }

    public void Init(SkillEditor skillEditor,GameObject prefabs)
    {
        this.skillEditor = skillEditor;
        this.prefabs = prefabs;
        // Reads the character's armature and default data at init time. OnPointerDown reads both
        // again before using them.
        characterArmature = skillEditor.Edtior_Battle.armatureComponent;
        characterDefaultData = characterArmature.armature.armatureData;

        var tempObj = GameObject.Instantiate(prefabs, transform);
        tempObj.transform.localScale = prefabs.transform.localScale;

        armatureComponent = tempObj.GetComponent<UnityArmatureComponent>();
        if (armatureComponent == null)
        {
            // Without an armature on the clone, OnPointerDown returns early and does nothing.
            return;
        }

     
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (armatureComponent == null)
        {
            return;
        }
        // The character's armature is read again on each click, so a character swapped in the
        // editor after Init is still the one that gets the skin.
        characterArmature = skillEditor.Edtior_Battle.armatureComponent;
        characterDefaultData = characterArmature.armature.armatureData;
        var armatureData = armatureComponent.armature.armatureData;

        UnityFactory.factory.ReplaceSkin(characterArmature.armature, characterDefaultData.defaultSkin);
        UnityFactory.factory.ReplaceSkin(characterArmature.armature, armatureData.defaultSkin);

    }
}
