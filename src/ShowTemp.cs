/*
 * An effect instance placed on the editor's stage at a timeline time. Both Init forms take a
 * prefab from SkillEditor.effectPrefabs, make an instance as a child, set up its DragonBones
 * armature and particle systems, and record its length in TotleTime. The two-argument form also
 * builds a unique name and informs the effect window. Scale, rotation, speed and sort order are
 * properties that act on the live instance. Pressing the effect passes it to the editor windows
 * that are open and starts a drag, and GetOperationStr encodes its settings as a record string.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ShowTemp : MonoBehaviour, IPointerUpHandler, IPointerDownHandler
{
    private DragonBones.UnityArmatureComponent armatureComponent;
    private ParticleSystem[] particleSystems;

    public GameObject prefabs;
    /// <summary>
    /// The live instance made from prefabs; the property setters affect it only after Init has
    /// created it.
    /// </summary>
    private GameObject effectObj;
    public Image image;

    private bool isMove = false;
    private string animationName;

    /// <summary>
    /// The effect's length in seconds: the named animation's duration if the armature has one, then
    /// overwritten by the longest particle duration when particles exist, because
    /// InitParticleSystem runs last.
    /// </summary>
    public float TotleTime;
    /// <summary>
    /// The timeline time at which this effect starts; PlayGoToTime measures from it.
    /// </summary>
    public float time;
    /// <summary>
    /// The instance's identifier in records, not necessarily the prefab name: the four-argument
    /// Init takes the caller's objectId, and the other form builds name$stamp.
    /// </summary>
    public string prefabsName = string.Empty;

    /// <summary>
    /// These backing values start at 1, so an effect that is never edited writes 1 for each of them
    /// in GetOperationStr.
    /// </summary>
    private float scaleF = 1;
    private float rotationZ = 1;
    private float playSpeed = 1;
    private int sortIndex = 1;
    public string Tip = string.Empty;

    private SkillEditor skillEditor;

    public float ScaleF
    {
        get
        {
            return scaleF;
        }
        set
        {
            scaleF = value;
            // Applies a uniform scale to the instance and a start-size multiplier to every
            // particle system; before Init only the stored value changes.
            if (effectObj != null)
            {
                effectObj.transform.localScale = new Vector3(scaleF, scaleF, scaleF);
            }
            if (particleSystems != null && particleSystems.Length > 0)
            {
                SetParticalSize(scaleF);
            }
        }
    }
    public float RotationZ
    {
        get
        {
            return rotationZ;
        }
        set
        {
            rotationZ = value;
            if (effectObj != null)
            {
                // Only z is replaced; x and y are read back from the current world rotation and
                // kept.
                Vector3 rotation = effectObj.transform.rotation.eulerAngles;
                rotation.z = rotationZ;
                effectObj.transform.rotation = Quaternion.Euler(rotation);
            }
        }
    }
    public float PlaySpeed
    {
        get
        {
            return playSpeed;
        }
        set
        {
            playSpeed = value;
            if (effectObj != null && this.armatureComponent != null)
            {
                // The armature's time scale follows playSpeed.
                this.armatureComponent.armature.animation.timeScale = playSpeed;
            }
            if (particleSystems != null && particleSystems.Length > 0)
            {
                ParticleSystem mainSys = particleSystems[0];
                ParticleSystem lastSys = mainSys;
                for (int i = 0; i < particleSystems.Length; i++)
                {
                    ParticleSystem sys = particleSystems[i];
                    float mainTime = sys.main.duration;
                    float lastTime = lastSys.main.duration;
                    if (mainTime > lastTime)
                    {
                        lastSys = sys;
                    }
                }
                ParticleSystem.MainModule main = lastSys.main;
                main.duration = time;
                main.startLifetime = new ParticleSystem.MinMaxCurve(time);
            }
        }
    }

    public int SortInder
    {
        get
        {
            return sortIndex;
        }
        set
        {
            // Applied to the armature and to every particle renderer; the stored value changes
            // even when neither exists.
            if (armatureComponent != null)
            {
                armatureComponent.sortingOrder = value;
            }

            if (particleSystems != null && particleSystems.Length > 0)
            {
                for (int i = 0; i < particleSystems.Length; i++)
                {
                    ParticleSystem sys = particleSystems[i];
                    Renderer ren = sys.GetComponent<Renderer>();
                    if (ren != null)
                    {
                        ren.sortingOrder = value;
                    }
                }
            }
            sortIndex = value;
        }
    }
    void Awake()
    {
        image = GetComponentInChildren<Image>();
    }

    public void Init(SkillEditor skillEditor, string objectId, string prefabsName, float playTime)
    {
        // The prefab is looked up by name in the editor's static effectPrefabs table.
        prefabs = SkillEditor.effectPrefabs[prefabsName];
        this.prefabsName = objectId;
        // Unlike the two-argument Init, this form takes the id and start time from the caller and
        // leaves the effect window alone.
        this.time = playTime;
        this.skillEditor = skillEditor;
        effectObj = GameObject.Instantiate(prefabs);
        particleSystems = effectObj.GetComponentsInChildren<ParticleSystem>();

        // The instance is parented after it is made, then placed at local (1,1,1) with the
        // prefab's world rotation.
        effectObj.transform.SetParent(this.transform);
        effectObj.transform.localPosition = Vector3.one;
        effectObj.transform.rotation = prefabs.transform.rotation;
        InitDragon(effectObj);
        InitParticleSystem(particleSystems);
    }

    public void InitDragon(GameObject obj)
    {
        this.armatureComponent = obj.GetComponent<DragonBones.UnityArmatureComponent>();
        if (this.armatureComponent != null)
        {
            animationName = this.armatureComponent.animationName;
            // Play runs only when the armature names an animation, and TotleTime is set only when
            // that name is among its animations.
            if (animationName != null)
            {
                Play();
                if (this.armatureComponent.armature.animation.animations.ContainsKey(animationName))
                {
                    this.TotleTime = this.armatureComponent.armature.animation.animations[animationName].duration;
                }
            }
            armatureComponent.sortingLayerName = "Top";
            RectTransform rect = this.image.GetComponent<RectTransform>();
            this.armatureComponent.transform.position = rect.position;
        }
    }

    public void InitParticleSystem(ParticleSystem[] particles)
    {
        if (particles != null && particles.Length > 0)
        {
            this.TotleTime = GetParticleTime();
            for (int i = 0; i < particles.Length; i++)
            {
                Renderer sprite = particles[i].GetComponent<Renderer>();
                if (sprite != null)
                {
                    sprite.sortingLayerName = "Top";
                }
            }
        }
    }

    public void Init(SkillEditor skillEditor, string prefabsStr)
    {
        prefabs = SkillEditor.effectPrefabs[prefabsStr];
        // For example, prefab "Fire" with stamp 123456 gives "Fire$123456"; the stamp keeps two
        // copies of one prefab apart unless both are made in the same millisecond.
        prefabsName = prefabs.name + "$" + GetTimeStamp();
        // The effect window is initialised before the instance exists, so it receives only the
        // name and this component.
        if (skillEditor.effectWindow.gameObject.activeInHierarchy)
        {
            skillEditor.effectWindow.Init(prefabsName, this);
        }
        this.skillEditor = skillEditor;
        effectObj = GameObject.Instantiate(prefabs);
        particleSystems = effectObj.GetComponentsInChildren<ParticleSystem>();

        effectObj.transform.SetParent(this.transform);
        effectObj.transform.localPosition = Vector3.one;
        effectObj.transform.rotation = prefabs.transform.rotation;
        InitDragon(effectObj);
        InitParticleSystem(particleSystems);
    }

    public void PlayGoToTime(float time)
    {
        // Time into the effect: a start of 1.5 and a requested time of 2.0 give dt 0.5.
        float dt = time - this.time;
        if (this.armatureComponent != null)
        {

            this.armatureComponent.armature.animation.Reset();
            // Scaled by playSpeed, so at speed 2 those 0.5 timeline seconds become 1 second of
            // animation; at or beyond TotleTime the armature is left reset instead of posed.
            float temptime = dt * playSpeed;
            if (temptime < this.TotleTime)
            {
                if (this.armatureComponent != null)
                {
                    // Jumps to that time playing once, then stops so the armature holds the frame.
                    DragonBones.AnimationState animationState = this.armatureComponent.armature.animation.GotoAndPlayByTime(animationName, temptime, 1);
                    if (animationState != null)
                    {
                        animationState.Stop();
                    }
                }
            }
        }
        if (particleSystems != null && particleSystems.Length > 0)
        {
            // Only the first system is simulated, with its children and from a restart, so the
            // particles show exactly dt seconds of play.
            particleSystems[0].Simulate(dt, true);
        }
    }

    public void Play()
    {
        if (this.armatureComponent != null)
        {
            this.armatureComponent.armature.animation.Play(this.animationName, 0);
        }

        if (particleSystems != null && particleSystems.Length > 0)
        {
            for (int i = 0; i < particleSystems.Length; i++)
            {
                ParticleSystem.MainModule main = particleSystems[i].main;
                // Loop is set on every system, but only the first is started, together with any
                // systems nested under it.
                main.loop = true;
            }
            particleSystems[0].Play();
        }
    }

    public void Stop()
    {
        if (this.armatureComponent != null)
        {
            // Reset clears the armature's animation states.
            this.armatureComponent.armature.animation.Reset();
        }

        if (particleSystems != null && particleSystems.Length > 0)
        {
            particleSystems[0].Stop();
        }
    }

    public void SetParticalSize(float size)
    {
        for (int i = 0; i < particleSystems.Length; i++)
        {
            ParticleSystem sys = particleSystems[i];
            ParticleSystem.MainModule mainSys = sys.main;
            mainSys.startSizeMultiplier = size;
        }
    }

    public float GetParticleTime()
    {
        // Returns the longest main duration, and a tie keeps the earlier system; the array must be
        // non-empty, which InitParticleSystem checks before calling.
        ParticleSystem mainSys = particleSystems[0];
        for (int i = 0; i < particleSystems.Length; i++)
        {
            ParticleSystem sys = particleSystems[i];
            float mainTime = sys.main.duration;
            float lastTime = mainSys.main.duration;
            if (mainTime > lastTime)
            {
                mainSys = sys;
            }
        }
        return mainSys.main.duration;
    }

    public static string GetTimeStamp()
    {
        // Whole milliseconds since the Unix epoch in UTC, as a decimal string.
        return Convert.ToInt64((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalMilliseconds).ToString();
    }

    public string GetOperationStr()
    {
        // Offset from this effect to the editor's role, so the record stores a position relative
        // to the role.
        Vector3 vec = skillEditor.Edtior_Battle.transform.position - this.transform.position;
        Tip = "特效|时间:" + this.time + "|生成物体:" + prefabsName + "|缩放:" + scaleF + "|旋转Z:" + rotationZ + "|倍速:|" + playSpeed;
        // Fields are joined by '+', with '|' between time and name:
        // EffectTrg+time|name+x+y+z+scale+rotZ+speed+sort. With time 0.5, name Fire$123456, offset
        // (1,0,0) and default settings, this gives EffectTrg+0.5|Fire$123456+1+0+0+1+1+1+1.
        string operationFormat = "EffectTrg+"+this.time+"|"+prefabsName+"+"+vec.x+"+"+vec.y+"+"+vec.z+"+"+scaleF+"+"+rotationZ+"+"+
                                playSpeed+"+"+sortIndex;
        // The editor is asked to delete the Trigger record of kind EffectTrg for this name before
        // the new string is returned; Tip is refreshed above for display.
        skillEditor.DeleteRecordData("Trigger", "EffectTrg", prefabsName);
        return operationFormat;
    }

    public void Update()
    {
        // While the effect is held, it follows the mouse in the root canvas's local space.
        if (isMove)
        {
            Vector3 mousePos = Input.mousePosition;
            Vector2 pos;
            if (RectTransformUtility.ScreenPointToLocalPointInRectangle(this.transform.root.GetComponent<RectTransform>(), mousePos, Camera.main, out pos))
            {
                this.transform.localPosition = pos;
            }
        }
    }

    public void End()
    {
        isMove = false;
        if (this.armatureComponent != null)
        {
            // Disposes the armature and hides the object at once; Destroy then removes it at the
            // end of the frame.
            this.armatureComponent.Dispose(true);
        }
        if (this.gameObject != null)
        {
            this.gameObject.SetActive(false);
        }
        GameObject.Destroy(this.gameObject);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // Each open editor window receives this effect, then the editor selects it as both the
        // current effect and the follow target, and the drag starts.
        if (this.skillEditor.straightWindow.gameObject.activeInHierarchy)
        {
            this.skillEditor.straightWindow.SetShowTemp(this);
        }

        if (this.skillEditor.hitWindow.gameObject.activeInHierarchy)
        {
            this.skillEditor.hitWindow.SetHitPrefabs(this.prefabs);
        }
        if (this.skillEditor.effectWindow.gameObject.activeInHierarchy)
        {
            this.skillEditor.effectWindow.Init(prefabsName, this);
        }
        if (this.skillEditor.curveAttackWindow.gameObject.activeInHierarchy)
        {
            this.skillEditor.curveAttackWindow.SelectShowTemp(this);
        }

        if (this.skillEditor.summonWindow.gameObject.activeInHierarchy)
        {
            this.skillEditor.summonWindow.SelectShowTemp(this);
        }

        skillEditor.SelectShowTemp(this);
        skillEditor.SelectFlowTarget(this);

        isMove = true;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        isMove = false;
    }
}
