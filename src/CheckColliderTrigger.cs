/*
 * Builds a rectangle of marker objects around a point once its start time is reached, draws the
 * outline with a LineRenderer each tick, and reports roles from the skill's enemy or self list
 * that are inside it, within attack distance, or all of them. Init stores the four '+'-separated
 * argument parts and creates the line object. The first Excute at or after startTime parses those
 * parts, optionally ties the centre to a named instance effect, and creates the markers. Later
 * ticks move the centre with that effect and run the checks. Each new hit becomes a
 * ColliderDataEditor added to the skill instance, followed by a "Collider" event dispatch. End
 * destroys the markers and the line and resets every flag, so SkillInstance can reuse the trigger.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Target names matched against the first '+' part of the args; "None" or any other text sets no
/// target flag.
/// </summary>
public class CheckTarget
{
    public const string SelfT = "SelfT";
    public const string Enemy = "Enemy";
    public const string Mine = "Mine";
    public const string None = "None";
}

/// <summary>
/// 检查碰撞敌人
/// </summary>
public class CheckColliderTrigger : AbSkillTrigger
{
    // 是否是对方
    public bool isEnemy;
    // 是否是自己
    public bool isSelf;
    // 是否是我们自己方
    public bool isMine;
    // 整个范围
    public bool isAll;
    // 是否碰撞
    public bool isCollider;
    public bool isDistance;

    public string triggerType = CheckTarget.None;

    private GameObject center;
    private GameObject topLeft;
    private GameObject topRight;
    private GameObject bottomLeft;
    private GameObject bottomRight;
    public GameObject FlowTarget;

    string ColliderTemp = "ColliderPoint";


    private string targetStr = string.Empty;
    private string rangeStr = string.Empty;
    private string posStr = string.Empty;
    private string flowStr = string.Empty;


    public bool isDrawLine = true;
    LineRenderer lineRenderer;
    List<Vector3> drawListPoint = new List<Vector3>();
    /// <summary>
    /// Roles already reported during this activation. It is shared by the Collider, Distance and
    /// All passes, so a role is reported at most once until End clears it.
    /// </summary>
    List<Edtior_BattleRole> recordCollider = new List<Edtior_BattleRole>();

    public CheckColliderTrigger(SkillInstance skillInstance) : base(skillInstance)
    {
        skillTriggerType = SkillTriggerType.CheckColliderTrg;
    }

    public override void End()
    {
        isEnemy = false;
        isSelf = false;
        isMine = false;
        isAll = false;
        isCollider = false;
        isDistance = false;
        recordCollider.Clear();
        // Excute starts its one-time setup when center is null, so center must be destroyed and
        // cleared here for the next activation to rebuild the markers.
        GameObject.Destroy(center);
        GameObject.Destroy(topLeft);
        GameObject.Destroy(topRight);
        GameObject.Destroy(bottomLeft);
        GameObject.Destroy(bottomRight);
        center = null;
        topLeft = null;
        topRight = null;
        bottomLeft = null;
        bottomRight = null;
        FlowTarget = null;
        if (lineRenderer != null)
        {
            GameObject.Destroy(lineRenderer.gameObject);
            lineRenderer = null;
        }
        targetStr = string.Empty;
        rangeStr = string.Empty;
        posStr = string.Empty;
        flowStr = string.Empty;
        // With isExcute false, SkillInstance drops this trigger from its running list and can hand
        // it out again from its pool.
        isExcute = false;
    }

    public override void Excute(float time)
    {
        // The center null check makes parsing and marker creation happen only once per activation,
        // on the first tick at or after startTime.
        if (startTime <= time && center == null)
        {
            // 创建碰撞 //检查跟随其他
            if (flowStr != "None")
            {
                // FlowTarget must be resolved before ParsePos, which then uses its position
                // instead of the parsed centre. A name not found in InstanceEffect leaves it null.
                FlowTarget = skillInstance.GetInstanceEffectObj(flowStr);
            }
            ParseTargetStr(targetStr);
            ParseRangeStr(rangeStr);
            ParsePos(posStr);
        }

        if (center != null && FlowTarget != null)
        {
            // Only the centre is moved; the four corners are its children, so the whole rectangle
            // travels with the follow target.
            center.transform.position = FlowTarget.transform.position;
        }

        if (isDrawLine && topLeft != null)
        {
            drawListPoint.Clear();
            drawListPoint.Add(topLeft.transform.position);
            drawListPoint.Add(topRight.transform.position);
            drawListPoint.Add(bottomRight.transform.position);
            drawListPoint.Add(bottomLeft.transform.position);
            // The four corners plus one extra point that repeats the first one, so the outline
            // closes: positionCount becomes 5.
            lineRenderer.positionCount = drawListPoint.Count + 1;
            for (int i = 0; i < drawListPoint.Count; i++)
            {
                lineRenderer.SetPosition(i, drawListPoint[i]);
            }
            if (drawListPoint.Count > 0)
            {
                lineRenderer.SetPosition(drawListPoint.Count, drawListPoint[0]);
            }
        }

        if (center != null)
        {
            CheckCollider();
        }
    }



    /// <summary>
    /// Only Enemy and Mine pick a list; with neither, listRole stays empty and nothing is reported.
    /// Each role is reported once until End.
    /// </summary>
    public void CheckCollider()
    {
        List<Edtior_BattleRole> listRole = new List<Edtior_BattleRole>();
        if (isEnemy)
        {
            listRole = skillInstance.enemyList;
        }

        // If both flags were set, the Mine list assigned here would replace the Enemy list.
        if (isMine)
        {
            listRole = skillInstance.selfList;
        }

        if (isCollider)
        {
            for (int i = 0; i < listRole.Count; i++)
            {
                Edtior_BattleRole role = listRole[i];
                Vector3 pos = role.gameObject.transform.position;
                // This uses the x-span test below, so a role counts as inside whenever its x lies
                // between the two top corners, whatever its height or depth.
                bool isHave = CheckCollider(pos);
                if (isHave && !recordCollider.Contains(role))
                {
                    recordCollider.Add(role);
                    ColliderDataEditor colliderDataEditor = new ColliderDataEditor();
                    colliderDataEditor.Init(triggerType,flowStr, "Collider", role);
                    skillInstance.AddColliderRelative(colliderDataEditor);
                    skillInstance.DispatchEvent("Collider");
                }
            }
        }

        if (isDistance)
        {
            for (int i = 0; i < listRole.Count; i++)
            {
                Edtior_BattleRole role = listRole[i];
                Vector3 pos = role.gameObject.transform.position;
                // Distance is measured from the caster, not from the rectangle, and compared
                // against the caster's AttackDistance.
                bool isHave = CheckDistance(skillInstance.excuteBattle.transform.position, pos, skillInstance.excuteBattle.AttackDistance);
                if (isHave)
                {
                    if (recordCollider.Contains(role))
                    {
                        continue;
                    }
                    recordCollider.Add(role);
                    ColliderDataEditor colliderDataEditor = new ColliderDataEditor();
                    colliderDataEditor.Init(triggerType, flowStr, "Distance", role);
                    skillInstance.AddColliderRelative(colliderDataEditor);
                    skillInstance.DispatchEvent("Collider");
                }
            }
        }


        // All reports every role in the chosen list without any position test.
        if (isAll)
        {
            for (int i = 0; i < listRole.Count; i++)
            {
                Edtior_BattleRole role = listRole[i];
                if (recordCollider.Contains(role))
                {
                    continue;
                }
                recordCollider.Add(role);
                ColliderDataEditor colliderDataEditor = new ColliderDataEditor();
                colliderDataEditor.Init(triggerType, flowStr, "All", role);
                skillInstance.AddColliderRelative(colliderDataEditor);
                skillInstance.DispatchEvent("Collider");
            }
        }
    }


    public bool CheckDistance(Vector3 startPoint, Vector3 endPoint, float range)
    {
        // Height is ignored. For example, (0,5,0) and (3,0,4) are 5 apart, so range 5 counts as a
        // hit because the test is inclusive.
        startPoint.y = 0;
        endPoint.y = 0;
        float distance = Vector3.Distance(startPoint, endPoint);
        if (range >= distance)
        {
            return true;
        }
        return false;
    }


    public bool CheckCollider(Vector3 pos)
    {
        if (center != null)
        {
            // Only the two top corners' x values bound the test. For example, centre x 5 with
            // top-left offset 2 and top-right offset 4 gives left 3 and right 9, so a role at x 7
            // is inside.
            float left = topLeft.transform.position.x;
            float right = topRight.transform.position.x;
            if (left <= pos.x && pos.x <= right)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// 1.创建碰撞对象
    /// 2.创建 用于碰撞的范围
    /// </summary>
    public override void Init(string args, float startTime)
    {
        isExcute = true;
        // Each Init creates a new line object from the "Line" prefab, and End destroys it.
        GameObject line = SkillEditor.effectPrefabs["Line"];
        lineRenderer = GameObject.Instantiate(line).GetComponent<LineRenderer>();
        this.startTime = startTime;
        // The parts are read by index as target, range, position and follow-effect name, for
        // example "Enemy+(None,Collider,None)+(0,0,0,1,1,1,1,1,1,1,1)+None".
        string[] splitArr = args.Split('+');
        if (splitArr.Length > 0)
        {
            targetStr = splitArr[0];
            rangeStr = splitArr[1];
            posStr = splitArr[2];
            // These strings are only parsed later, on the first Excute at or after startTime.
            flowStr = splitArr[3];
        }
    }

    /// <summary>
    /// Only exact, case-sensitive matches set a flag. Nothing is cleared here; End clears the
    /// flags.
    /// </summary>
    public void ParseTargetStr(string str)
    {
        if (str == CheckTarget.Enemy)
        {
            isEnemy = true;
        }

        if (str == CheckTarget.Mine)
        {
            isMine = true;
        }

        if (str == CheckTarget.SelfT)
        {
            isSelf = true;
        }
    }

    public void ParseRangeStr(string str)
    {
        // Parentheses become spaces and only the outer ends are trimmed, so tokens must have no
        // spaces around commas. "(All,Collider,None)" sets isAll and isCollider, while "(All,
        // Collider,None)" sets only isAll.
        string missStr = str.Replace('(', ' ').Replace(')', ' ').Trim();
        string[] splitStr = missStr.Split(',');
        // Each slot maps to one mode: first All, second Collider, third Distance. Fewer than three
        // parts sets nothing.
        if (splitStr.Length >= 3)
        {
            if (splitStr[0] == "All")
            {
                isAll = true;
            }

            if (splitStr[1] == "Collider")
            {
                isCollider = true;
            }

            if (splitStr[2] == "Distance")
            {
                isDistance = true;
            }
        }
    }

    public void ParsePos(string str)
    {
        string missStr = str.Replace('(', ' ').Replace(')', ' ').Trim();
        string[] splitStr = missStr.Split(',');
        Vector3 point = Vector3.zero;
        Vector3 topLeftPos = Vector3.zero;
        Vector3 topRightPos = Vector3.zero;
        Vector3 bottomRightPos = Vector3.zero;
        Vector3 bottomLeftPos = Vector3.zero;
        // The position string needs eleven numbers: centre x, y, z, then x and y offsets for the
        // top-left, top-right, bottom-right and bottom-left corners. With fewer numbers, every
        // marker is created at the world origin.
        if (splitStr.Length >= 11)
        {
            // A follow target overrides the parsed centre, although the first three numbers must
            // still be present.
            if (FlowTarget != null)
            {
                point = FlowTarget.transform.position;
            }
            else
            {
                point.x = TryGetValue(splitStr[0]);
                point.y = TryGetValue(splitStr[1]);
                point.z = TryGetValue(splitStr[2]);
            }


            float topLeftX = TryGetValue(splitStr[3]);
            float topLeftY = TryGetValue(splitStr[4]);
            // Offsets point outward: left corners subtract x and top corners add y. For example,
            // centre (2,1,0) with top-left "1","3" gives (1,4,0). Corner z always stays 0.
            topLeftPos.x = point.x - topLeftX;
            topLeftPos.y = point.y + topLeftY;


            float topRightX = TryGetValue(splitStr[5]);
            float topRightY = TryGetValue(splitStr[6]);
            topRightPos.x = point.x + topRightX;
            topRightPos.y = point.y + topRightY;


            float bottomRightX = TryGetValue(splitStr[7]);
            float bottomRightY = TryGetValue(splitStr[8]);
            bottomRightPos.x = point.x + bottomRightX;
            bottomRightPos.y = point.y - bottomRightY;


            float bottomLeftX = TryGetValue(splitStr[9]);
            float bottomLeftY = TryGetValue(splitStr[10]);
            bottomLeftPos.x = point.x - bottomLeftX;
            bottomLeftPos.y = point.y - bottomLeftY;
        }

        GameObject temp = SkillEditor.effectPrefabs[ColliderTemp];
        // The corners are created as children of the centre, so moving the centre moves them.
        center = GameObject.Instantiate(temp, point, temp.transform.rotation);
        topLeft = GameObject.Instantiate(temp, center.transform);
        topRight = GameObject.Instantiate(temp, center.transform);
        bottomLeft = GameObject.Instantiate(temp, center.transform);
        bottomRight = GameObject.Instantiate(temp, center.transform);

        // World positions are set after parenting, so the corners land exactly on the computed
        // points.
        topLeft.transform.position = topLeftPos;
        topRight.transform.position = topRightPos;
        bottomLeft.transform.position = bottomLeftPos;
        bottomRight.transform.position = bottomRightPos;
    }

    public float TryGetValue(string values)
    {
        float temp = 0;
        // TryParse leaves temp at 0 on failure, so an empty or malformed number becomes 0.
        float.TryParse(values, out temp);
        return temp;
    }
}
