using UnityEngine;

/// <summary>
/// Shape of a collider area.
/// </summary>
public enum ColliderTypeStr
{
    Rectancle,//矩形
    Circle //圆
}
