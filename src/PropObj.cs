/*
 * Runs one timed active item picked up by the player. init loads the item's data row and matching
 * prefab entry, then calls an id-specific setup that sets the duration and may spawn a visual.
 * HeroWeapons calls OnUpdate every frame: while the elapsed time is within the duration it applies
 * the item's ongoing effect. Once the time passes, it applies the ending effect, destroys the
 * visual and asks HeroWeapons to remove the item. ReSet restarts the timer, so picking up an item
 * again extends it.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using GameFramework.DataTable;
using TelroDor;
using UnityEngine;

public class PropObj : MonoBehaviour
{
    float elapseTime = 0;
    Player player;

    Transform playerTrans;

    [Serializable]
    public class PropStruct
    {
        public int id;
        public GameObject prefab;
    }

    /// <summary>
    /// Inspector list mapping item ids to prefabs; an id not listed leaves _prop null, and OnUpdate
    /// then only advances time.
    /// </summary>
    public List<PropStruct> propDatas = new List<PropStruct>();

    PropStruct _prop;

    //加载道具预设
    TBSpecialItemBase tBSpecialItemBase;

    private float duration;
    private GameObject showObj;

    private bool isInit;

    public void init(int id)
    {
        IDataTable<TBSpecialItemBase> dt = GameEntry.DataTable.GetDataTable<TBSpecialItemBase>();
        tBSpecialItemBase = dt.GetDataRow(id);

        duration = 0;
        ProcedureMain procedureMain = GameEntry.Procedure.CurrentProcedure as ProcedureMain;
        player = procedureMain.GetGame().GetScene().GetPlayer();
        playerTrans = player.GetRoot();

        elapseTime = 0;

        _prop = propDatas.Find(a => a.id == id);

        if (_prop != null)
        {
            switch (_prop.id)
            {
                case 40001: //炸弹
                    Init40001();
                    break;
                case 40002: //冰冻
                    Init40002();
                    break;
                case 40003: //全屏炸弹
                    Init40003();
                    break;
                case 40005: //跟踪炸弹
                    Init40005();
                    break;
            }
        }

        // Set last so OnUpdate ignores the item until setup has finished.
        isInit = true;
    }

    private void Init40001()
    {
        showObj = Instantiate(_prop.prefab);
        showObj.transform.position = playerTrans.position;
        showObj.transform.localScale = Vector3.one;
        duration = 0.3f;
    }

    private void Init40002()
    {
        showObj = Instantiate(_prop.prefab);
        showObj.transform.position = playerTrans.position;
        showObj.transform.localPosition = Vector3.zero;
        showObj.transform.localScale = Vector3.one * 0.2f;
        showObj.transform.DOScale(Vector3.one, 0.3f);
        // Example: data Duration 5 with the player's Duration attribute 1.2 lasts 6 s.
        duration = tBSpecialItemBase.Duration * player.GetAttributeFieldValue("Duration");
    }

    private void Init40003()
    {
        // The effect is raised as an event for other listeners; this item only waits 0.1 s before
        // removing itself.
        GameEntry.Event.Fire(this, BombEventsArgs.Create());
        duration = 0.1f;
    }

    private void Init40005()
    {
        showObj = Instantiate(_prop.prefab);
        showObj.transform.position = playerTrans.position;
        showObj.transform.localPosition = Vector3.zero;
        showObj.transform.localScale = Vector3.one * player.GetAttributeFieldValue("Area");
        duration = tBSpecialItemBase.Duration * player.GetAttributeFieldValue("Duration");
    }

    public void OnUpdate(float elapseSeconds)
    {
        elapseTime += elapseSeconds;

        if (_prop != null && isInit)
        {
            // Strictly greater, so an item with duration 0 ends on the first update with any
            // positive elapsed time.
            if (elapseTime > duration)
            {
                switch (_prop.id)
                {
                    case 40001: //炸弹
                        // Looks in a box of player.screenBox centered on the player, on the
                        // Monster layer only.
                        Collider2D[] cl = Physics2D.OverlapBoxAll(playerTrans.position, player.screenBox,  0,
                            1 << LayerMask.NameToLayer("Monster"));
                        if (cl != null)
                        {
                            foreach (var c in cl)
                            {
                                var monster = c.GetComponent<LinkMonster>();

                                // Kills monsters that are alive and have ResistKill 0; any nonzero
                                // ResistKill is left untouched.
                                if (monster != null && monster.GetMonster() != null && !monster.GetMonster().IsDead &&
                                    monster.GetMonster().ResistKill == 0)
                                {
                                    monster.GetMonster().Death(true);
                                }
                            }
                        }

                        break;
                    case 40002: //冰冻
                        player.frozenProp = false;
                        break;
                    case 40003: //全屏炸弹
                        break;
                    case 40004: //跟踪爆炸
                        break;
                    case 40005: //跟踪炸弹
                        break;
                }

                if (showObj != null)
                {
                    Destroy(showObj);
                }

                player.heroWeapons.RemoveProp(_prop.id);
                // Clears isInit after the removal request, so the ending effect runs once even if
                // this object is updated again before it is pooled.
                isInit = false;
                
                if (_prop.id == 40005)
                {
                    GameEntry.Event.Fire(this, CloseMusicEventArgs.Create());
                }
            }
            else
            {
                switch (_prop.id)
                {
                    case 40001: //炸弹
                        break;
                    case 40002: //冰冻
                        showObj.transform.position = playerTrans.position;
                        // Set on every frame the item is active, and cleared in the ending branch.
                        player.frozenProp = true;
                        break;
                    case 40003: //全屏炸弹
                        break;
                    case 40004: //跟踪爆炸
                        break;
                    case 40005: //跟踪炸弹
                        showObj.transform.position = playerTrans.position;

                        // Until a monster is found, the flame aims along Player.moveDirection.
                        if (dir == Vector2.zero)
                        {
                            dir = Player.moveDirection;
                        }

                        // Once a monster is found, the aim follows it on each frame; with none in
                        // range, the last direction is kept.
                        Transform finalMonster = GetNearestMonsterTrans();
                        if (finalMonster!=null)
                        {
                            dir =  finalMonster.position - playerTrans.position;
                        }
                        
                        float angle = Vector3.Angle(Vector3.right, dir);
                        // Vector3.Angle is unsigned (0–180), so the sign comes from dir.y.
                        // Example: dir (1, −1) gives 45, turned into −45.
                        angle = dir.y >= 0 ? angle : -angle;

                        // Only an angle within 5 degrees of the previous frame restarts the rotate
                        // tween; on a bigger jump the running tween is left alone that frame.
                        if (Mathf.Abs(lastAngle - angle) <= 5)
                        {
                            showObj.transform.DOKill();
                            showObj.transform.DORotate(Vector3.forward * angle, 0.3f);
                        }

                        
                        // Stored each frame, so after a jump the next frame compares against the
                        // new angle and can rotate again.
                        lastAngle = angle;
                        break;
                }
            }
        }
    }

    private float lastAngle = 0;
    private Vector2 dir;

    public void ReSet()
    {
        elapseTime = 0;
    }

    private Transform GetNearestMonsterTrans()
    {
        // Circles grow by 0.25 from 0.25 up to 7.75, 31 checks in all. The first hit gives the
        // nearest monster to within 0.25; it returns null if none is within 7.75.
        float r = 0.25f;
        Transform monster = null;
        while (r < 8f)
        {
            // OverlapCircle returns one collider, not necessarily the closest one inside that
            // radius.
            Collider2D cl =  Physics2D.OverlapCircle(playerTrans.position, r, 1 << LayerMask.NameToLayer("Monster"));
            if (cl!=null)
            {
                monster = cl.transform;
                break;
            }
            r += 0.25f;
        }

        return monster;
    }
    
}
