/*
 * Object that orbits the player clockwise at a radius scaled by weapon Area and the player's Area
 * attribute. For the weapon's Delay it slides out from the player's center to its orbit point, and
 * only then enables its collider. It hits each monster once per full revolution, knocks it away
 * from the player and is pooled after its duration.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using TelroDor;

public class ShengJingCheck : Check
{
    private List<GameObject> hitObjs = new List<GameObject>();

    private float progress = 0;

    public float baseRadius = 1;
    private float radius;

    private float speed;

    private Transform playerTrans;

    private float initAngle;

    private float duration;

    private float x1;
    private float y1;

    public override void Init(AttackRound attackObj, object userdata = null)
    {
        base.Init(attackObj, userdata);

        hitObjs.Clear();

        speed = baseSpeed * attackObj.weapon.Speed * player.GetAttributeFieldValue("BulletSpeed");

        radius = baseRadius * attackObj.weapon.Area * player.GetAttributeFieldValue("Area");

        playerTrans = player.GetRoot();

        m_transform.position = playerTrans.position;

        // Weapon 10006 grows to full scale over Delay and lasts Duration × the player's Duration
        // attribute. The others keep unit scale and the raw Duration.
        if (attackObj.weapon.ID == 10006)
        {
            m_transform.DOScale(Vector3.one, attackObj.weapon.Delay);
            duration = attackObj.weapon.Duration * player.GetAttributeFieldValue("Duration");
        }
        else
        {
            m_transform.localScale = Vector3.one;
            duration = attackObj.weapon.Duration;
        }

        // userdata must be a boxed float: the start angle in degrees from +x, since x uses cosine.
        initAngle = (float) userdata;
    }

    public override void OnUpdate(float elapseSeconds, float realElapseSeconds)
    {
        if (attackObj && isInit)
        {
            // Example: speed 1 turns 100 degrees per second, one revolution in 3.6 s.
            initAngle -= elapseSeconds * speed * 100;
            if (initAngle <= -360f)
            {
                // Each full revolution restarts the angle and forgets which monsters were hit, so
                // each can be hit again on the next lap.
                initAngle = 0;
                hitObjs.Clear();
            }

            float x = playerTrans.position.x + radius * Mathf.Cos(initAngle * Mathf.Deg2Rad);
            float y = playerTrans.position.y + radius * Mathf.Sin(initAngle * Mathf.Deg2Rad);

            Vector3 target = new Vector3(x, y, 0);

            if (elapseTime >= attackObj.weapon.Delay)
            {
                collider2D.enabled = true;
                m_transform.position = target;
            }
            else
            {
                // Example: Delay 0.5 at elapseTime 0.25 places the object halfway between the
                // player and its orbit point. With Delay 0 this branch is never taken, because
                // elapseTime ≥ 0.
                m_transform.position = Vector3.Lerp(playerTrans.position, target, elapseTime / attackObj.weapon.Delay);
            }

            // Uses the duration chosen in Init, not the weapon's raw Duration as the base class
            // does.
            if (elapseTime > duration)
            {
                attackObj.RemoveCheck(this);
                Recycle();
            }
        }

        elapseTime += elapseSeconds;
    }

    //子弹碰撞
    private void OnTriggerEnter2D(Collider2D collider)
    {
        if (collider.gameObject != null)
        {
            if (collider.gameObject.CompareTag("Monster") && isInit && !hitObjs.Contains(collider.gameObject))
            {
                hitObjs.Add(collider.gameObject);

                HitEnemy(collider.gameObject);
            }
        }
    }

    protected override void HitEnemy(GameObject gameObject)
    {
        Monster monster = gameObject.GetComponent<LinkMonster>().GetMonster();

        bool isCrit;
        int hurt = HitPoint(monster, out isCrit);

        Vector3 dir = (monster.GetRoot().position - playerTrans.position).normalized;

        monster.OnHit(hurt, isCrit);
        monster.KnockBack(attackObj.weapon.Knockback * dir);
    }
}
