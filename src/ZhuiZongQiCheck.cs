/*
 * Straight-flying projectile: Init launches it from the player along userdata at a fixed speed
 * with a fresh trail, and OnUpdate moves it until its duration ends, then recycles it. Each
 * monster is hit once per leg; touching a wall reflects the direction and clears the hit list.
 */
using TelroDor;
using UnityEngine;
using System.Collections.Generic;

public class ZhuiZongQiCheck : Check
{
    private List<GameObject> hitObjs = new List<GameObject>();
    private Vector3 dir;
    private Transform playerTrans;
    private float speed;
    private TrailRenderer trailRenderer;

    private float duration;

    public override void Init(AttackRound attackObj, object userdata = null)
    {
        base.Init(attackObj, userdata);

        if (trailRenderer == null)
        {
            trailRenderer = GetComponent<TrailRenderer>();
        }

        hitObjs.Clear();

        playerTrans = player.GetRoot();

        this.m_transform.localScale = Vector3.one * attackObj.weapon.Area * player.GetAttributeFieldValue("Area");
        this.m_transform.position = playerTrans.position;
        // Cleared so a reused instance does not draw a streak from its last position.
        trailRenderer.Clear();
        trailRenderer.enabled = true;

        dir = ((Vector3)userdata).normalized;
        collider2D.enabled = true;

        speed = baseSpeed * attackObj.weapon.Speed * player.GetAttributeFieldValue("BulletSpeed");
        // Player Duration is added, not multiplied: 2 + 1 gives 3 seconds.
        duration = attackObj.weapon.Duration + player.GetAttributeFieldValue("Duration");
    }

    public override void OnUpdate(float elapseSeconds, float realElapseSeconds)
    {
        if (attackObj && isInit)
        {
            m_transform.position += dir * elapseSeconds * speed;

            if (elapseTime > duration)
            {
                attackObj.RemoveCheck(this);
                Recycle();
            }
        }
        elapseTime += elapseSeconds;
    }

    private void OnTriggerEnter2D(Collider2D collider)
    {
        if (isInit && collider.gameObject.CompareTag("Monster"))
        {
            if (!hitObjs.Contains(collider.gameObject))
            {
                hitObjs.Add(collider.gameObject);

                HitEnemy(collider.gameObject);
            }
        }

        if (collider.gameObject.layer == LayerMask.NameToLayer("Wall"))
        {
            // The 0.3 unit ray along the current direction supplies the wall normal; if it misses,
            // the direction stays unchanged.
            var hit = Physics2D.Raycast(m_transform.position, dir, 0.3f, 1 << LayerMask.NameToLayer("Wall"));
            if (hit.collider != null)
            {
                // Example: moving (1,0) into a wall with normal (-1,0) turns to (-1,0).
                dir = Vector3.Reflect(dir, hit.normal).normalized;

                hitObjs.Clear();
            }
        }
    }

    protected override void HitEnemy(GameObject gameObject)
    {
        var enemy = gameObject.GetComponent<LinkMonster>().GetMonster();
        int hitPoint = HitPoint(enemy, out bool isCrit);
        enemy.OnHit(hitPoint, isCrit);

        // Negated, so it points from the monster toward the player and knockback pulls monsters
        // in.
        Vector3 hitDir = -(enemy.GetRoot().position - playerTrans.position).normalized;
        enemy.KnockBack(attackObj.weapon.Knockback * hitDir);
    }

    protected override void Recycle()
    {
        // Trail turned off before recycling, and cleared again on the next Init.
        trailRenderer.enabled = false;
        base.Recycle();
    }

}
