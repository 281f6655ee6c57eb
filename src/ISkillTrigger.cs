/*
 * Trigger contract: Init from an argument string and start time, Excute at a time, End.
 */
using UnityEngine;

public interface ISkillTrigger
{
    void Init(string args,float startTime);
    void Excute(float time);
    void End();
}
