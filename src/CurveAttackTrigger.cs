/*
 * Fires an effect object along a quadratic Bézier arc from its current position to the first
 * enemy, and spawns a hit effect once for each role the collider check finds. Init splits the args
 * with '*' and passes the parts to ParseCurver, ParseActivity and ParseRange, which set the object
 * name, tween duration, arc height, activity mode and collider range; Init must run before Excute.
 * On the first Excute at or after startTime, the effect object is fetched, the path is written
 * into points and a DOTween path tween starts. The tween's update hook turns the object along its
 * motion, and its completion hook runs the hit check. End kills the tween, hides the object and
 * clears the hit record, so the same roles can be hit again after a restart.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 曲线攻击类型
/// </summary>
public class CurveAttackTrigger : AbSkillTrigger
{
    /// <summary>
    /// Finds enemies in range of the effect object. It is bound to the object with SetRelativeObj
    /// in ParseCurver and again when the tween starts.
    /// </summary>
    private ColliderCheck colliderCheck;
    private string eventStr = string.Empty;
    private string objName;
    /// <summary>
    /// Passed to DOPath as the tween duration, so a larger value makes the flight slower.
    /// ParseCurver overwrites it only when the second field parses as a float.
    /// </summary>
    private float speed = 0.1f;
    /// <summary>
    /// Added to the midpoint of start and target to give the Bézier control point. Only its y is
    /// ever set.
    /// </summary>
    private Vector3 height = Vector3.up;
    //碰撞记录
    private List<Edtior_BattleRole> record = new List<Edtior_BattleRole>();

    /// <summary>
    /// Last position seen by OnUpdata. The zero vector counts as unset, so no rotation happens
    /// while it is zero.
    /// </summary>
    private Vector3 prePos = Vector3.zero;

    private Vector3 startPos = Vector3.zero;
    /// <summary>
    /// Fixed buffer that GetCurvePonints fills in place, so pointsCount must not be larger than its
    /// length of 10.
    /// </summary>
    private Vector3[] points = new Vector3[10];

    /// <summary>
    /// Set by a "Run" activity. Then every Excute tick at or after startTime runs the hit check,
    /// not only the tween's completion.
    /// </summary>
    private bool isRun;
    private bool isEvent;

    //移动
    private GameObject tempGameObj;
    /// <summary>
    /// Null until the first Excute at or after startTime starts the path tween. The null check in
    /// Excute keeps the tween from being started twice.
    /// </summary>
    private Tweener tweener;
    private bool isDestory = true;
    private bool isSpear;

    private Vector3 rightPos;
    private Vector3 leftPos;
    /// <summary>
    /// Sets the trigger type and creates the collider check that ParseRange, ParseCurver and
    /// ActivityRun use.
    /// </summary>
    public CurveAttackTrigger(SkillInstance skillInstance) : base(skillInstance)
    {
        skillTriggerType = SkillTriggerType.CurverTrg;
        colliderCheck = new ColliderCheck();
    }

    //终止
    public override void End()
    {
        // With isExcute false and tweener null, later Excute calls do not start a new tween.
        isExcute = false;
        if (tweener != null)
        {
            // Killing the tween stops its onUpdate and onComplete callbacks, so an ended trigger
            // no longer runs ActivityRun from the tween.
            tweener.Kill();
            tweener = null;
        }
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

    public override void Excute(float time)
    {

        if (time >= startTime && isExcute)
        {

            // Only the first enemy is used as the target, so enemyList must hold at least one role
            // by this point.
            Edtior_BattleRole enemy = skillInstance.enemyList[0];

            //脚本实例化
            if (tweener == null)
            {
                tempGameObj = skillInstance.GetInstanceEffectObj(objName);

                if (tempGameObj != null)
                {
                   

                    startPos = tempGameObj.transform.position;
                    // The start keeps the object's x and y but takes the enemy's z, and the object
                    // is moved there, so the whole path lies in the enemy's depth plane.
                    startPos.z = enemy.transform.position.z;
                    tempGameObj.transform.position = startPos;
                    // With 10 points, samples fall at t = 0, 1/9 up to 1, so the path ends at the
                    // enemy.
                    GetCurvePonints(startPos, height, enemy.transform.position, 10);
                    // PathType.Linear joins the sampled points with straight segments, so the arc
                    // is only as smooth as the ten samples make it.
                    tweener = tempGameObj.transform.DOPath(points, speed, PathType.Linear, PathMode.Full3D, 10);                 
                    tweener.onUpdate = OnUpdata;
                    tweener.onComplete = ActivityRun;

                    // prePos is seeded with the start position, so the first update already has a
                    // previous point to aim from.
                    prePos = tempGameObj.transform.position;
                    if (colliderCheck != null)
                        colliderCheck.SetRelativeObj(tempGameObj);
                }
            }
  
            if (isRun)
            {
                ActivityRun();
            }
        }
    }

    /// <summary>
    /// Points the object's local x axis along the step from the last seen position to the current
    /// one, so the sprite turns to follow the arc.
    /// </summary>
    public void OnUpdata()
    {
        Debug.Log("移动 》》》》》》》》》》》》》》》》》");
        //模拟自动旋转方向
        if (prePos != Vector3.zero)
        {
            Vector3 dir = Vector3.Normalize(tempGameObj.transform.position - prePos);
            tempGameObj.transform.right = dir;
            prePos = tempGameObj.transform.position;
        }
    }


    /// <summary>
    /// 获取曲线
    /// </summary>
    /// <param name="start"></param>
    /// <param name="target"></param>
    /// <returns></returns>
    private Vector3[] GetCurvePonints(Vector3 start, Vector3 high, Vector3 target, int pointsCount = 10)
    {
        //分段
        for (int i = 0; i < pointsCount; i++)
        {
            // The control point is the midpoint plus height. For a start at (0,0), a target at
            // (4,0) and height (0,3,0), the control point is (2,3) and the peak at t = 0.5 comes
            // to (2,1.5).
            Vector3 tempPos = BezierCurve(start, (start + target) * 0.5f + high, target, i * (1f / (pointsCount - 1)));
            // Writes into the shared points field, so each call overwrites the previous path. The
            // returned array is that same field.
            points[i] = tempPos;
        }
        return points;
    }

    /// <summary>
    /// 贝塞尔曲线
    /// </summary>
    /// <param name="P0">Start Point.</param>
    /// <param name="P1">控制点</param>
    /// <param name="P2">目标点</param>
    /// <param name="t">分段</param>
    /// <returns></returns>
    public static Vector3 BezierCurve(Vector3 P0, Vector3 P1, Vector3 P2, float t)
    {
        // Quadratic Bézier (1-t)²·P0 + 2t(1-t)·P1 + t²·P2, which gives P0 at t = 0 and P2 at t =
        // 1. For P0 = (0,0), P1 = (2,3), P2 = (4,0) at t = 0.25, the weights are 0.5625, 0.375 and
        // 0.0625, giving (0.75 + 0.25, 0.375·3) = (1, 1.125).
        return P0 * (1 - t) * (1 - t) + 2 * t * (1 - t) * P1 + t * t * P2;
    }

    /// <summary>
    /// 边界控制
    /// </summary>
    public void BoundingController()
    {
        // Ends the trigger once the object's x passes either screen edge captured in Init. y is
        // not bounded.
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

    /// <summary>
    /// The args take the form "curve*activity[*range]". Without a range part, ColliderCheck keeps its
    /// default setup.
    /// </summary>
    public override void Init(string args, float startTime)
    {
        this.startTime = startTime;
        Debug.Log("曲线触发器:" + args);
        // Args with fewer than two '*' parts leave isExcute false, so Excute does nothing.
        string[] tempSplit = args.Split('*');
        if (tempSplit.Length >= 2)
        {
            ParseCurver(tempSplit[0]);
            ParseActivity(tempSplit[1]);
            if (tempSplit.Length > 2)
                ParseRange(tempSplit[2]);
            isExcute = true;
        }

        // The screen edges are turned into world x once, at init time, so later camera moves do
        // not change the bounds that BoundingController uses.
        rightPos = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, 0));
        leftPos = Camera.main.ScreenToWorldPoint(new Vector3(0, 0));
    }

    /// <summary>
    /// 曲线类型
    /// </summary>
    /// <param name="str"></param>
    public void ParseCurver(string str)
    {
        // Expects "name+duration+height+Destory|Spear". Only the y of height is parsed; x and z
        // stay 0, so the arc keeps to the enemy's depth plane.
        string[] tempSplit = str.Split('+');
        if (tempSplit.Length > 0)
        {
            objName = tempSplit[0];
            float tempSpeed = 0;
            if (float.TryParse(tempSplit[1], out tempSpeed))
            {
                speed = tempSpeed;
            }

            float tempHigh = 0;
            if (float.TryParse(tempSplit[2], out tempHigh))
            {
                height.y = tempHigh;
            }

            // Destory and Spear exclude each other. Any other word leaves the flags as they were,
            // which by default is isDestory true and isSpear false.
            if (tempSplit[3] == "Destory")
            {
                isDestory = true;
                isSpear = false;
            }
            if (tempSplit[3] == "Spear")
            {
                isSpear = true;
                isDestory = false;
            }

            // The object is fetched here too, so the collider check is bound before Excute runs.
            // Excute fetches it again when it starts the tween.
            tempGameObj = skillInstance.GetInstanceEffectObj(objName);

            if (tempGameObj != null)
            {
                startPos = tempGameObj.transform.position;
                if (colliderCheck != null)
                    colliderCheck.SetRelativeObj(tempGameObj);
            }


        }
    }

    /// <summary>
    /// 活动类型
    /// </summary>
    /// <param name="str"></param>
    public void ParseActivity(string str)
    {
        // Parentheses become spaces and are trimmed away, so "(EventOp,name)" splits into
        // "EventOp" and "name".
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
                    // Registers ActivityRun under the event name, so the hit check runs whenever
                    // the skill dispatches that event.
                    skillInstance.AddEvent(eventStr, ActivityRun);
                }

            }

            if (tempSplit[0] == "Run")
            {
                isRun = true;
            }
        }
    }

    /// <summary>
    /// Asks the collider check for enemies in range and handles each role once. A role already in
    /// record is skipped until End clears the list.
    /// </summary>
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

                    if (!record.Contains(hitBattle))
                    {
                        Debug.Log("发送碰撞:" + findList.Count);
                        Vector3 hitPos = hitBattle.transform.position;
                        string hitPerfabs = skillInstance.hitPrefabs;
                        // The role is recorded before the effect lookup, so it counts as hit even
                        // when no hit prefab is set or found.
                        record.Add(hitBattle);

                        if (hitPerfabs != string.Empty)
                        {
                            if (SkillEditor.effectPrefabs.ContainsKey(hitPerfabs))
                            {
                                GameObject effectPrefab = SkillEditor.effectPrefabs[hitPerfabs];
                                // The hit effect is spawned one unit above the role with the
                                // prefab's own rotation, and is not tracked afterwards.
                                GameObject effectObj = GameObject.Instantiate(effectPrefab, hitPos + Vector3.up, effectPrefab.transform.rotation);
                                ParticleSystem[] systems = effectObj.GetComponentsInChildren<ParticleSystem>();
                                for (int j = 0; j < systems.Length; j++)
                                {
                                    Renderer renderer = systems[j].GetComponent<Renderer>();
                                    // Every particle renderer of the hit effect is put on the
                                    // "Top" sorting layer at order 0.
                                    renderer.sortingLayerName = "Top";
                                    renderer.sortingOrder = 0;
                                }
                            }
                        }
                    }

                }
            }
        }

    }

    public void ParseRange(string str)
    {
        string[] tempSplit = str.Split('+');
        if (tempSplit.Length > 1)
        {
            // The range takes the form "a+b" and both parts go to ColliderCheck.Init. A string
            // without a '+' is not read.
            colliderCheck.Init(tempSplit[0], tempSplit[1], skillInstance.excuteBattle);
        }
    }
}
