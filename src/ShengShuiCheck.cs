/*
 * Attack that is thrown to a target point and then lingers as an area: Init tweens it to the point
 * over weapon.Delay while spinning, and OnUpdate, once Delay has passed, enables the collider and
 * swaps the sprite for the Shengshui1 child. Monsters inside take a hit on entry and again every
 * weapon.Cooldown seconds, tracked per monster in timeDic until they leave. The check removes
 * itself and recycles after Delay plus the scaled Duration.
 */
using DG.Tweening;
using TelroDor;
using System.Collections.Generic;
using UnityEngine;

public class ShengShuiCheck : Check
{
    private SpriteRenderer spriteRenderer;
    /// <summary>
    /// Static, so shared by all instances and raised on every Init; GetIndex folds it into 0–11,
    /// e.g. after 13 Inits Index is 14 and GetIndex gives 2.
    /// </summary>
    private static int Index = 1;

    private Weapon weapon;

    /// <summary>
    /// Seconds since the last hit, keyed by the monster GameObject's hash code; a key exists only
    /// while that monster is inside.
    /// </summary>
    private Dictionary<int, float> timeDic = new Dictionary<int, float>();

    private Transform Shengshui1;

    private void Awake()
    {
        collider2D = GetComponent<Collider2D>();
        spriteRenderer = GetComponent<SpriteRenderer>();
        Shengshui1 = transform.Find("Shengshui1");

        m_transform = GetComponent<Transform>();
    }

    public static int GetIndex()
    {
        return Index % 12;
    }

    public override void Init(AttackRound attackObj, object userdata = null)
    {
        base.Init(attackObj, userdata);

        weapon = attackObj.weapon;

        Index++;

        spriteRenderer.enabled = true;
        // userdata must be a boxed Vector3, or the unboxing cast throws.
        Vector3 pos = (Vector3)userdata;


        m_transform.DOMove(pos, attackObj.weapon.Delay).OnComplete(() =>
        {
            Game.PlaySound("UI", 17, false);
        });
        // Spin of up to three turns either way, lasting as long as the move.
        m_transform.DOLocalRotate(Vector3.forward * Random.Range(-1080, 1080), attackObj.weapon.Delay);

        Shengshui1.gameObject.SetActive(false);
    }

    public override void OnUpdate(float elapseSeconds, float realElapseSeconds)
    {
        if (attackObj && isInit)
        {
            // Runs every frame after landing, so these settings are reapplied each frame.
            if (elapseTime > attackObj.weapon.Delay)
            {
                collider2D.enabled = true;
                spriteRenderer.enabled = false;
                Shengshui1.gameObject.SetActive(true);
                m_transform.localEulerAngles = Vector3.zero;

                if (weapon.ID == 20009)
                {
                    // Rotation was just zeroed, so Translate's default self space equals world
                    // space; the drift toward the player is 0.1 units per second.
                    m_transform.Translate((player.GetRoot().position - m_transform.position).normalized * elapseSeconds * 0.1f);
                }
            }

            // Lifetime example: Duration 3, player Duration 1.5 and Delay 0.5 give removal after 5
            // seconds.
            if (elapseTime > attackObj.weapon.Duration * player.GetAttributeFieldValue("Duration") + attackObj.weapon.Delay)
            {
                attackObj.RemoveCheck(this);
                Recycle();
            }
        }

        elapseTime += elapseSeconds;
    }

    private void OnTriggerEnter2D(Collider2D collider)
    {
        if (collider.gameObject != null)
        {
            if (collider.gameObject.CompareTag("Monster"))
            {
                if (!isInit)
                {
                    return;
                }

                int objKey = collider.gameObject.GetHashCode();
                if (!timeDic.ContainsKey(objKey))
                {
                    timeDic.Add(objKey, 0);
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
                if (!isInit)
                {
                    return;
                }

                int objKey = collider.gameObject.GetHashCode();
                if (timeDic.ContainsKey(objKey))
                {
                    // Timed with Time.deltaTime; with Cooldown 0.5 a monster staying inside is hit
                    // every 0.5 seconds after the entry hit.
                    timeDic[objKey] += Time.deltaTime;
                    if (timeDic[objKey] >= weapon.Cooldown)
                    {
                        HitEnemy(collider.gameObject);
                        timeDic[objKey] = 0f;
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
                if (!isInit)
                {
                    return;
                }

                int objKey = collider.gameObject.GetHashCode();
                if (timeDic.ContainsKey(objKey))
                {
                    // Leaving drops the timer, so re-entering hits at once again.
                    timeDic.Remove(objKey);
                }
            }
        }
    }

    protected override void HitEnemy(GameObject gameObject)
    {
        if (gameObject != null)
        {
            var enemy = gameObject.GetComponent<LinkMonster>().GetMonster();
            int hitValue = HitPoint(enemy, out bool isCrit);

            enemy.OnHit(hitValue, isCrit);
        }
    }

    protected override void Recycle()
    {
        base.Recycle();
        // Cleared so a reused instance starts with no monsters recorded.
        timeDic.Clear();
        gameObject.SetActive(false);
    }
}
