/*
 * Moves a bullet Check in a straight line each frame and damages each monster it touches at most
 * once, recycling itself when its penetration count reaches zero.
 */
using TelroDor;
using UnityEngine;
using System.Collections.Generic;

public class BulletCheck : Check
{
    List<GameObject> hitObjs = new List<GameObject>();
    Vector3 dir;
    int count;
    private float speed;
    public override void Init(AttackRound attackObj, object userdata = null)
    {
        base.Init(attackObj, userdata);
        hitObjs.Clear();
        // userdata has to be a boxed Vector3; it is not normalized, so its length scales the
        // travel speed.
        dir = (Vector3)userdata;
        // Decremented per living monster hit: Penetration 2 lets the bullet recycle itself on its
        // second hit.
        count = attackObj.weapon.Penetration;
        collider2D.enabled = true;
        speed = baseSpeed * attackObj.weapon.Speed * player.GetAttributeFieldValue("BulletSpeed");
    }

    public override void OnUpdate(float elapseSeconds, float realElapseSeconds)
    {
        if (isInit)
        {
            m_transform.position += dir * speed * elapseSeconds;
        }
        base.OnUpdate(elapseSeconds, realElapseSeconds);
    }

    private void OnTriggerEnter2D(Collider2D collider)
    {
        if (collider.gameObject.CompareTag("Monster") && isInit)
        {
            // hitObjs keeps a bullet from hitting the same monster twice.
            if (!hitObjs.Contains(collider.gameObject))
            {
                hitObjs.Add(collider.gameObject);
                HitEnemy(collider.gameObject);
                if (count == 0)
                {
                    // Leaves the round's checks before recycling, so the round's empty-checks test
                    // can pass.
                    attackObj.RemoveCheck(this);
                    Recycle();
                }
            }
        }
    }

    protected override void HitEnemy(GameObject gameObject)
    {
        Monster monster = gameObject.GetComponent<LinkMonster>().GetMonster();
        if (!monster.IsDead)
        {
            bool isCrit;
            int point = HitPoint(monster, out isCrit);
            monster.OnHit(point, isCrit);
            monster.KnockBack(attackObj.weapon.Knockback * dir);
            count--;
        }
    }
}
