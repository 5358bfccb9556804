/*
 * Base trigger-collider hit check for one attack of a weapon, created by an AttackRound and driven
 * by its OnUpdate. Init must run first: it stores the round, resets the timer, finds the current
 * player and leaves the collider off. Each update turns the collider on once the weapon's Delay
 * has passed, and removes and pools the check once its Duration has passed. Subclasses override
 * Init, OnUpdate and HitEnemy, and use the shared HitPoint and IsCrit helpers to compute damage
 * from the weapon's stats, the player's attributes and the monster's armor.
 */
using System;
using DG.Tweening;
using GameFramework.Event;
using UnityEngine;
using UnityEngine.Rendering;
using TelroDor;


[RequireComponent(typeof(Collider2D))]
public class Check : MonoBehaviour
{
    /// <summary>
    /// Supplies the weapon stats (Delay, Duration, BaseDamage, Critical, CritRatio) and receives
    /// RemoveCheck when this check ends.
    /// </summary>
    protected AttackRound attackObj;  //创建该攻击判定的攻击轮次对象
    protected Transform m_transform;
    protected TelroDor.Player player;
    protected float elapseTime;
    protected Collider2D collider2D;
    protected bool isInit;
    public float baseSpeed = 1;

    private void Awake()
    {
        collider2D = GetComponent<Collider2D>();
        m_transform = GetComponent<Transform>();
    }

    public virtual void Init(AttackRound attackObj, object userdata = null)
    {
        this.attackObj = attackObj;
        elapseTime = 0f;
        isInit = true;
        collider2D.enabled = false;

        // The cast assumes the current procedure is a ProcedureMain; the player found here is read
        // by the damage, crit, scale and speed code in every subclass.
        ProcedureMain procedureMain = GameEntry.Procedure.CurrentProcedure as ProcedureMain;
        player = procedureMain.GetGame().GetScene().GetPlayer();
    }

    //子弹碰撞
    private void OnTriggerEnter2D(Collider2D collider)
    {
        if (collider.gameObject.CompareTag("Monster") && isInit)
        {
            HitEnemy(collider.gameObject);
        }
    }

    //更新时长
    public virtual void OnUpdate(float elapseSeconds, float realElapseSeconds)
    {
        if (attackObj && isInit)
        {
            // elapseTime is increased only after these checks, so each test sees the time
            // accumulated before this frame.
            if (elapseTime > attackObj.weapon.Delay)
            {
                collider2D.enabled = true;
            }

            if (elapseTime > attackObj.weapon.Duration)
            {
                attackObj.RemoveCheck(this);
                Recycle();
            }
        }

        elapseTime += elapseSeconds;
    }

    public virtual void ReUse()
    {
        attackObj.RemoveCheck(this);
    }

    /// <summary>
    /// Sets isInit false after pooling, so later trigger callbacks and updates ignore this check
    /// until Init runs again.
    /// </summary>
    protected virtual void Recycle()
    {
        SimplePool.Instance.GetPool(gameObject.name).Recycle(gameObject);
        isInit = false;
        collider2D.enabled = false;
    }

    protected virtual void HitEnemy(GameObject m)
    {
    }

    //击打怪物 返回伤害值
    protected int HitPoint(Monster monster, out bool isCrit)
    {
        float crit = 1f;
        isCrit = false;
        if (IsCrit())
        {
            crit = attackObj.weapon.CritRatio;
            isCrit = true;
        }

        // Worked example: BaseDamage 10, Power 1.5 and a crit with CritRatio 2 gives 10 × 1.5 × 2
        // − Armor 5 = 25. With no crit the multiplier stays 1. The result can be zero or negative
        // when Armor is at least the scaled damage.
        int hurt = Mathf.RoundToInt(attackObj.weapon.BaseDamage * player.GetAttributeFieldValue("Power") * crit -
                                    monster.Armor);
        return hurt;
    }

    //暴击检测
    protected bool IsCrit()
    {
        bool isCrit = false;
        if (attackObj.weapon.Critical > 0)
        {
            float luck = player.GetAttributeFieldValue("Luck");
            // The chance is Critical × Luck, e.g. 0.1 × 1.5 = 0.15. A weapon with Critical 0 never
            // rolls, and a product of 1 or more always crits.
            isCrit = UnityEngine.Random.Range(0f, 1f) <= attackObj.weapon.Critical * luck;
        }

        return isCrit;
    }
}
