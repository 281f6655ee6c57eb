/*
 * Defines the trigger type names and the base class that skill triggers share. These names are the
 * keys SkillInstance.CreateTrigger switches on and the first field of each operation string. Each
 * subclass stores its own name in skillTriggerType. AbSkillTrigger holds the owning instance, the
 * start time and isExcute. The instance uses isExcute both to drop finished triggers and to pick
 * idle ones from its pool, so Init sets it true and End sets it false.
 */
using UnityEngine;


public class SkillTriggerType
{
    public const string StraightAttackTrg = "StraightAttackTrg";
    public const string EffectTrg = "EffectTrg";
    public const string AnimationTrg = "AnimationTrg";
    public const string CheckColliderTrg = "CheckColliderTrg";
    public const string EventTrg = "EventTrg";
    public const string None = "None";
    public const string CloseBattleTrg = "CloseBattleTrg";
    public const string CurverTrg = "CurverTrg";
    public const string SummoneTrg = "SummoneTrg";
}

/// <summary>
/// 技能触发器
/// </summary>
public abstract class AbSkillTrigger : ISkillTrigger
{
    /// <summary>
    /// Compared against the offset instance time passed to Excute.
    /// </summary>
    public float startTime;
    public bool isExcute = false;
    /// <summary>
    /// Each subclass constructor overwrites this default with its own name.
    /// </summary>
    public string skillTriggerType = SkillTriggerType.AnimationTrg;

    public AbSkillTrigger(SkillInstance skillInstance)
    {
        this.skillInstance = skillInstance;
    }

    public SkillInstance skillInstance { get; set; }

    /// <summary>
    /// Called on every Update while the trigger is in the running list.
    /// </summary>
    public abstract void Excute(float time);
    public abstract void Init(string args, float startTime);

    public abstract void End();

    public string GetSkillTriggerType()
    {
        return skillTriggerType;
    }
}


public class AnimationTrigger : AbSkillTrigger
{
    private float timeScale = 1f;
    private string animation;
    public AnimationTrigger(SkillInstance skillInstance) : base(skillInstance)
    {
        skillTriggerType = SkillTriggerType.AnimationTrg;
    }

    public override void End()
    {
        timeScale = 1f;
        animation = string.Empty;
        isExcute = false;
    }

    /// <summary>
    /// Fires once: the first tick at or after startTime fades in the animation, then End clears
    /// isExcute so later ticks do nothing.
    /// </summary>
    public override void Excute(float currentTime)
    {
        if (startTime <= currentTime && isExcute)
        {
            Debug.Log(timeScale + " 动画速度");
            // Uses the default fade time (-1), one play and layer 0. The returned state is stored
            // on the instance so other code can reach it.
            skillInstance.animationState = skillInstance.excuteBattle.armatureComponent.animation.FadeIn(animation, -1f, 1,0, null);
            if (skillInstance.animationState != null)
            {
                skillInstance.animationState.timeScale = timeScale;
            }
            End();
        }
    }

    /// <summary>
    /// args is "AnimationName+Speed"; without a '+' it plays at speed 1, and an unparsable speed
    /// leaves timeScale 0.
    /// </summary>
    public override void Init(string args, float startTime)
    {
        isExcute = true;
        this.startTime = startTime;
        Debug.Log(startTime + "  AnimationTrigger");
        string[] animationStr = args.Split('+');
        if (animationStr.Length > 0)
        {
            animation = animationStr[0];
            if (animationStr.Length > 1)
            {
                float.TryParse(animationStr[1], out timeScale);
            }
        }
    }
}
