// The scenes that Unity would load, built in code: each object holds what the inspector would set.
// A scene is built under an inactive root, activated once every field is set, as Unity sets a
// scene's fields before Awake.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEditor;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds each of the named scenes in code by creating GameObjects and filling the public fields of
/// the scripts under test. Build picks the scene. Three scenes create a root canvas with Ui,
/// deactivate it, fill fields through Widgets, Content, Panel and prefab instances, and activate
/// the root last; the animation scene only instantiates a role and adds Test. Widgets gives each
/// unset public UnityEngine.UI field a child named after it, and Panel also sets the panel's
/// skillEditor field and leaves the panel inactive. Inactive Templates objects hold the prototypes
/// handed to scripts in place of prefabs, so they take no part in the scene themselves.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// The names Program accepts; Build needs a case for each of them.
    /// </summary>
    public static readonly string[] Names = { "skill-editor", "collider-editor", "animation-test", "store" };

    public static void Build(string scene)
    {
        switch (scene)
        {
            case "skill-editor":
                SkillEditorScene();
                break;
            case "collider-editor":
                ColliderEditorScene();
                break;
            case "animation-test":
                AnimationTestScene();
                break;
            case "store":
                StoreScene();
                break;
            default:
                throw new HostException("no scene " + scene);
        }
    }

    private static GameObject Ui(string name, Transform parent)
    {
        GameObject go = new GameObject(name);
        go.AddComponent<RectTransform>();
        if (parent != null)
        {
            // With worldPositionStays false the local position is kept, so the child starts at its
            // parent's origin.
            go.transform.SetParent(parent, false);
        }
        return go;
    }

    private static T Ui<T>(string name, Transform parent) where T : Component
    {
        return Ui(name, parent).AddComponent<T>();
    }

    // Each widget field that the inspector would fill gets a child of that name; a button has a label.
    private static T Widgets<T>(T script) where T : MonoBehaviour
    {
        foreach (FieldInfo field in script.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            // Only fields of a UnityEngine.UI type that are still null are filled, so a field set
            // earlier is kept; RectTransform and GameObject fields are in other namespaces and are
            // skipped.
            if (field.FieldType.Namespace == "UnityEngine.UI" && field.GetValue(script) == null)
            {
                // The child gets the field's name, so Host commands reach the widget by that name.
                Component widget = Ui(field.Name, script.transform).AddComponent(field.FieldType);
                if (widget is Button)
                {
                    // The label text is the field name, so show tells the buttons apart.
                    Ui<Text>("Text", widget.transform).text = field.Name;
                }
                field.SetValue(script, widget);
            }
        }
        return script;
    }

    private static T Panel<T>(string name, Transform parent, SkillEditor skillEditor) where T : MonoBehaviour
    {
        T panel = Widgets(Ui<T>(name, parent));
        // Set through reflection, so each type passed here must have a public field named
        // skillEditor, or GetField returns null and this line throws.
        panel.GetType().GetField("skillEditor").SetValue(panel, skillEditor);
        // Panels start inactive.
        panel.gameObject.SetActive(false);
        return panel;
    }

    private static RectTransform Content(string name, Component scrollRect, bool horizontal)
    {
        RectTransform content = Ui<RectTransform>(name, scrollRect.transform);
        if (horizontal)
        {
            // Horizontal contents get a layout group with spacing 10; vertical ones get none.
            content.gameObject.AddComponent<HorizontalLayoutGroup>().spacing = 10;
        }
        return content;
    }

    private static GameObject Prefab(string assetPath)
    {
        return AssetDatabase.LoadAssetAtPath<GameObject>(assetPath);
    }

    private static void SkillEditorScene()
    {
        GameObject canvas = Ui("Canvas", null);
        // The canvas is inactive while it is filled, so no script on it wakes until every field is
        // set and the last line activates it.
        canvas.SetActive(false);
        GameObject templates = Ui("Templates", canvas.transform);
        // Templates stays inactive after the canvas is activated, so its prototypes never wake or
        // update.
        templates.SetActive(false);

        SkillEditor editor = Widgets(canvas.AddComponent<SkillEditor>());
        editor.content = Content("content", editor.scrollRect, true);
        editor.weaponContent = Content("weaponContent", editor.weaponRect, true);
        editor.skillContent = Content("skillContent", editor.skillRect, false);
        editor.recordContent = Content("recordContent", editor.recordRect, false);
        editor.weaponRect.gameObject.SetActive(false);
        // Each dropdown whose handler checks its option starts with one that names nothing.
        editor.characterDrodown.options.Add(new Dropdown.OptionData("-"));
        editor.skillDataDrodown.options.Add(new Dropdown.OptionData("-"));
        editor.selfPos = new GameObject("selfPos");
        editor.selfPos.transform.SetParent(canvas.transform);
        editor.selfPos.transform.position = new Vector3(-2, -1, 0);
        editor.enemyPos = new GameObject("enemyPos");
        editor.enemyPos.transform.SetParent(canvas.transform);
        editor.enemyPos.transform.position = new Vector3(2, -1, 0);
        // The role prefab is instantiated under the still inactive canvas and placed at selfPos;
        // its Edtior_BattleRole is handed to the editor.
        GameObject stage = UnityEngine.Object.Instantiate(Prefab("Assets/ColliderEditor/characterPrefabs/role_a.prefab"), canvas.transform);
        stage.transform.position = editor.selfPos.transform.position;
        editor.Edtior_Battle = stage.GetComponent<Edtior_BattleRole>();

        editor.skillPrefabs = Widgets(Ui<SkillItemUI>("SkillItemUI", templates.transform));
        editor.recordItemPrefabs = Widgets(Ui<RecordItem>("RecordItem", templates.transform));
        ShowTemp showTemp = Ui<ShowTemp>("ShowTemp", templates.transform);
        showTemp.gameObject.AddComponent<Image>();
        EffectTemp effectTemp = Ui<EffectTemp>("effectItem", templates.transform);
        effectTemp.gameObject.AddComponent<Image>();
        // The effect template and the effect window share this one ShowTemp prototype.
        effectTemp.showTempPre = showTemp;
        editor.effectItem = effectTemp.gameObject;
        editor.weaponTempPre = Ui<WeaponTemp>("WeaponTemp", templates.transform);
        editor.weaponTempPre.gameObject.AddComponent<Image>();

        editor.editorWindow = Widgets(Ui<SkillEditorWindow>("editorWindow", canvas.transform));
        editor.editorWindow.skillEditor = editor;
        editor.editorWindow.gameObject.SetActive(false);
        editor.straightWindow = Panel<StraightWindow>("straightWindow", canvas.transform, editor);
        editor.colliderWindow = Panel<ColliderWindow>("colliderWindow", canvas.transform, editor);
        editor.colliderWindow.recColliderObj = new GameObject("recColliderObj");
        editor.colliderWindow.circleColliderObj = new GameObject("circleColliderObj");
        // Both collider shape objects are parented to the collider window, so they show and hide
        // with it.
        editor.colliderWindow.recColliderObj.transform.SetParent(editor.colliderWindow.transform);
        editor.colliderWindow.circleColliderObj.transform.SetParent(editor.colliderWindow.transform);
        editor.colliderWindow.PointPrefabs = Ui<ColliderPoint>("ColliderPoint", templates.transform);
        editor.colliderWindow.lineBar = new GameObject("lineBar");
        editor.colliderWindow.lineBar.AddComponent<LineRenderer>();
        editor.colliderWindow.lineBar.transform.SetParent(templates.transform);
        editor.eventWindow = Panel<EventWindow>("eventWindow", canvas.transform, editor);
        editor.eventWindow.content = Content("content", editor.eventWindow.scrollRect, false);
        editor.eventWindow.prefabs = Ui<Editor_EventItem>("Editor_EventItem", templates.transform);
        Ui<Button>("button", editor.eventWindow.prefabs.transform);
        Ui<Text>("tipText", editor.eventWindow.prefabs.transform);
        editor.hitWindow = Panel<SelectHitWindow>("hitWindow", canvas.transform, editor);
        editor.effectWindow = Panel<EffectWindow>("effectWindow", canvas.transform, editor);
        editor.effectWindow.prefabsShowTemp = showTemp;
        editor.animationWindow = Panel<AnimationWindow>("animationWindow", canvas.transform, editor);
        // Option 0 names nothing, as in the editor's other dropdowns; the category names follow
        // it.
        editor.animationWindow.animationSort.AddOptions(new List<string> { "-", "刀剑", "盾", "盾剑", "鞭", "弓", "矛", "法杖", "空手" });
        editor.closeBattleWindow = Panel<CloseBattleWindow>("closeBattleWindow", canvas.transform, editor);
        editor.curveAttackWindow = Panel<CurveAttackWindow>("curveAttackWindow", canvas.transform, editor);
        editor.summonWindow = Panel<SummonWindow>("summonWindow", canvas.transform, editor);
        canvas.SetActive(true);
    }

    private static void ColliderEditorScene()
    {
        GameObject canvas = Ui("Canvas", null);
        canvas.SetActive(false);
        GameObject templates = Ui("Templates", canvas.transform);
        templates.SetActive(false);

        ColliderEditorUI editor = Widgets(canvas.AddComponent<ColliderEditorUI>());
        editor.content = Content("content", editor.scrollRect, false);
        editor.bornPoint = new GameObject("bornPoint").transform;
        editor.bornPoint.SetParent(canvas.transform);
        editor.bornPoint.position = new Vector3(2, 1, 0);
        // An absolute path, since Host.Start made Application.dataPath full.
        editor.effectPath = Application.dataPath + "/ColliderEditor/Effect";
        editor.listBar = Ui("listBar", templates.transform);
        editor.listBar.AddComponent<ColliderUIData>();
        editor.listBar.AddComponent<Button>();
        editor.listBar.AddComponent<Image>();
        Ui<Text>("Text", editor.listBar.transform);
        editor.prefabs = new GameObject("prefabs");
        editor.prefabs.AddComponent<LineRenderer>();
        editor.prefabs.transform.SetParent(templates.transform);
        canvas.SetActive(true);
    }

    private static void AnimationTestScene()
    {
        // There is no inactive root here, so the role is live from the start and Test gets its
        // playTime only after AddComponent has returned.
        GameObject role = UnityEngine.Object.Instantiate(Prefab("Assets/ColliderEditor/characterPrefabs/role_a.prefab"));
        role.AddComponent<Test>().playTime = 2;
    }

    private static void StoreScene()
    {
        GameObject canvas = Ui("Canvas", null);
        canvas.SetActive(false);
        GameAdsManager ads = Widgets(canvas.AddComponent<GameAdsManager>());
        Button showAd = Ui<Button>("showAdBtn", canvas.transform);
        Ui<Text>("Text", showAd.transform).text = "showAd";
        // The ad button is wired in code, as its inspector click event would be.
        showAd.onClick.AddListener(ads.showAd);
        ProductInfo product = Widgets(Ui<ProductInfo>("ProductInfo", canvas.transform));
        // The host's product command must name this id to update this ProductInfo.
        product.ProductId = "coins_100";
        canvas.SetActive(true);
    }
}
