/*
 * Runs a SkillInstance outside the editor on the animation-test scene. It starts one animation
 * trigger with a total time of 0.1 s: after two Update calls attack_1 plays and SkillEnd has not
 * fired, while after six the skill has ended. The assembly attribute below runs all tests one at a
 * time, since they share the static host.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class SkillInstanceTests
{
    [Fact]
    public void AnimationTriggerPlaysAndTheSkillEndsAtItsTotalTime()
    {
        Scene.Start("animation-test");
        Edtior_BattleRole role = Host.Find("role_a(Clone)").GetComponent<Edtior_BattleRole>();
        SkillInstance skill = new SkillInstance(role, new List<Edtior_BattleRole>(), new List<Edtior_BattleRole>());
        bool ended = false;
        skill.SkillEnd += () => ended = true;
        skill.Start(new List<string> { "AnimationTrg+0|attack_1+1" }, 0.1f, string.Empty);
        skill.Update();
        skill.Update();
        Assert.Equal("attack_1", role.armatureComponent.animation.lastAnimationName);
        Assert.True(role.armatureComponent.animation.isPlaying);
        Assert.False(ended);
        for (int i = 0; i < 4; i++)
        {
            skill.Update();
        }
        Assert.True(ended);
        Assert.False(skill.isStart);
    }
}
