/*
 * Per-player weapon and item driver. Init must run first: it creates the AttackRound and PropObj
 * pools and stores the player. Every unpaused frame, Update advances each weapon's cooldown and
 * spawns a pooled AttackRound when that cooldown passes the weapon's Cooldown scaled by the
 * player's Cooldown attribute. It then updates all tracked rounds and active items. Items are
 * keyed by id in propDic and removed through a deferred queue, because removal is asked for from
 * inside the item update loop.
 */
using System;
using System.Collections.Generic;
using TelroDor;
using Newtonsoft.Json;
using UnityEngine;

public class HeroWeapons : MonoBehaviour
{
    private Transform m_transform;
    public AttackRound attackRound;

    private SPool sPool;
    private SPool propPool;

    private List<Weapon> weapons = new List<Weapon>();
    /// <summary>
    /// Kept index-aligned with weapons; each entry is that weapon's seconds since its last attack.
    /// </summary>
    private List<float> weaponCooldowns = new List<float>();

    private List<AttackRound> attackObjs = new List<AttackRound>();
    /// <summary>
    /// One round shared by all weapons with Duration 0 or less; it is created once and then updated
    /// every frame instead of being spawned on cooldown.
    /// </summary>
    private AttackRound fixedAttackRound;

    private bool isPause;

    private Player player;

    public void SetPause(bool isPause)
    {
        this.isPause = isPause;
    }

    public void Init(Player p)
    {
        sPool = SimplePool.Instance.CreatePool(attackRound.gameObject, 5, 20, Scene.Pool.transform, false);
        propPool = SimplePool.Instance.CreatePool(_prop.gameObject, 5, 5, Scene.Pool.transform, true);
        m_transform = transform;
        weapons.Clear();
        weaponCooldowns.Clear();
        player = p;
        attackObjs.Clear();
        propDic.Clear();
    }

    //添加武器
    public void AddWeapon(int id, int lv = 1)
    {
        if (weapons.Find(a => a.ID == id) == null)
        {
            weapons.Add(new Weapon(id, lv));
            // Starting at 100 makes a new weapon fire on the first Update in which its scaled
            // cooldown is below 100.
            weaponCooldowns.Add(100);
        }
    }

    public PropObj _prop;

    public void AddProp(int propId)
    {
        // A second pickup of an active item does not spawn another; ReSet restarts its timer
        // instead.
        if (!propDic.ContainsKey(propId))
        {
            GameObject obj = propPool.Spawn();
            PropObj propObj = obj.GetComponent<PropObj>();
            propDic.Add(propId, propObj);
            propObj.init(propId);
        }
        else
        {
            propDic[propId].ReSet();
        }
    }

    public void RemoveProp(int propId)
    {
        propPool.Recycle(propDic[propId].gameObject);
        // The id is only queued here; Update removes it from propDic after the item loop ends.
        needRemove.Add(propId);
    }

    // 获取全部武器
    public List<Weapon> GetAllWeapons()
    {
        return weapons;
    }

    private void Update()
    {
        if (!isPause)
        {
            if (weapons != null)
            {
                for (int i = 0; i < weapons.Count; i++)
                {
                    weaponCooldowns[i] += Time.deltaTime;
                    Weapon w = weapons[i];
                    if (w.Duration > 0)
                    {
                        // Worked example: Cooldown 2 with the player's Cooldown attribute 0.8
                        // fires once more than 1.6 s have built up, then the timer restarts at 0.
                        if (weaponCooldowns[i] > w.Cooldown * player.GetAttributeFieldValue("Cooldown"))
                        {
                            AttackRound atr = sPool.Spawn().GetComponent<AttackRound>();
                            atr.transform.SetParent(Scene.Pool.transform);
                            atr.transform.position = m_transform.position;
                            atr.init(w);
                            weaponCooldowns[i] = 0;
                            // The pool hands back used objects, so a round may already be in the
                            // list. The check keeps each round there once, and it stays after it
                            // is pooled.
                            if (!attackObjs.Contains(atr))
                            {
                                attackObjs.Add(atr);
                            }
                            atr.gameObject.SetActive(true);
                        }
                    }
                    else
                    {
                        if (fixedAttackRound == null)
                        {
                            fixedAttackRound = sPool.Spawn().GetComponent<AttackRound>();
                            fixedAttackRound.init(w);
                            fixedAttackRound.gameObject.SetActive(true);
                        }
                        else
                        {
                            fixedAttackRound.OnUpdate(Time.deltaTime,1000);
                        }
                    }
                }

                for (int i = 0; i < attackObjs.Count; i++)
                {
                    AttackRound attackObj = attackObjs[i];
                    if (attackObj!=null)
                    {
                        attackObj.OnUpdate(Time.deltaTime,1000);
                    }
                }

                needRemove.Clear();
                
                // An item ending here calls RemoveProp through player.heroWeapons. Changing
                // propDic during this foreach would throw, so its id goes to needRemove instead.
                foreach (var id in propDic.Keys)
                {
                    if (propDic[id]!=null)
                    {
                        propDic[id].OnUpdate(Time.deltaTime);
                    }
                    
                }

                // Drains the queue filled during the item loop.
                while (needRemove.Count>0)
                {
                    propDic.Remove(needRemove[0]);
                    needRemove.RemoveAt(0);
                }


                if (Input.GetKeyDown(KeyCode.Space))
                {
                    player.AddProp(40005);
                }
            }
        }
    }

    /// <summary>
    /// Clears only weapons and their cooldowns; active rounds, the fixed round and items are left
    /// as they are.
    /// </summary>
    public void ReSet()
    {
        weapons.Clear();
        weaponCooldowns.Clear();
    }

    private Dictionary<int, PropObj> propDic = new Dictionary<int, PropObj>();

    private List<int> needRemove = new List<int>();
}
