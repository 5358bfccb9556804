/*
 * Thrown projectile that starts at the player, flies with an initial velocity, falls under
 * constant downward acceleration and spins while it flies. It hits each monster at most once and
 * knocks it away from the player. It is pooled when its penetration count runs out or its Duration
 * passes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TelroDor;
using UnityEngine.UI;

public class FuTouCheck : Check
{
    private Vector3 speed;
    /// <summary>
    /// Downward acceleration in units per second squared, applied to speed each update.
    /// </summary>
    private float g = 10;
    private float angleSpeed;

    private List<GameObject> hitObjs = new List<GameObject>();
    int count;

    private Transform playerTrans;

    public override void Init(AttackRound attackObj, object userdata = null)
    {
        base.Init(attackObj, userdata);
        hitObjs.Clear();

        // Number of distinct monsters this projectile may hit before it is pooled.
        count = attackObj.weapon.Penetration;

        playerTrans = player.GetRoot();

        m_transform.localScale = Vector3.one * attackObj.weapon.Area * player.GetAttributeFieldValue("Area");
        m_transform.position = playerTrans.position;

        // The integer Range excludes its maximum, so the start angle is −180 to 179 degrees.
        m_transform.localEulerAngles = new Vector3(0, 0, UnityEngine.Random.Range(-180, 180));
        // Spin in degrees added on every update call, not scaled by elapseSeconds.
        angleSpeed = UnityEngine.Random.Range(1f, 5f);

        // userdata must be a boxed Vector3 holding the launch direction, or the cast throws. The
        // speed is scaled by weapon Speed and the player's BulletSpeed attribute.
        speed = baseSpeed * ((Vector3) userdata) * attackObj.weapon.Speed *
                player.GetAttributeFieldValue("BulletSpeed"); //从左往右 往上顶飞抛出
        collider2D.enabled = true;
    }

    public override void OnUpdate(float elapseSeconds, float realElapseSeconds)
    {
        if (attackObj && isInit)
        {
            // Position moves with the old velocity, then gravity changes it. Example: speed (3, 5,
            // 0) at 0.1 s moves by (0.3, 0.5) and leaves speed.y at 4.
            m_transform.position += speed * elapseSeconds;
            speed += Vector3.down * g * elapseSeconds;
            m_transform.localEulerAngles += Vector3.forward * angleSpeed;

            if (elapseTime > attackObj.weapon.Duration)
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
        if (collider.gameObject.CompareTag("Monster") && isInit && !hitObjs.Contains(collider.gameObject))
        {
            hitObjs.Add(collider.gameObject);
            // Example: Penetration 3 lets the third distinct monster bring count to 0 and pool the
            // axe. That monster is still damaged by the HitEnemy call below.
            count--;
            if (count == 0)
            {
                attackObj.RemoveCheck(this);
                Recycle();
            }

            HitEnemy(collider.gameObject);
        }
    }

    protected override void HitEnemy(GameObject gameObject)
    {
        Monster monster = gameObject.GetComponent<LinkMonster>().GetMonster();

        bool isCrit;
        int hurt = HitPoint(monster, out isCrit);
        monster.OnHit(hurt, isCrit);

        // Knockback points from the player toward the monster.
        Vector3 dir = (monster.GetRoot().position - playerTrans.position).normalized;
        monster.KnockBack(attackObj.weapon.Knockback * dir);
    }
}
