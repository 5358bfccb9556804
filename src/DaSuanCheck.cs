/*
 * Area-of-effect aura that damages every monster inside its collider, and then damages again at
 * intervals while the monster stays. Per-monster timers are held in timeDic, keyed by the monster
 * GameObject's hash code. A monster's timer is created on enter, advanced on stay and dropped on
 * exit. The aura is rescaled whenever the weapon's level changes.
 */
using System.Collections.Generic;
using UnityEngine;
using TelroDor;

public class DaSuanCheck : Check
{
    private Weapon weapon;
    /// <summary>
    /// Seconds each monster currently inside has spent since its last hit.
    /// </summary>
    private Dictionary<int, float> timeDic = new Dictionary<int, float>();

    private int lv;

    public override void Init(AttackRound attackObj, object userdata = null)
    {
        base.Init(attackObj, userdata);

        weapon = attackObj.weapon;
        lv = attackObj.weapon.Level;
        
        m_transform.localScale = Vector3.one * weapon.Area *  player.GetAttributeFieldValue("Area");
    
        // The collider is enabled at once instead of after the weapon's Delay. OnUpdate does not
        // call the base, so elapseTime never advances and Duration never removes this check.
        collider2D.enabled = true;
    }

    public override void OnUpdate(float elapseSeconds, float realElapseSeconds)
    {
        // lv caches the level used for the last scale, so the scale is only recomputed on the
        // frame the weapon's level changes.
        if (isInit && lv != weapon.Level)
        {
            lv = weapon.Level;
            // After a level change the scale is set again from weapon Area × the player's Area
            // attribute, as in Init.
            m_transform.localScale = Vector3.one * weapon.Area * player.GetAttributeFieldValue("Area");
        }
    }

    private void OnTriggerEnter2D(Collider2D collider)
    {
        if (collider.gameObject != null)
        {
            if (collider.gameObject.CompareTag("Monster"))
            {
                
                // The same key is used by the stay and exit handlers to find this monster's timer.
                int id = collider.gameObject.GetHashCode();
                if (!timeDic.ContainsKey(id))
                {
                    timeDic.Add(id, 0);
                }

                // Every enter hits immediately. The timer is reset to 0 only when the entry is
                // new.
                HitEnemy(collider.gameObject);
            }
        }
    }

    private void OnTriggerStay2D(Collider2D collider)
    {
        if (collider.gameObject != null)
        {
            if (collider.gameObject.CompareTag("Monster"))
            {
                int id = collider.gameObject.GetHashCode();
                if (timeDic.ContainsKey(id))
                {
                    timeDic[id] += Time.deltaTime;
                    // Worked example: with Cooldown 0.5 and 0.02 s per call, the 25th stay call
                    // reaches 0.5, hits, and restarts the count at 0.
                    if (timeDic[id] >= weapon.Cooldown)
                    {
                        HitEnemy(collider.gameObject);
                        timeDic[id] = 0;
                    }
                }
            }
        }
    }

    private void OnTriggerExit2D(Collider2D collider)
    {
        if (collider.gameObject != null)
        {
            if (collider.gameObject.CompareTag("Monster"))
            {
                int id = collider.gameObject.GetHashCode();
                if (timeDic.ContainsKey(id))
                {
                    // Removing the entry stops stay hits; the next enter creates a fresh timer and
                    // hits at once.
                    timeDic.Remove(id);
                }
            }
        }
    }

    protected override void HitEnemy(GameObject gameObject)
    {
        if (gameObject != null)
        {
            LinkMonster linkMonster = gameObject.GetComponent<LinkMonster>();

            if (linkMonster != null)
            {
                Monster monster = linkMonster.GetMonster();

                //击打
                bool isCrit;
                int hurt = HitPoint(monster, out isCrit);
                monster.OnHit(hurt, isCrit);
            }
        }
    }
}
