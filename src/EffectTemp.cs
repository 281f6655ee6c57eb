/*
 * A palette entry for one effect prefab in the skill editor. Init places a looping preview of the
 * prefab under the entry on the "Top" sorting layer. Pressing the entry while the effect window is
 * open spawns a ShowTemp copy, and Update makes it follow the mouse. Releasing adds the copy to
 * the effect window's shown list at the move slider's time and selects it, or to the not-shown
 * list if the hit window is open, then stops it. The scroll view stays locked while the button is
 * held.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


public class EffectTemp : MonoBehaviour, IPointerUpHandler, IPointerDownHandler
{
    public DragonBones.UnityArmatureComponent armatureComponent;
    public ParticleSystem[] effectParticles;//特效文件对应的
    public Image image;
    public SkillEditor skillEditor;
    public GameObject prefabs;
    public ShowTemp showTempPre;

    private ShowTemp showTemp;


    void Awake()
    {
        image = GetComponentInChildren<Image>();
    }

    public void Init(SkillEditor skillEditor, GameObject prefabs)
    {
        this.skillEditor = skillEditor;
        this.prefabs = prefabs;
        // The preview is a child of this entry, enlarged 50 times, and keeps the prefab's own
        // rotation.
        GameObject prefabsObj = GameObject.Instantiate(prefabs, this.transform);
        prefabsObj.transform.localScale = Vector3.one * 50;
        prefabsObj.transform.localPosition = Vector3.one;
        prefabsObj.transform.rotation = prefabs.transform.rotation;
        this.armatureComponent = prefabsObj.GetComponent<DragonBones.UnityArmatureComponent>();
        if (this.armatureComponent != null)
        {
            string name = armatureComponent.animationName;
            if (name != null)
            {
                // Plays the armature's configured animation with a play count of 0, which
                // DragonBones treats as looping.
                armatureComponent.armature.animation.Play(name, 0);
            }
            armatureComponent.sortingLayerName = "Top";
            RectTransform rect = this.image.GetComponent<RectTransform>();
            // Moves the armature onto the image's world position so the preview sits over the
            // entry's icon.
            this.armatureComponent.transform.position = rect.position;
        }
        effectParticles = prefabsObj.GetComponentsInChildren<ParticleSystem>();
        if (effectParticles != null)
        {
            for (int i = 0; i < effectParticles.Length; i++)
            {
                ParticleSystem.MainModule main = effectParticles[i].main;
                // Each particle system is set to loop so the preview keeps running.
                main.loop = true;
                Renderer sprite = effectParticles[i].GetComponent<Renderer>();
                if (sprite != null)
                {
                    sprite.sortingLayerName = "Top";
                }
            }
        }
    }

    public void Show()
    {
        this.image.enabled = true;
        if (this.armatureComponent != null)
            this.armatureComponent.enabled = true;
    }

    public void Hide()
    {
        this.image.enabled = false;
        if (this.armatureComponent != null)
            this.armatureComponent.enabled = false;
    }

    void Update()
    {
        if (this.showTemp != null)
        {
            Vector3 mousePos = Input.mousePosition;
            Vector2 pos;
            if (RectTransformUtility.ScreenPointToLocalPointInRectangle(this.transform.root.GetComponent<RectTransform>(), mousePos, Camera.main, out pos))
            {
                this.showTemp.transform.localPosition = pos;
            }
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // Scrolling is turned back on before the null check, even when no copy was dragged.
        skillEditor.scrollRect.enabled = true;
        if (showTemp == null)
            return;
        if (!skillEditor.hitWindow.gameObject.activeInHierarchy)
        {
            // The slider value becomes the copy's start time on the timeline.
            float value = skillEditor.moveSlider.value;
            showTemp.time = value;
            skillEditor.effectWindow.showTemps.Add(showTemp);
            skillEditor.SelectShowTemp(showTemp);
        }
        else {
            skillEditor.effectWindow.noShowTemps.Add(showTemp);
        }
        showTemp.Stop();
        showTemp = null;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // Does nothing unless the effect window is showing, and a copy already in hand is not
        // replaced.
        if (!this.skillEditor.effectWindow.gameObject.activeInHierarchy)
            return;
        skillEditor.scrollRect.enabled = false;
        if (showTemp == null)
        {
            showTemp = GameObject.Instantiate(this.showTempPre, this.transform.root);
            showTemp.transform.position = Vector3.one;
            showTemp.transform.localScale = showTempPre.transform.localScale;
            showTemp.Init(skillEditor, this.prefabs.name);
            showTemp.Play();
        }
    }
}
