/*
 * A battle role that finds its DragonBones armature on Awake and carries an attack range, 2 by
 * default.
 */
using DragonBones;
using UnityEngine;

public class Edtior_BattleRole : MonoBehaviour
{
    public DragonBones.Animation dragonAnimation = null;
    public UnityArmatureComponent armatureComponent;
    public float AttackDistance = 2;

    public void Awake()
    {
        this.armatureComponent = GetComponent<UnityArmatureComponent>();
    }
}
