/*
 * Spawns one effect prefab at an offset from the casting role once startTime is reached, and then
 * ends itself. Init reads a '+'-separated list of name, x, y and z offsets, scale, z rotation,
 * play speed and an optional sort order, and turns the offset into a world spawn point. Excute
 * instantiates the prefab named by the part of objName before '$', scales it and its particles,
 * and sets its z rotation and sorting. It plays the last DragonBones animation if the prefab has
 * one, and stores the instance in skillInstance.InstanceEffect under the full objName.
 */
using DragonBones;
using UnityEngine;

/// <summary>
/// 特效触发器
/// </summary>
public class EffectTrigger : AbSkillTrigger
{
    private string objName;
    //位置
    private Vector3 bornPos;
    /// <summary>
    /// Multiplies both the transform scale and the particles' start size. A value of 1 keeps the
    /// prefab's size.
    /// </summary>
    private float scaleF = 1;

    /// <summary>
    /// Replaces the z Euler angle of the prefab's rotation. x and y are kept.
    /// </summary>
    private float rotationF;

    /// <summary>
    /// Multiplies the armature animation's time scale.
    /// </summary>
    private float playSpeed;

    /// <summary>
    /// Sorting order for the particles and the armature on the "Top" layer. It stays 1 when no
    /// eighth field is given.
    /// </summary>
    private int sortIndex = 1;

    public EffectTrigger(SkillInstance skillInstance) : base(skillInstance)
    {
        skillTriggerType = SkillTriggerType.EffectTrg;
    }

    public override void End()
    {
        bornPos = Vector3.zero;   
        objName = null;
        isExcute = false;
    }

    public override void Excute(float currentTime)
    {

        if (startTime <= currentTime && isExcute)
        {


            // Only names containing a '$' are spawned. The part before it is the prefab key, while
            // the whole string is the key under which the instance is stored.
            var tempStrArray = objName.Split('$');

            if (tempStrArray.Length >= 2)
            {
                var instanceName = tempStrArray[0];
                if (SkillEditor.effectPrefabs.ContainsKey(instanceName))
                {
                    var prefab = SkillEditor.effectPrefabs[instanceName];
                    GameObject instanceObj = GameObject.Instantiate(prefab, bornPos, prefab.transform.rotation);

                    instanceObj.transform.localScale *= scaleF;

                    var rotation = instanceObj.transform.rotation.eulerAngles;
                    rotation.z = rotationF;

                    instanceObj.transform.rotation = Quaternion.Euler(rotation);

                    Debug.Log("生成特效:" + instanceName + "  " + instanceObj.gameObject.activeInHierarchy);


                    var particles = instanceObj.GetComponentsInChildren<ParticleSystem>();
                    UnityArmatureComponent uiAnimation = instanceObj.GetComponentInChildren<UnityArmatureComponent>();
                    if (particles.Length > 0)
                    {
                        for (int i = 0; i < particles.Length; i++)
                        {
                            var render = particles[i].GetComponent<Renderer>();
                            render.sortingLayerName = "Top";
                            render.sortingOrder = sortIndex;
                        }

                        for (int i = 0; i < particles.Length; i++)
                        {
                            var itemParticle = particles[i];
                            var main = itemParticle.main;
                            // The prefab's own start size is scaled by scaleF, as the transform
                            // is.
                            main.startSizeMultiplier *= scaleF;
                        }
                    }

                    if (uiAnimation != null)
                    {
                        //播放最后一个动画
                        uiAnimation.armature.animation.Play(
                            uiAnimation.armature.animation.lastAnimationName,
                            1);

                        uiAnimation.animation.timeScale *= playSpeed;
                        uiAnimation.sortingLayerName = "Top";
                        uiAnimation.sortingOrder = sortIndex;
                    }

                    skillInstance.InstanceEffect.Add(objName, instanceObj);


                }
            }

            // End runs whether or not a prefab was found, so each Init spawns at most one effect.
            End();
        }
    }

    public override void Init(string args, float startTime)
    {
        isExcute = true;
        this.startTime = startTime;

        string[] tempSplit = args.Split('+');
        if (tempSplit.Length > 0)
        {
            objName = tempSplit[0];
            //偏移位置
            float x = 0;
            float y = 0;
            float z = 0;

            float.TryParse(tempSplit[1], out x);
            float.TryParse(tempSplit[2], out y);
            float.TryParse(tempSplit[3], out z);
            // scaleF, rotationF and playSpeed are written directly by TryParse, which sets them to
            // 0 when a field does not parse.
            float.TryParse(tempSplit[4], out scaleF);
            float.TryParse(tempSplit[5], out rotationF);
            float.TryParse(tempSplit[6], out playSpeed);

            if (tempSplit.Length > 7) //新增排序值
                int.TryParse(tempSplit[7], out sortIndex);

            Vector3 originPos = new Vector3(x, y, z);

            Edtior_BattleRole excuteRole = skillInstance.excuteBattle;
            Vector3 rolePos = excuteRole.transform.position;
            //方向调整
            if (skillInstance.isReverse)
            {
                // A reversed skill mirrors the x offset.
                originPos.x = -originPos.x;
            }

            // The offset is subtracted from the role's position. An offset of (1,0,0) on a role at
            // (5,2,0) spawns at (4,2,0), or at (6,2,0) when the skill is reversed.
            bornPos = rolePos - originPos;
        }

    }

}
