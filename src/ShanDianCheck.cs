/*
 * Lightning strike whose check sits on a child of a pooled parent that holds the Animator. Init
 * replays the strike animation, scales the strike and leaves the collider off. The base OnUpdate
 * turns the collider on after the weapon's Delay and ends the strike after Duration. Each monster
 * is hit at most once and pulled toward the player.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TelroDor;
using Random = UnityEngine.Random;
using GameFramework.Event;

public class ShanDianCheck : Check
{
    private List<GameObject> hitObjs = new List<GameObject>();
    private Transform playerTrans;

    private Animator animator;

    private GameObject parent;

    private void Awake()
    {
        parent = transform.parent.gameObject;
        animator = parent.GetComponent<Animator>();
        // Sets the parent and animator, and takes the collider as a CircleCollider2D.
        collider2D = GetComponent<CircleCollider2D>();
    }

    public override void Init(AttackRound attackObj, object userdata = null)
    {
        base.Init(attackObj, userdata);

        hitObjs.Clear();

        playerTrans = player.GetRoot();

        collider2D.enabled = false;

        // Restarts the state from normalized time 0 on layer 0, so a reused strike replays from
        // the start.
        animator.Play("shandian", 0, 0);

        transform.localScale = Vector3.one * attackObj.weapon.Area * player.GetAttributeFieldValue("Area");

    }


    //子弹碰撞
    private void OnTriggerEnter2D(Collider2D collider)
    {
        if (collider.gameObject.CompareTag("Monster") && isInit && !hitObjs.Contains(collider.gameObject))
        {
            hitObjs.Add(collider.gameObject);
            HitEnemy(collider.gameObject);
        }
    }

    protected override void HitEnemy(GameObject gameObject)
    {
        Monster monster = gameObject.GetComponent<LinkMonster>().GetMonster();

        bool isCrit;
        int hurt = HitPoint(monster, out isCrit);
        monster.OnHit(hurt, isCrit);
        // The negated vector points from the monster to the player, so knockback pulls toward the
        // player.
        Vector3 dir = -(monster.GetRoot().position - playerTrans.position).normalized;
        monster.KnockBack(attackObj.weapon.Knockback * dir);
    }

    protected override void Recycle()
    {
        // The parent, not this child, is the pooled object, so it is looked up and recycled by the
        // parent's name.
        TelroDor.SimplePool.Instance.GetPool(parent.name).Recycle(parent);
        isInit = false;
        collider2D.enabled = false;
    }
}
