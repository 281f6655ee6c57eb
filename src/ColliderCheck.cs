/*
 * Decides which battle roles lie inside a skill's check area. Init reads a range string into three
 * mode flags by position and a collider string into eight corner offsets, and creates a DrawLine
 * when isDraw is set. CheckObject either returns the input list whole (isAll) or fills one shared
 * result list. Collider adds roles whose x lies between the left and right corners around
 * relativeObj, and Distance adds roles within battleRole's AttackDistance, with no role added
 * twice. Collider does nothing until relativeObj is set, for example by SetRelativeObj.
 */
using System.Collections.Generic;
using UnityEngine;

public class ColliderCheck
{
    /// <summary>
    /// ParseRangeStr only sets these to true and Clear does not reset them, so a later Init can add
    /// modes but not remove them.
    /// </summary>
    public bool isAll;
    public bool isCollider;
    public bool isDistance;


    public Edtior_BattleRole battleRole;
    public GameObject relativeObj;
    //触发区域参数
    private float topLeftOffsetX;
    private float topLeftOffsetY;
    private float topRightOffsetX;
    private float topRightOffsetY;
    private float bottomRightOffsetX;
    private float bottomRightOffsetY;
    private float bottomLeftOffsetX;
    private float bottomLeftOffsetY;
    public DrawLine drawObj;

    /// <summary>
    /// When true, Init creates a DrawLine and Collider hands it the four corners.
    /// </summary>
    public bool isDraw = true;
    /// <summary>
    /// One list is reused by every CheckObject call, so a result a caller still holds is cleared
    /// and refilled by the next call.
    /// </summary>
    private List<Edtior_BattleRole> colliderList = new List<Edtior_BattleRole>();
    //碰撞点
    private Vector3 topLeftPos = Vector3.zero;
    private Vector3 topRightPos = Vector3.zero;
    private Vector3 bottomLeftPos = Vector3.zero;
    private Vector3 bottomRightPos = Vector3.zero;
    /// <summary>
    /// DrawLine keeps this same list, so clearing and refilling it here changes what it draws.
    /// </summary>
    private List<Vector3> colliderPosList = new List<Vector3>();
    public void Init(string rangeStr, string colliderData, Edtior_BattleRole battleRole)
    {
        this.battleRole = battleRole;
        ParseRangeStr(rangeStr);
        ParsePos(colliderData);
        if (isDraw)
        {
            // An assigned DrawLine is reused; otherwise a new GameObject is made to hold one.
            if (drawObj == null)
            {
                GameObject drawObj = new GameObject("DrawLine");
                this.drawObj = drawObj.AddComponent<DrawLine>();
            }
        }
    }

    public void SetRelativeObj(GameObject relativeObj)
    {
        this.relativeObj = relativeObj;
    }

    public void Clear()
    {
        // Only the geometry and the draw object are reset; the mode flags, battleRole and
        // relativeObj stay as they were.
        topLeftOffsetX = 0;
        topLeftOffsetY = 0;
        topRightOffsetX = 0;
        topRightOffsetY = 0;
        bottomRightOffsetX = 0;
        bottomRightOffsetY = 0;
        bottomLeftOffsetX = 0;
        bottomLeftOffsetY = 0;
        colliderPosList.Clear();

        if (drawObj != null)
        {
            GameObject.Destroy(drawObj.gameObject);
            drawObj = null;
        }
    }

    //检查对象 从checkList中取出的碰撞对象
    public List<Edtior_BattleRole> CheckObject(Edtior_BattleRole colliderObj, List<Edtior_BattleRole> checkList)
    {
        colliderList.Clear();
        if (isAll)
        {
            // Returns the caller's own list rather than colliderList and skips both other checks.
            return checkList;
        }
        if (isCollider)
        {
            Collider(checkList);
        }
        if (isDistance)
        {
            // Writes into the same list after Collider, so a role that passes both tests appears
            // once.
            Distance(checkList);
        }
        return colliderList;
    }

    public void Collider(List<Edtior_BattleRole> checkList)
    {
        //判断碰撞区
        if (relativeObj != null)
        {
            //如果被绘制 则去掉上一次记录的点
            if (isDraw)
            {
                colliderPosList.Clear();
            }
            //计算当前点
            Vector3 curPos = relativeObj.transform.position;
            // Each offset points toward its corner's own side and a negative one crosses over,
            // e.g. centre x 5 with topLeftOffsetX 2 gives a left corner at 3.
            topLeftPos.x = curPos.x - topLeftOffsetX;
            topLeftPos.y = curPos.y + topLeftOffsetY;
            topRightPos.x = curPos.x + topRightOffsetX;
            topRightPos.y = curPos.y + topRightOffsetY;
            bottomRightPos.x = curPos.x + bottomRightOffsetX;
            bottomRightPos.y = curPos.y - bottomRightOffsetY;
            bottomLeftPos.x = curPos.x - bottomLeftOffsetX;
            bottomLeftPos.y = curPos.y - bottomLeftOffsetY;

            if (isDraw)
            {
                colliderPosList.Add(topLeftPos);
                colliderPosList.Add(topRightPos);
                colliderPosList.Add(bottomRightPos);
                colliderPosList.Add(bottomLeftPos);
                if (drawObj != null)
                {
                    drawObj.SetDrawList(colliderPosList);
                }
            }

            // Takes the larger of the two left x values and the larger of the two right x values,
            // and y is never tested. For example, centre x 5 with left offsets 2 and 1 and right
            // offsets 2 and 3 gives left 4 and right 8, so roles at x 4 to 8 inclusive are taken.
            float leftPosX = topLeftPos.x > bottomLeftPos.x ? topLeftPos.x : bottomLeftPos.x;
            float rightPosX = topRightPos.x > bottomRightPos.x ? topRightPos.x : bottomRightPos.x;

            for (int i = 0; i < checkList.Count; i++)
            {
                Edtior_BattleRole colliderObj = checkList[i];
                if (colliderObj != null)
                {
                    Vector3 targetPos = colliderObj.transform.position;
                    if (targetPos.x >= leftPosX && targetPos.x <= rightPosX)
                    {
                        if (!colliderList.Contains(colliderObj))
                        {
                            colliderList.Add(colliderObj);
                        }
                    }
                }
            }
        }
    }

    public void Distance(List<Edtior_BattleRole> checkList)
    {
        //判断距离				
        if (battleRole != null)
        {
            for (int i = 0; i < checkList.Count; i++)
            {
                Edtior_BattleRole checkRole = checkList[i];
                // The test is inclusive: with the default AttackDistance of 2, a role exactly 2
                // units away is taken.
                float distance = Vector3.Distance(checkRole.transform.position, battleRole.transform.position);
                if (battleRole.AttackDistance >= distance)
                {
                    if (!colliderList.Contains(checkRole))
                    {
                        colliderList.Add(checkRole);
                    }
                }
            }
        }
    }
    /// <summary>
    /// 解析
    ///		Range
    /// </summary>
    /// <param name="str"></param>
    public void ParseRangeStr(string str)
    {
        // Parentheses become spaces and only the outer ends are trimmed, so
        // "(All,Collider,Distance)" sets all three flags, but "All, Collider" yields " Collider",
        // which does not match.
        string _str = str.Replace('(', ' ').Replace(')', ' ').Trim();
        string[] strs = _str.Split(',');
        // Fields are read by position, and fewer than three fields leaves every flag unchanged.
        if (strs.Length >= 3)
        {
            #region all
            if (strs[0] == "All")
            {
                this.isAll = true;
            }
            #endregion

            #region collider
            if (strs[1] == "Collider")
            {
                this.isCollider = true;
            }
            #endregion

            #region distance
            if (strs[2] == "Distance")
            {
                this.isDistance = true;
            }
            #endregion
        }
    }
    /// <summary>
    /// 解析碰撞数值
    /// </summary>
    /// <param name="str"></param>
    public void ParsePos(string str)
    {
        string _str = str.Replace('(', ' ').Replace(')', ' ').Trim();
        string[] strs = _str.Split(',');
        // The order is top-left x,y, top-right x,y, bottom-right x,y, bottom-left x,y; fewer than
        // eight fields leaves all offsets unchanged.
        if (strs.Length >= 8)
        {
            this.topLeftOffsetX = TryGetValue(strs[0]);
            this.topLeftOffsetY = TryGetValue(strs[1]);
            this.topRightOffsetX = TryGetValue(strs[2]);
            this.topRightOffsetY = TryGetValue(strs[3]);
            this.bottomRightOffsetX = TryGetValue(strs[4]);
            this.bottomRightOffsetY = TryGetValue(strs[5]);
            this.bottomLeftOffsetX = TryGetValue(strs[6]);
            this.bottomLeftOffsetY = TryGetValue(strs[7]);
        }
    }

    public float TryGetValue(string values)
    {
        // Text that float.TryParse rejects gives 0; parsing follows the current culture's number
        // format.
        float value = 0;
        float.TryParse(values, out value);
        return value;
    }
}
