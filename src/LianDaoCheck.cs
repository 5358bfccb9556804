/*
 * Straight-flying, spinning blade launched from the player in a direction given as an angle. It
 * hits each monster at most once and pushes it along the blade's flight direction. It is pooled
 * once it has hit its penetration count of monsters.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TelroDor;
using UnityEngine.UI;

public class LianDaoCheck : Check
{
    private Vector3 dir;
    private List<GameObject> hitObjs = new List<GameObject>();

    public float rotateSpeed = 3f;

    private int count;

    private float speed;

    public override void Init(AttackRound attackObj, object userdata = null)
    {
        base.Init(attackObj, userdata);
        hitObjs.Clear();
        
        m_transform.position = player .GetRoot().position;
        
        // userdata must be a boxed float in degrees, measured clockwise from +y: 0 gives direction
        // (0, 1) and 90 gives (1, 0).
        float angle = (float) userdata;
        dir = new Vector3(Mathf.Sin(angle * Mathf.Deg2Rad), Mathf.Cos(angle * Mathf.Deg2Rad), 0);

        count = attackObj.weapon.Penetration;
        collider2D.enabled = true;

        // Speed scales with the player's BulletSpeed attribute.
        speed = baseSpeed * attackObj.weapon.Speed * player .GetAttributeFieldValue("BulletSpeed");
        m_transform.localScale = Vector3.one * attackObj.weapon.Area * player .GetAttributeFieldValue("Area");
    }

    public override void OnUpdate(float elapseSeconds, float realElapseSeconds)
    {
        // This override does not call the base, so elapseTime is not advanced and Duration is not
        // checked here. Within this class, the blade is removed only in OnTriggerEnter2D.
        if (isInit)
        {
            m_transform.position += dir * speed * elapseSeconds;
            // rotateSpeed is in degrees added per call, independent of frame time.
            m_transform.localEulerAngles += Vector3.forward * rotateSpeed;
        }
    }

    //子弹碰撞
    private void OnTriggerEnter2D(Collider2D collider)
    {
        if (collider.gameObject.CompareTag("Monster") && isInit && !hitObjs.Contains(collider.gameObject))
        {
            hitObjs.Add(collider.gameObject);
            count--;
            // The last allowed monster pools the blade first and is still damaged by the HitEnemy
            // call below.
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
        monster.KnockBack(attackObj.weapon.Knockback * dir);
    }
}
