/*
 * Runs one weapon attack round. init reads the current player, works out how many strikes to fire
 * and picks the AttackDatas entry whose id matches the weapon. Each OnUpdate call then routes by
 * that id to a Do method, which spawns pooled strike objects through a ShowAttack method and
 * advances every live Check. Each Check stays in checks until it calls RemoveCheck. Once atkTimes
 * reaches Amount (twice Amount for 20010) and checks is empty, the object deactivates and returns
 * itself to the pool named after it; init must run before OnUpdate does anything.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class AttackRound : MonoBehaviour
{
    [HideInInspector]
    public Weapon weapon;
    //攻击数量
    private int Amount;

    /// <summary>
    /// Strikes fired so far; compared with Amount both to pace shots and to decide when the round
    /// is over.
    /// </summary>
    private int atkTimes;
    //玩家位置
    private Transform playerTrans;
    private TelroDor.Player player;
    //攻击数据
    public List<AttackStruct> AttackDatas = new List<AttackStruct>();
    [Serializable]
    public class AttackStruct
    {
        public int id;
        public GameObject prefab;
    }
    /// <summary>
    /// The AttackDatas entry whose id equals the weapon's ID; while it is null, OnUpdate does
    /// nothing but advance elapseTime.
    /// </summary>
    private AttackStruct attack;
    /// <summary>
    /// Seconds since init, added after each frame's dispatch, so the first OnUpdate of a round sees
    /// exactly 0.
    /// </summary>
    private float elapseTime;
    /// <summary>
    /// Live strike objects; entries leave through RemoveCheck, and an empty list is half of every
    /// end-of-round test.
    /// </summary>
    private List<Check> checks;

    /// <summary>
    /// Gates OnUpdate; set at the end of init and cleared when the round recycles itself.
    /// </summary>
    private bool isInit;
    
    private DateTime time;
    /// <summary>
    /// Pool found by this GameObject's name, used to return this object when the round ends.
    /// </summary>
    private TelroDor.SPool sPool;
    [HideInInspector]
    public bool hitEffect;
    /// <summary>
    /// Used only by GetRandomMonsterTransByScreenBox for its random picks.
    /// </summary>
    System.Random rd;
    private void Awake()
    {
        rd = new System.Random();
    }
    /// <summary>
    /// Resets all per-round state, so it has to run every time this object is reused from the pool,
    /// and again from EvolutionAction.
    /// </summary>
    public void init(Weapon wp)
    {
        sPool = TelroDor.SimplePool.Instance.GetPool(name);
        time = DateTime.UtcNow;
        // The direct cast throws unless the current procedure is ProcedureMain, so init may only
        // be called while it is active.
        var mp = (TelroDor.ProcedureMain)TelroDor.GameEntry.Procedure.CurrentProcedure;
        player = mp.GetGame().GetScene().GetPlayer();
        playerTrans = player.GetRoot();
        // checks is allocated once and cleared on later rounds instead of being replaced.
        if (checks == null)
        {
            checks = new List<Check>();
        }
        else
        {
            checks.Clear();
        }
        elapseTime = 0;
        atkTimes = 0;
        weapon = wp;
        // Hooks EvolutionAction into the weapon so the weapon can restart this round under an
        // evolved id.
        this.weapon.evolutionAction = EvolutionAction;
        // The attribute is truncated by the int cast: weapon.Amount 2 with an attribute of 1.7
        // gives Amount 3.
        Amount = weapon.Amount + (int)player.GetAttributeFieldValue("Amount");
        // The first entry with a matching id wins; with no match attack stays null and no strikes
        // are ever fired.
        attack = AttackDatas.Find((AttackStruct a) => { return a.id == weapon.ID; });
        if (attack != null)
        {
            // Per-id setup; several evolved ids reuse the setup of their base id, and ids without
            // a case here start from the values set above.
            switch (attack.id)
            {
                case 10001:
                    Init10001();
                    break;
                case 20001:
                    Init10001();
                    break;
                case 10002:
                    Init10002();
                    break;
                case 10003:
                    Init10003();
                    break;
                case 20003:
                    Init10003();
                    break;
                case 10004:
                    Init10004();
                    break;
                case 10005:
                    Init10005();
                    break;
                case 10006:
                    Init10006();
                    break;
                case 10007:
                    Init10007();
                    break;
                case 20007:
                    Init20007();
                    break;
                case 10008:
                    Init10008();
                    break;
                case 20008:
                    Init10008();
                    break;
                case 10009:
                    Init10009();
                    break;
                case 20010:
                    Init20010();
                    break;
                case 10010:
                    break;
                case 10011:
                    Init10011();
                    break;
                case 10015:
                    break;
                case 10016:
                    Init10016();
                    break;
                default:
                    break;
            }
            
        }
        // hitEffect is cleared only after the setup, so it reflects this round alone.
        isInit = true;
        hitEffect = false;
    }

    /// <summary>
    /// Per-frame driver: first fire strikes for the current id, then update every live Check, then
    /// advance elapseTime.
    /// </summary>
    public void OnUpdate(float elapseSeconds, float realElapseSeconds)
    {
        if (isInit)
        {
            if (attack != null)
            {
                // Ids 10012 to 10014 and any id not listed fire nothing but still update their
                // checks below.
                switch (attack.id)
                {
                    case 10001:
                        Do10001();
                        break;
                    case 20001:
                        Do10001();
                        break;
                    case 10002:
                        Do10002();
                        break;
                    case 20002:
                        Do10002();
                        break;
                    case 10003:
                        Do10003();
                        break;
                    case 20003:
                        Do10003();
                        break;
                    case 10004:
                        Do10004();
                        break;
                    case 20004:
                        Do20004();
                        break;
                    case 10005:
                        Do10005();
                        break;
                    case 20005:
                        Do10005();
                        break;
                    case 10006:
                        Do10006();
                        break;
                    case 20006:
                        Do10006();
                        break;
                    case 10007:
                        Do10007();
                        break;
                    case 20007:
                        Do20007();
                        break;
                    case 10008:
                        Do10008();
                        break;
                    case 20008:
                        Do10008();
                        break;
                    case 10009:
                        Do10009();
                        break;
                    case 20009:
                        Do10009();
                        break;
                    case 10010:
                        Do10010();
                        break;
                    case 20010:
                        Do20010();
                        break;
                    case 10011:
                        Do10011();
                        break;
                    case 10015:
                        Do10015();
                        break;
                    case 10016:
                        Do10016();
                        break;
                    case 10012:
                        break;
                    case 10013:
                        break;
                    case 10014:
                        break;
                    default:
                        break;
                }
                // Index loop over checks; null entries are skipped.
                for (int j = 0; j < checks.Count; j++)
                {
                    Check ch = checks[j];
                    if (ch != null)
                    {
                        ch.OnUpdate(elapseSeconds, realElapseSeconds);
                    }
                }
            }
            // Advanced even when attack is null, and only after the strikes, which is what makes
            // elapseTime == 0 mean the round's first frame.
            elapseTime += elapseSeconds;
        }
    }
    /// <summary>
    /// Spawn points for 10001 strikes, one per strike, stacked upward from the player.
    /// </summary>
    Vector3[] pos;
    /// <summary>
    /// Sign for the next 10001 strike's scale, flipped after each strike; ShowAttack10004 also
    /// reuses it.
    /// </summary>
    int facing;
    /// <summary>
    /// Builds the stacked points from the player's position at init time, so strikes don't follow
    /// later movement: Amount 3 gives points 0.2, 0.4 and 0.6 above it.
    /// </summary>
    private void Init10001()
    {
        pos = new Vector3[Amount];
        for(int i = 0; i < Amount; i++)
        {
            if(i == 0)
            {
                pos[i] = playerTrans.position +Vector3.up* 0.2f;
            }
            else
            {
                pos[i] = pos[i-1] + Vector3.up* 0.2f;
            }
        }
        facing = Mathf.Sign(playerTrans.localScale.x) >= 0 ? 1 : -1;
    }

    /// <summary>
    /// Fires at most one strike per frame: the first while elapseTime is still 0, then strike k
    /// once elapseTime / Interval reaches k. With Interval 0.5 and elapseTime 1.2, (int)2.4 = 2, so
    /// strikes up to index 2 may fire, one per frame. The round ends once all strikes are out and
    /// every Check has removed itself.
    /// </summary>
    private void Do10001()
    {
        if (atkTimes < Amount)
        {
            if (elapseTime == 0)
            {
                ShowAttack10001();
            }
            else if (atkTimes <= (int)(elapseTime / weapon.Interval))
            {
                ShowAttack10001();
            }
        }

        if (atkTimes == Amount && checks.Count <= 0)
        {
            if (hitEffect)
            {
                player.Curl(8);
            }
            // Deactivating and clearing isInit before recycling means any later OnUpdate on this
            // instance does nothing until init runs again.
            this.gameObject.SetActive(false);
            isInit = false;
            sPool.Recycle(this.gameObject);
        }
    }
    private void ShowAttack10001()
    {
        TelroDor.Game.PlaySound("UI", 13);
        var p = TelroDor.SimplePool.Instance.CreatePool(attack.prefab, 5, 20, TelroDor.Scene.Pool.transform);
        var go = p.Spawn();
        // pos is indexed before atkTimes is incremented, so strike k uses the k-th stacked point.
        go.transform.position = pos[atkTimes];
        go.transform.localScale = Vector3.one;
        // Flipping both x and y by facing mirrors the strike; the Area multiplier below is
        // applied after this reset.
        go.transform.SetLocalScaleX(facing);
        go.transform.SetLocalScaleY(facing);
        // With a right-facing player the first strike gets scale (1, 1) and the second (-1, -1),
        // and so on alternately.
        facing *= -1;
        // The Area product multiplies the whole scale vector, z included.
        go.transform.localScale *= weapon.Area * player.GetAttributeFieldValue("Area");
        atkTimes += 1;
        var ck = go.GetComponent<Check>();
        go.SetActive(true);
        go.GetComponent<Animator>().Play("Bianzi", 0, 0);
        // Check.Init runs only after the object is active and its transform and animation are set.
        ck.Init(this);
        checks.Add(ck);
    }
    private void Init10002()
    {
        
    }
    /// <summary>
    /// Same pacing as Do10001, except that the first strike is keyed on atkTimes == 0 instead of
    /// elapseTime == 0.
    /// </summary>
    private void Do10002()
    {
        if (atkTimes < Amount)
        {
            
            if (atkTimes == 0)
            {
                ShowAttack10002();
            }
            else if (atkTimes <= (int)(elapseTime / weapon.Interval))
            {
                ShowAttack10002();
            }
        }

        if(atkTimes == Amount && checks.Count <= 0)
        {
            this.gameObject.SetActive(false);
            isInit = false;
            sPool.Recycle(this.gameObject);
        }
    }
    private void ShowAttack10002()
    {
        Transform trans = GetNearestMonsterTrans();
        // Counted before the target test, so strikes with no monster in range still use up Amount
        // and the round can end.
        atkTimes++;
        if (trans != null)
        {
            var p = TelroDor.SimplePool.Instance.CreatePool(attack.prefab, 5, weapon.PoolLimit, TelroDor.Scene.Pool.transform, true);
            Vector3 dir = (trans.position - playerTrans.position).normalized;
            var go = p.Spawn();
            go.transform.position = playerTrans.position + dir * 0.05f;
            // Vector3.Angle is unsigned (0 to 180), so the sign from the target being above or
            // below the player turns it into a signed z rotation; a target straight below gives 90
            // * -1 = -90.
            int y = trans.position.y >= playerTrans.position.y ? 1: -1;
            go.transform.eulerAngles = new Vector3(0, 0, Vector3.Angle(Vector3.right,dir) * y);
            go.transform.localScale = Vector3.one * weapon.Area * player.GetAttributeFieldValue("Area");
            var ck = go.GetComponent<Check>();
            go.SetActive(true);
            ck.Init(this, dir);
            checks.Add(ck);
        }
    }


    private void Init10003()
    {
        
    }
    private void Do10003()
    {
        if (atkTimes < Amount)
        {
            if (atkTimes == 0)
            {
                ShowAttack10003();
            }
            else if (atkTimes <= (int)(elapseTime / weapon.Interval))
            {
                ShowAttack10003();
            }
        }

        if (atkTimes == Amount && checks.Count <= 0)
        {
            this.gameObject.SetActive(false);
            isInit = false;
            sPool.Recycle(this.gameObject);
        }
    }
    private void ShowAttack10003()
    {
        TelroDor.Game.PlaySound("UI", 15);
        atkTimes++;
        var p = TelroDor.SimplePool.Instance.CreatePool(attack.prefab, 5, weapon.PoolLimit, TelroDor.Scene.Pool.transform, true);
        var go = p.Spawn();
        Vector2 moveDir = TelroDor.Player.moveDirection;
        // A player standing still fires to the right.
        if (moveDir == Vector2.zero)
        {
            moveDir = Vector2.right;
        }
        // Signed angle from +x in the range -180 to 180, then snapped to the nearest 45 degree
        // step; moving straight down gives 90, negated to -90, which falls in the -112.5 to -67.5
        // band and becomes 270.
        float angle = Vector3.Angle(Vector3.right, moveDir);
        angle = moveDir.y >= 0 ? angle : -angle;
        if (angle >= -22.5 && angle < 22.5)
        {
            angle = 0;
        }
        else if (angle >= 22.5 && angle < 67.5)
        {
            angle = 45;
        }
        else if (angle >= 67.5 && angle < 112.5)
        {
            angle = 90;
        }
        else if (angle >= 112.5 && angle < 157.5)
        {
            angle = 135;
        }
        else if (angle >= 157.5 || angle < -157.5)
        {
            angle = 180;
        }
        else if (angle >= -157.5 && angle < -112.5)
        {
            angle = 225;
        }
        else if (angle >= -112.5 && angle < -67.5)
        {
            angle = 270;
        }
        else if (angle >= -67.5 && angle < -22.5)
        {
            angle = 315;
        }
        go.transform.eulerAngles = new Vector3(0, 0, angle);
        // Shifts the spawn point sideways along the strike's rotated up axis by a random amount
        // from -0.3 to 0.3.
        go.transform.position = playerTrans.position + go.transform.up * UnityEngine.Random.Range(-0.3f, 0.3f);
        go.transform.localScale = Vector3.one * weapon.Area * player.GetAttributeFieldValue("Area");
        var ck = go.GetComponent<Check>();
        go.SetActive(true);
        // The rotated x axis of the strike is the direction handed to the Check.
        ck.Init(this, go.transform.right);
        checks.Add(ck);
    }

    private void Init10004()
    {
        
    }
    private void Do10004()
    {
        if (atkTimes < Amount)
        {
            if (elapseTime == 0)
            {
                ShowAttack10004();
            }
            else if (atkTimes <= (int)(elapseTime / weapon.Interval))
            {
                ShowAttack10004();
            }
        }
        
        if(atkTimes == Amount && checks.Count <= 0)
        {
            this.gameObject.SetActive(false);
            isInit = false;
            sPool.Recycle(this.gameObject);
        }
    }
    private void ShowAttack10004()
    {
        TelroDor.Game.PlaySound("UI", 20);
        var p = TelroDor.SimplePool.Instance.CreatePool(attack.prefab, 5, 20, TelroDor.Scene.Pool.transform);
        var go = p.Spawn();
        var ck = go.GetComponent<Check>();
        go.SetActive(true);
        // facing is read again from the player's scale on every strike, so it follows turns
        // between shots.
        facing = Mathf.Sign(playerTrans.localScale.x) >= 0 ? 1 : -1;
        // x steps one unit per strike toward the facing side plus 0 to 0.5 jitter, at fixed y 6;
        // the third strike (atkTimes 2) facing left gets x from -2 to -1.5. The vector goes to the
        // Check as userdata.
        Vector3 origin = new Vector3(atkTimes * facing + UnityEngine.Random.Range(0.0f, 0.5f), 6, 0);
        ck.Init(this, origin);
        checks.Add(ck);
        // Incremented after the origin is built, so the first strike uses step 0.
        atkTimes++;
    }


    private void Init20004()
    {
        
    }
    private void Do20004()
    {
        if (atkTimes < Amount)
        {
            if (elapseTime == 0)
            {
                ShowAttack20004();
            }
            else if (atkTimes <= (int)(elapseTime / weapon.Interval))
            {
                ShowAttack20004();
            }
        }
        
        if(atkTimes == Amount && checks.Count <= 0)
        {
            this.gameObject.SetActive(false);
            isInit = false;
            sPool.Recycle(this.gameObject);
        }
    }
    private void ShowAttack20004()
    {
        TelroDor.Game.PlaySound("UI", 20);
        // Spreads strikes evenly round a full circle: Amount 4 gives 0, 90, 180 and 270 degrees,
        // passed to the Check as userdata.
        float angle = (360f / Amount) * atkTimes;
        var p = TelroDor.SimplePool.Instance.CreatePool(attack.prefab, 5, 20, TelroDor.Scene.Pool.transform, true);
        var go = p.Spawn();
        var ck = go.GetComponent<Check>();
        go.SetActive(true);
        ck.Init(this, angle);
        checks.Add(ck);
        atkTimes++;
    }


    private void Init10005()
    {
        
    }
    private void Do10005()
    {
        if (atkTimes < Amount)
        {
            if (elapseTime == 0)
            {
                ShowAttack10005();
            }
            else if (atkTimes <= (int)(elapseTime / weapon.Interval))
            {
                ShowAttack10005();
            }
        }
        
        if(atkTimes == Amount && checks.Count <= 0)
        {
            this.gameObject.SetActive(false);
            isInit = false;
            sPool.Recycle(this.gameObject);
        }
    }
    private void ShowAttack10005()
    {
        TelroDor.Game.PlaySound("UI", 20);
        Transform trans = GetNearestMonsterTrans();
        // Without a monster in range the strike goes along +x; otherwise the offset to the nearest
        // monster is passed on without being normalized.
        var dir = Vector3.right;
        if (trans != null)
        {
            dir = trans.position - playerTrans.position;
        }
        var p = TelroDor.SimplePool.Instance.CreatePool(attack.prefab, 5, weapon.PoolLimit, TelroDor.Scene.Pool.transform);
        var go = p.Spawn();
        var ck = go.GetComponent<Check>();
        go.SetActive(true);
        ck.Init(this, dir);
        checks.Add(ck);
        atkTimes++;
    }

    private void Init10006()
    {
       
    }
    /// <summary>
    /// No interval here: one strike per frame until Amount have been fired.
    /// </summary>
    private void Do10006()
    {
        if (atkTimes < Amount)
        {
            ShowAttack10006();
        }
        
        if(atkTimes == Amount && checks.Count <= 0)
        {
            this.gameObject.SetActive(false);
            isInit = false;
            sPool.Recycle(this.gameObject);
        }
    }
    private void ShowAttack10006()
    {

        // Same even circular spread as ShowAttack20004.
        float angle = (360f / Amount) * atkTimes;
        var p = TelroDor.SimplePool.Instance.CreatePool(attack.prefab, 5, weapon.PoolLimit, TelroDor.Scene.Pool.transform);
        var go = p.Spawn();
        go.transform.eulerAngles = Vector3.one;
        go.transform.localScale = Vector3.one * 0.1f;
        // Placed at the world origin rather than at the player, with a fixed 0.1 scale.
        go.transform.position = Vector3.zero;
        var ck = go.GetComponent<Check>();
        go.SetActive(true);
        ck.Init(this, angle);
        checks.Add(ck);
        atkTimes++;
    }


    private void Init10007()
    {
        
    }
    /// <summary>
    /// Either ShowAttack10007 fires the whole volley in one call or, with no monster within 6
    /// units, the round ends without firing.
    /// </summary>
    private void Do10007()
    {
        if (atkTimes < Amount)
        {
            ShowAttack10007(GetRandomMonsterTrans());
        }
        
        if(atkTimes == Amount && checks.Count <= 0)
        {
            this.gameObject.SetActive(false);
            isInit = false;
            sPool.Recycle(this.gameObject);
        }
    }
    private void ShowAttack10007(Transform trans)
    {

        TelroDor.Game.PlaySound("UI", 16);
        if (trans != null)
        {
            while (atkTimes < Amount)
            {
                var p = TelroDor.SimplePool.Instance.CreatePool(attack.prefab, 5, weapon.PoolLimit, TelroDor.Scene.Pool.transform, true);
                Vector3 dir = (trans.position - playerTrans.position).normalized;
                var go = p.Spawn();
                int y = trans.position.y >= playerTrans.position.y ? 1 : -1;
                go.transform.eulerAngles = new Vector3(0, 0, Vector3.Angle(Vector3.right, dir) * y);
                go.transform.position = playerTrans.position + dir * 0.05f;
                // Builds a fan around the aim line. Odd and even strikes alternate sides, and each
                // pair sits 0.05 further out, turns 4 more degrees and sits 0.05 less far forward.
                // With Amount 3, strike 0 is 0.15 ahead on the line; strike 1 is 0.05 to one side,
                // 0.10 ahead and turned -4 degrees; strike 2 mirrors it at +4.
                int x = atkTimes % 2 == 0 ? 1 : -1;
                go.transform.position += go.transform.up * Mathf.CeilToInt(atkTimes / 2.0f) * x * 0.05f + go.transform.right * (Amount - Mathf.CeilToInt(atkTimes / 2.0f)) * 0.05f;
                if(atkTimes> 0)
                    go.transform.eulerAngles += new Vector3(0, 0, Mathf.CeilToInt(atkTimes / 2.0f) * x) * 4;
                go.transform.localScale = Vector3.one * weapon.Area * player.GetAttributeFieldValue("Area");
                var ck = go.GetComponent<Check>();
                go.SetActive(true);
                ck.Init(this, go.transform.right);
                checks.Add(ck);
                atkTimes++;
            }
        }
        else
        {
            // With no target the round recycles itself at once, having fired nothing.
            this.gameObject.SetActive(false);
            isInit = false;
            sPool.Recycle(this.gameObject);
        }
    }



    /// <summary>
    /// Aim point shared by every 20007 strike, fixed when the round starts.
    /// </summary>
    Vector3 targetPos;
    /// <summary>
    /// Falls back to one unit right of the player when no monster is within 6 units.
    /// </summary>
    private void Init20007()
    {
        if (GetRandomMonsterTrans() != null)
        {
            targetPos = GetRandomMonsterTrans().position;
        }
        else
        {
            targetPos = playerTrans.position + Vector3.right;
        }
    }
    private void Do20007()
    {
        if (atkTimes < Amount)
        {
            if (elapseTime == 0)
            {
                ShowAttack20007(targetPos);
            }
            else if (atkTimes <= (int)(elapseTime / weapon.Interval))
            {
                ShowAttack20007(targetPos);
            }
        }

        if (atkTimes == Amount && checks.Count <= 0)
        {
            this.gameObject.SetActive(false);
            isInit = false;
            sPool.Recycle(this.gameObject);
        }
    }
    private void ShowAttack20007(Vector3 pos)
    {

        TelroDor.Game.PlaySound("UI", 16);
        var p = TelroDor.SimplePool.Instance.CreatePool(attack.prefab, 5, weapon.PoolLimit, TelroDor.Scene.Pool.transform, true);
        Vector3 dir = (pos - playerTrans.position).normalized;
        var go = p.Spawn();
        int y = pos.y >= playerTrans.position.y ? 1 : -1;
        go.transform.eulerAngles = new Vector3(0, 0, Vector3.Angle(Vector3.right, dir) * y);
        go.transform.position = playerTrans.position + dir * 0.05f;
        // Same alternating fan as 10007 but with 10 degree steps, no forward staggering and one
        // strike per Interval: strike 1 turns -10 degrees, strike 2 +10 and strike 3 -20.
        int x = atkTimes % 2 == 0 ? 1 : -1;
        go.transform.position += go.transform.up * Mathf.CeilToInt(atkTimes / 2.0f) * x * 0.05f;
        if (atkTimes > 0)
            go.transform.eulerAngles += new Vector3(0, 0, Mathf.CeilToInt(atkTimes / 2.0f) * x) * 10;
        go.transform.localScale = Vector3.one * weapon.Area * player.GetAttributeFieldValue("Area");
        var ck = go.GetComponent<Check>();
        go.SetActive(true);
        ck.Init(this, go.transform.right);
        checks.Add(ck);
        atkTimes++;
    }


    
    /// <summary>
    /// Spawns one object parented to the player at its local origin, so it follows the player, and
    /// registers its Check. Do10008 is empty and never runs the end test, so the round stays up
    /// until EvolutionAction replaces it.
    /// </summary>
    private void Init10008()
    {
        var p = TelroDor.SimplePool.Instance.CreatePool(attack.prefab, 1, 1, TelroDor.Scene.Pool.transform);
        var go = p.Spawn();
        go.transform.SetParent(playerTrans);
        go.transform.localPosition = Vector3.zero;
        var ck = go.GetComponent<Check>();
        go.SetActive(true);
        ck.Init(this);
        checks.Add(ck);
    }
    private void Do10008()
    {
        

    }

    private void Init10009()
    {
    }
    private void Do10009()
    {
        if (atkTimes < Amount)
        {
            if(atkTimes == 0)
            {
                ShowAttack10009();
            }
            else if (atkTimes <= (int)(elapseTime / weapon.Interval))
            {
                ShowAttack10009();
            }
            
        }

        if (atkTimes == Amount && checks.Count <= 0)
        {
            this.gameObject.SetActive(false);
            isInit = false;
            sPool.Recycle(this.gameObject);
        }
    }
    private void ShowAttack10009()
    {
        atkTimes++;
        var p = TelroDor.SimplePool.Instance.CreatePool(attack.prefab, 5, weapon.PoolLimit, TelroDor.Scene.Pool.transform, true);
        // Point on a 1.8-radius circle around the player at -30 degrees times
        // ShengShuiCheck.GetIndex(); an index of 1 gives an offset of about (1.56, -0.90). The
        // strike spawns 8 units above the player and receives this point as userdata.
        float Xposition = 1.8f * Mathf.Cos(-30 * ShengShuiCheck.GetIndex() * Mathf.Deg2Rad) + playerTrans.position.x;
        float Yposition = 1.8f * Mathf.Sin(-30 * ShengShuiCheck.GetIndex() * Mathf.Deg2Rad) + playerTrans.position.y;
        var dir = new Vector3(Xposition, Yposition);
        var go = p.Spawn();
        go.transform.position = playerTrans.position + Vector3.up * 8;
        go.transform.localScale = Vector3.one * weapon.Area * player.GetAttributeFieldValue("Area");
        var ck = go.GetComponent<Check>();
        go.SetActive(true);
        ck.Init(this, dir);
        checks.Add(ck);
    }


    private void Init10010()
    {
    }
    private void Do10010()
    {
        if (atkTimes < Amount)
        {
            ShowAttack10010();
        }

        if (atkTimes == Amount && checks.Count <= 0)
        {
            this.gameObject.SetActive(false);
            isInit = false;
            sPool.Recycle(this.gameObject);
        }
    }
    private void ShowAttack10010()
    {
        TelroDor.Game.PlaySound("UI", 18);
        // Up to Amount monsters inside the player's screenBox, or null when there are none.
        Transform[] trans = GetRandomMonsterTransByScreenBox(Amount);
        if (trans != null)
        {
            for (int j = 0; j < trans.Length; j++)
            {
                Vector3 pos = trans[j].position;
                var p = TelroDor.SimplePool.Instance.CreatePool(attack.prefab, 5, weapon.PoolLimit, TelroDor.Scene.Pool.transform);
                var go = p.Spawn();
                // The Check is looked up in the children as well as on the spawned object itself.
                var ck = go.GetComponentInChildren<Check>();
                go.transform.position = pos;
                go.transform.localEulerAngles = Vector3.zero;
                go.SetActive(true);
                ck.Init(this);
                checks.Add(ck);
            }
        }
        // Marks the round as fully fired after one volley, however many monsters were found, none
        // included.
        atkTimes = Amount;
    }


    /// <summary>
    /// Clears the positions kept from a previous round, so the second wave only revisits this
    /// round's targets.
    /// </summary>
    private void Init20010()
    {
        posList.Clear();
        times = 0;
    }
    /// <summary>
    /// Wave counter for 20010: 0 before the first volley, 1 after it, 2 after the second.
    /// </summary>
    private int times = 0;
    /// <summary>
    /// First-wave target positions, reused by the second wave.
    /// </summary>
    List<Vector3> posList = new List<Vector3>();
    /// <summary>
    /// The first wave fires at once and the second once elapseTime reaches one Interval. Each wave
    /// adds Amount to atkTimes, so the round ends at Amount * 2 with no checks left.
    /// </summary>
    private void Do20010()
    {
        if (times == 0)
        {
            ShowAttack20010();
            times = 1;
        }
        else if (times == 1 && elapseTime >= weapon.Interval)
        {
            ShowAttack20010();
            times = 2;
        }

        if (atkTimes == Amount * 2 && checks.Count <= 0)
        {
            this.gameObject.SetActive(false);
            isInit = false;
            sPool.Recycle(this.gameObject);
        }
    }
    private void ShowAttack20010()
    {
        TelroDor.Game.PlaySound("UI", 18);
        // times is read before Do20010 updates it, so 0 selects the first wave.
        if (times == 0)
        {
            Transform[] trans = GetRandomMonsterTransByScreenBox(Amount);
            if (trans != null)
            {
                
                for (int j = 0; j < trans.Length; j++)
                {
                    Vector3 pos = trans[j].position;
                    var p = TelroDor.SimplePool.Instance.CreatePool(attack.prefab, 5, weapon.PoolLimit, TelroDor.Scene.Pool.transform);
                    var go = p.Spawn();
                    var ck = go.GetComponentInChildren<Check>();
                    go.transform.position = pos;
                    // First-wave strikes get a random whole-degree z tilt from -45 to 44, because
                    // int Random.Range excludes its maximum.
                    go.transform.localEulerAngles = Vector3.forward * UnityEngine.Random.Range(-45, 45);
                    // Positions are stored as they were at the first wave, so the second wave
                    // strikes the same spots whether or not the monsters have moved.
                    posList.Add(pos);
                    go.SetActive(true);
                    ck.Init(this);
                    checks.Add(ck);
                }
            }
        }
        else
        {
            for (int j = 0; j < posList.Count; j++)
            {
                Vector3 pos = posList[j];
                var p = TelroDor.SimplePool.Instance.CreatePool(attack.prefab, 5, weapon.PoolLimit, TelroDor.Scene.Pool.transform);
                var go = p.Spawn();
                var ck = go.GetComponentInChildren<Check>();
                go.transform.position = pos;
                go.transform.localEulerAngles = Vector3.zero;
                go.SetActive(true);
                ck.Init(this);
                checks.Add(ck);
            }
        }
        // Added per wave whatever number of strikes actually spawned.
        atkTimes += Amount;
    }
    /// <summary>
    /// Forces a single strike, ignoring both weapon.Amount and the player's attribute.
    /// </summary>
    private void Init10011()
    {
        Amount = 1;
    }
    private void Do10011()
    {
        if (atkTimes < Amount)
        {
            ShowAttack10011();
        }

        if (atkTimes == Amount && checks.Count <= 0)
        {
            this.gameObject.SetActive(false);
            isInit = false;
            sPool.Recycle(this.gameObject);
        }
    }
    private void ShowAttack10011()
    {
        TelroDor.Game.PlaySound("UI", 24);
        var p = TelroDor.SimplePool.Instance.CreatePool(attack.prefab, 1, 1, TelroDor.Scene.Pool.transform);
        var go = p.Spawn();
        go.transform.position = playerTrans.position;
        go.GetComponentInChildren<Animator>().Play("WuMangXing", 0, 0);
        var ck = go.GetComponent<Check>();
        go.SetActive(true);
        ck.Init(this);
        checks.Add(ck);
        atkTimes++;
    }

    private void Init10015()
    {
        
    }
    /// <summary>
    /// Direction of the most recent 10015 strike; each later strike turns it further.
    /// </summary>
    Vector3 _dir;
    private void Do10015()
    {
        if (atkTimes < Amount)
        {
            if(elapseTime == 0)
            {
                ShowAttack10015();
            }
            else if (atkTimes <= (int)(elapseTime / weapon.Interval))
            {
                ShowAttack10015();
            }
        }

        if (atkTimes == Amount && checks.Count <= 0)
        {
            this.gameObject.SetActive(false);
            isInit = false;
            sPool.Recycle(this.gameObject);
        }
    }
    private void ShowAttack10015()
    {
        TelroDor.Game.PlaySound("UI", 21);
        if (atkTimes == 0)
        {
            // The first strike aims at a random monster within 6 units, or along +x when there is
            // none.
            Transform trans = GetRandomMonsterTrans();
            _dir = Vector3.right;
            if (trans != null)
            {
                _dir = (trans.position - playerTrans.position).normalized;
            }
        }
        else
        {
            // Later strikes rotate the previous direction by a random -30 to 30 degrees about z,
            // so the turns add up: two turns of +20 put the third strike 40 degrees off the first.
            float z = UnityEngine.Random.Range(-30f, 30);
            _dir = Quaternion.AngleAxis(z, Vector3.forward) * _dir;
        }
        var p = TelroDor.SimplePool.Instance.CreatePool(attack.prefab, 5, weapon.PoolLimit, TelroDor.Scene.Pool.transform);
        var go = p.Spawn();
        var ck = go.GetComponent<Check>();
        go.SetActive(true);
        ck.Init(this, _dir);
        checks.Add(ck);
        atkTimes++;
    }

    /// <summary>
    /// Uses the weapon's Amount alone, dropping the player's Amount attribute that init added.
    /// </summary>
    private void Init10016()
    {
        Amount = weapon.Amount;
    }
    private void Do10016()
    {
        if (atkTimes < Amount)
        {
            if (elapseTime == 0)
            {
                ShowAttack10016();
            }
            else if (atkTimes <= (int)(elapseTime / weapon.Interval))
            {
                ShowAttack10016();
            }
        }

        if (atkTimes == Amount && checks.Count <= 0)
        {
            this.gameObject.SetActive(false);
            isInit = false;
            sPool.Recycle(this.gameObject);
        }
    }
    private void ShowAttack10016()
    {
        TelroDor.Game.PlaySound("UI", 19);
        var p = TelroDor.SimplePool.Instance.CreatePool(attack.prefab, 5, weapon.PoolLimit, TelroDor.Scene.Pool.transform);
        var go = p.Spawn();
        go.transform.position = playerTrans.position + Vector3.up * 8;
        go.transform.localScale = Vector3.one * weapon.Area * player.GetAttributeFieldValue("Area");
        var ck = go.GetComponent<Check>();
        go.SetActive(true);
        ck.Init(this);
        checks.Add(ck);
        atkTimes++;
    }

    

    /// <summary>
    /// Grows a circle around the player in 0.25 steps from 0.25 up to 7.75 (31 queries at most) and
    /// returns the collider found at the smallest radius that holds one; null when nothing on the
    /// Monster layer is within 7.75.
    /// </summary>
    Transform GetNearestMonsterTrans()
    {
        float area = 0.25f;
        Transform result = null;
        while (area < 8)
        {
            var colliders = Physics2D.OverlapCircle(playerTrans.position, area, 1 << LayerMask.NameToLayer("Monster"));
            if (colliders != null)
            {
                result = colliders.transform;
                break;
            }
            area += 0.25f;
        }
        return result;
    }

    /// <summary>
    /// Uniform pick among all Monster-layer colliders within 6 units; the int Random.Range excludes
    /// its upper bound, so the index stays in range. Null when there are none.
    /// </summary>
    Transform GetRandomMonsterTrans()
    {
        float area = 6;
        Transform result = null;
        var colliders = Physics2D.OverlapCircleAll(playerTrans.position, area, 1 << LayerMask.NameToLayer("Monster"));
        if (colliders != null && colliders.Length > 0)
        {
            result = colliders[UnityEngine.Random.Range(0, colliders.Length)].transform;
        }
        return result;
    }

    /// <summary>
    /// With at most count monsters in the screenBox around the player, all are returned. With more,
    /// count independent random picks are made, so a monster can appear more than once: 5 monsters
    /// and count 3 give 3 picks. Null when there are none.
    /// </summary>
    Transform[] GetRandomMonsterTransByScreenBox(int count)
    {
        Transform[] result = null;
        Collider2D[] colliders = Physics2D.OverlapBoxAll(playerTrans.position, player.screenBox, 0, 1 << LayerMask.NameToLayer("Monster"));
        if (colliders != null && colliders.Length > 0)
        {
            if (colliders.Length <= count)
            {
                result = new Transform[colliders.Length];
                for (int i = 0; i < colliders.Length; i++)
                {
                    result[i] = colliders[i].transform;
                }
            }
            else
            {
                result = new Transform[count];
                for (int i = 0; i < count; i++)
                {
                    result[i] = colliders[rd.Next(0, colliders.Length)].transform;
                }
            }
        }
        return result;
    }


    /// <summary>
    /// Called by a Check when it finishes; removing the last one lets the Do methods end the round.
    /// </summary>
    public void RemoveCheck(Check c)
    {
        checks.Remove(c);
    }

    /// <summary>
    /// Only id 20008 is acted on: the persistent object from Init10008 (checks[0]) goes back to the
    /// pool named after the prefab, then init runs again with the player's 20008 weapon, which
    /// spawns a new object through Init10008.
    /// </summary>
    void EvolutionAction(int id)
    {
        if (id == 20008)
        {
            var p = TelroDor.SimplePool.Instance.GetPool(attack.prefab.name);
            var go = checks[0].gameObject;
            checks.Clear();
            p.Recycle(go);
            Weapon newWp = player.GetAllWeapons().Find(w => { return w.ID == 20008; });
            init(newWp);
        }
    }
}
