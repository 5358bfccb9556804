/*
 * Thrown projectile that slows down and comes back: Init launches it from the player along
 * userdata, and OnUpdate pushes its velocity along the opposite direction, spins it and recycles
 * it after weapon.Duration. The hit list is cleared whenever a velocity component changes sign, so
 * a monster can be hit again on the return.
 */
using TelroDor;
using System.Collections.Generic;
using UnityEngine;

public class ShiZiJiaCheck : Check
{
    private List<GameObject> hitObjs = new List<GameObject>();
    public float acceleration;
    /// <summary>
    /// Degrees added on every update, not scaled by time.
    /// </summary>
    public float rotateSpeed = 5f;
    private Vector3 speed;
    private Transform playerTrans;
    private Vector3 v;
    private Vector2 lastDir;

    public override void Init(AttackRound attackObj, object userdata = null)
    {
        base.Init(attackObj, userdata);

        hitObjs.Clear();

        playerTrans = player.GetRoot();

        this.m_transform.localScale = Vector3.one * attackObj.weapon.Area * player.GetAttributeFieldValue("Area");
        this.m_transform.position = playerTrans.position;
        this.m_transform.localEulerAngles = new Vector3(0, 0, Random.Range(-180, 180));

        Vector3 dir = ((Vector3)userdata).normalized;
        speed = baseSpeed * dir * attackObj.weapon.Speed * player.GetAttributeFieldValue("BulletSpeed");
        v = -dir;

        collider2D.enabled = true;
    }

    public override void OnUpdate(float elapseSeconds, float realElapseSeconds)
    {
        if (attackObj && isInit)
        {
            m_transform.position += speed * elapseSeconds;

            lastDir = speed;
            // Example: speed 10 along x and acceleration 20 bring it to a stop after 0.5 seconds,
            // after which it flies back.
            speed += v * acceleration * elapseSeconds;

            // Mathf.Sign treats 0 as positive, so a reversal counts once a component turns
            // negative or becomes non-negative.
            if (Mathf.Sign(speed.x) != Mathf.Sign(lastDir.x) || Mathf.Sign(speed.y) != Mathf.Sign(lastDir.y))
            {
                hitObjs.Clear();
            }

            m_transform.localEulerAngles += Vector3.forward * rotateSpeed;

            if (elapseTime > attackObj.weapon.Duration)
            {
                attackObj.RemoveCheck(this);
                Recycle();
            }
        }

        elapseTime += elapseSeconds;
    }

    private void OnTriggerEnter2D(Collider2D collider)
    {
        if (collider.gameObject.CompareTag("Monster"))
        {
            if (!isInit)
            {
                return;
            }

            if (!hitObjs.Contains(collider.gameObject))
            {
                hitObjs.Add(collider.gameObject);
                HitEnemy(collider.gameObject);
            }
        }
    }

    protected override void HitEnemy(GameObject gameObject)
    {
        var enemy = gameObject.GetComponent<LinkMonster>().GetMonster();
        int hitPoint = HitPoint(enemy, out bool isCrit);
        enemy.OnHit(hitPoint, isCrit);

        // Knockback points away from the player, not away from the projectile.
        Vector3 dir = (enemy.GetRoot().position - playerTrans.position).normalized;
        enemy.KnockBack(attackObj.weapon.Knockback * dir);
    }
}
