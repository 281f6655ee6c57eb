/*
 * Moves an effect object in a straight line each tick and checks it for hits against the enemies.
 * It ends when the object leaves the screen or, in Destory mode, on its first new hit. Init splits
 * the args with '*' into a motion part, an activity part and an optional range part. On the first
 * Excute at or after startTime, the object is fetched and its direction is fixed, either toward
 * the first enemy or along the object's own right axis; later ticks move it by dir × speed and
 * check the screen bounds. ActivityRun finds the hits, running every tick in Run mode or when the
 * named skill event is dispatched, and each role is hit at most once until End clears the record.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 直线攻击
/// </summary>
public class StraightAttackTrigger : AbSkillTrigger
{
    private Vector3 rightPos;
    private Vector3 leftPos;
    private string objName;
    /// <summary>
    /// World units moved per Excute call, so the flight speed depends on how often Excute is
    /// called.
    /// </summary>
    private float speed = 0.1f;

    private bool isRun;
    private bool isEvent;

    /// <summary>
    /// Unit direction set once, when the object is first fetched, and kept for the whole flight.
    /// </summary>
    private Vector3 dir = Vector3.zero;
    private ColliderCheck colliderCheck;
    private string eventStr = string.Empty;

    //移动
    private GameObject tempGameObj;
    private bool isDestory = true;
    private bool isSpear;
    /// <summary>
    /// When true, the flight aims at the first enemy's position at launch. It does not track the
    /// enemy afterwards.
    /// </summary>
    private bool isPointEnemy;

    //碰撞记录
    List<Edtior_BattleRole> record = new List<Edtior_BattleRole>();

    public StraightAttackTrigger(SkillInstance skillInstance) : base(skillInstance)
    {
        skillTriggerType = SkillTriggerType.StraightAttackTrg;
        colliderCheck = new ColliderCheck();
        colliderCheck.isDraw = true;
    }

    public override void Init(string operation, float startTime)
    {
        this.startTime = startTime;
        Debug.Log("StraightTrigger:" + operation);
        string[] tempSplit = operation.Split('*');
        // isExcute is set only inside ParseStraight, so the trigger needs at least two '*' parts
        // and at least three '+' fields in the first part to become active.
        if (tempSplit.Length >= 2)
        {
            ParseStraight(tempSplit[0]);
            ParseActivity(tempSplit[1]);

            if (tempSplit.Length > 2)
                ParseRange(tempSplit[2]);
        }

        rightPos = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, 0));
        leftPos = Camera.main.ScreenToWorldPoint(new Vector3(0, 0));
    }

    public void ParseStraight(string str)
    {
        string[] tempSplit = str.Split('+');
        // Expects "name+speed+Destory|Spear[+pointEnemy]". Fewer than three fields leave the
        // trigger inactive.
        if (tempSplit.Length > 2)
        {
            objName = tempSplit[0];
           
            float tempSpeed = 0;
            if (float.TryParse(tempSplit[1], out tempSpeed))
            {
                speed = tempSpeed;
            }

            if (tempSplit[2] == "Destory")
            {
                isDestory = true;
                isSpear = false;
            }

            if (tempSplit[2] == "Spear")
            {
                isSpear = true;
                isDestory = false;
            }


            if (tempSplit.Length >= 4)
            {
                // bool.TryParse accepts "true" or "false" in any letter case. Any other text sets
                // isPointEnemy to false.
                bool.TryParse(tempSplit[3], out isPointEnemy);
            }

            isExcute = true;

        }
    }

    /// <summary>
    /// 活动类型
    /// </summary>
    /// <param name="str"></param>
    public void ParseActivity(string str)
    {
        string tempStr = str.Replace('(', ' ').Replace(')', ' ').Trim();
        string[] tempSplit = tempStr.Split(',');
        if (tempSplit.Length > 0)
        {

            if (tempSplit[0] == "EventOp")
            {
                isEvent = true;
                eventStr = tempSplit[1];

                if (eventStr != string.Empty)
                {
                    skillInstance.AddEvent(eventStr, ActivityRun);
                }

            }

            if (tempSplit[0] == "Run")
            {
                isRun = true;
            }
        }
    }

    public void ParseRange(string str)
    {
        string[] tempSplit = str.Split('+');
        if (tempSplit.Length > 1)
        {
            colliderCheck.Init(tempSplit[0], tempSplit[1], skillInstance.excuteBattle);
        }
    }

    public void ActivityRun()
    {
        if (colliderCheck != null)
        {

            List<Edtior_BattleRole> findList = colliderCheck.CheckObject(skillInstance.excuteBattle, skillInstance.enemyList);

            if (findList.Count > 0)
            {
                for (int i = 0; i < findList.Count; i++)
                {

                    Edtior_BattleRole hitBattle = findList[i];

                    // Roles already in record are skipped, so a role stays inside the range across
                    // ticks without being hit again.
                    if (!record.Contains(hitBattle))
                    {
                        Debug.Log("碰撞:" + findList.Count);
                        Vector3 hitPos = hitBattle.transform.position;
                        string hitPerfabs = skillInstance.hitPrefabs;
                        record.Add(hitBattle);

                        if (hitPerfabs != string.Empty)
                        {
                            if (SkillEditor.effectPrefabs.ContainsKey(hitPerfabs))
                            {
                                GameObject effectPrefab = SkillEditor.effectPrefabs[hitPerfabs];
                                GameObject effectObj = GameObject.Instantiate(effectPrefab, hitPos + Vector3.up, effectPrefab.transform.rotation);
                                ParticleSystem[] systems = effectObj.GetComponentsInChildren<ParticleSystem>();
                                for (int j = 0; j < systems.Length; j++)
                                {
                                    Renderer renderer = systems[j].GetComponent<Renderer>();
                                    renderer.sortingLayerName = "Top";
                                    renderer.sortingOrder = 0;
                                }
                            }
                        }

                        // In Destory mode, the first new hit ends the trigger and stops the loop,
                        // so later roles in the same findList are not hit. Spear mode keeps flying
                        // and hits every new role.
                        if (isDestory)
                        {
                            End();
                            break;
                        }
                    }

                }
            }
        }
    }

    public override void Excute(float tempCurrentTime)
    {
        if (tempCurrentTime >= startTime && isExcute)
        {
            //实例化
            if (tempGameObj != null)
            {
                // dir is a world direction, so it is applied in world space.
                tempGameObj.transform.Translate(dir * speed, Space.World);
                // Bounds are checked only after a move, not on the tick that fetches the object.
                BoundingController();
            }
            else
            {
                // The object is fetched only while tempGameObj is null. After End clears it,
                // isExcute is false, so the object is not fetched again.
                tempGameObj = skillInstance.GetInstanceEffectObj(objName);
               

                if (tempGameObj != null)
                {
                    if (isPointEnemy)
                    {
                        Edtior_BattleRole enemy = skillInstance.enemyList[0];
                        dir = Vector3.Normalize(enemy.transform.position - tempGameObj.gameObject.transform.position); //计算绝对方向
                        Debug.Log("方向:" + dir);
                    }
                    else
                    {
                        // Uses the object's right axis at the moment it is fetched.
                        dir = tempGameObj.gameObject.transform.right;
                    }

                    if (colliderCheck != null)
                        colliderCheck.SetRelativeObj(tempGameObj);
                }
            }

            //直接触发动作
            if (isRun)
            {
                // In Run mode, the hit check also runs on the fetch tick, before the first move.
                ActivityRun();
            }
        }
    }

    /// <summary>
    /// 边界控制
    /// </summary>
    public void BoundingController()
    {
        if (tempGameObj != null)
        {
            Vector3 tempPos = tempGameObj.transform.position;
            if (tempPos.x > rightPos.x)
            {
                End();
            }
            if (tempPos.x < leftPos.x)
            {
                End();
            }
        }
    }

    public override void End()
    {
        isExcute = false;
        if (tempGameObj != null)
        {
            // The object is only hidden, not destroyed.
            tempGameObj.SetActive(false);
            tempGameObj = null;
        }
        if (colliderCheck != null)
        {
            colliderCheck.Clear();
        }
        record.Clear();
    }
}
