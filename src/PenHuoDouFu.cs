/*
 * Damage zone that hits monsters on entering it and then repeatedly while they stay. Damage and
 * repeat interval are read in Start from TBSpecialItemBase row 40005. Per-monster timers in
 * timeDic are keyed by the monster GameObject's hash code and dropped on exit.
 */
using System.Collections.Generic;
using UnityEngine;
using GameFramework.DataTable;
using TelroDor;

public class PenHuoDouFu : MonoBehaviour
{
    private Dictionary<int, float> timeDic = new Dictionary<int, float>();
    private float hitPoint;
    private float cooldown;

    private void Start()
    {
        timeDic.Clear();
        IDataTable<TBSpecialItemBase> dt = GameEntry.DataTable.GetDataTable<TBSpecialItemBase>();
        // The row is read once in Start; later data changes do not reach an existing zone.
        hitPoint = dt.GetDataRow(40005).Damage;
        cooldown = dt.GetDataRow(40005).Delay;
    }

    private void OnTriggerEnter2D(Collider2D collider)
    {
        if (collider.gameObject != null)
        {
            if (collider.gameObject.CompareTag("Monster"))
            {
                int id = collider.gameObject.GetHashCode();
                // A monster already tracked is not hit again on a second enter; after an exit
                // removes it, the next enter hits at once.
                if (!timeDic.ContainsKey(id))
                {
                    timeDic.Add(id, 0);
                    HitEnemy(collider.gameObject);
                }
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
                    // Example: Delay 0.5 read into cooldown means a monster staying inside is hit
                    // about every half second, with the counter restarting at 0.
                    if (timeDic[id] >= cooldown)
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
                    timeDic.Remove(id);
                }
            }
        }
    }

    protected void HitEnemy(GameObject gameObject)
    {
        if (gameObject != null)
        {
            LinkMonster linkMonster = gameObject.GetComponent<LinkMonster>();

            Monster monster = linkMonster.GetMonster();
            
            // The fixed data-table damage is passed as it is, never as a crit, and no armor is
            // taken off in this class.
            monster.OnHit(hitPoint,  false);
        }
    }
}
