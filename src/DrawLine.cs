/*
 * Draws a closed black outline through the first four points of the list given to SetDrawList, as
 * editor gizmos. The list is kept by reference, so its owner's later edits show up.
 */
using System.Collections.Generic;
using UnityEngine;

public class DrawLine : MonoBehaviour
{
    private Material _debugDrawer = null;

    private List<Vector3> drawLineList;
    public GameObject flowObj;
    void OnDrawGizmos()
    {
        if (drawLineList != null && drawLineList.Count > 0)
        {
            Gizmos.color = new Color(0, 0, 0, 1);
             Gizmos.DrawLine(drawLineList[0], drawLineList[1]);
             Gizmos.DrawLine(drawLineList[1], drawLineList[2]);
             Gizmos.DrawLine(drawLineList[2], drawLineList[3]);
             Gizmos.DrawLine(drawLineList[3], drawLineList[0]);
        }
    }

    public void SetDrawList(List<Vector3> drawLineList)
    {
        this.drawLineList = drawLineList;
    }
}
