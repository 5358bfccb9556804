/*
 * Strike over the player's screen box: Init rolls a chance and records every collider in the box,
 * and 0.7 seconds later OnUpdate kills each recorded living monster whose ResistKill is 0 and
 * removes recorded drop items; at 2 seconds it recycles itself.
 */
using TelroDor;
using UnityEngine;

public class WuMangXingCheck : Check
{
    private Animator animator;

    private Collider2D[] cols;

    private bool flag = false;

    private Transform playerTrans;

    private void Awake()
    {
        animator = GetComponentInChildren<Animator>();
    }

    public override void Init(AttackRound attackObj, object userdata = null)
    {
        // base.Init is not called; the shared fields used below are assigned here.
        this.attackObj = attackObj;
        elapseTime = 0;
        isInit = true;

        ProcedureMain procedure = (ProcedureMain)GameEntry.Procedure.CurrentProcedure;
        player = procedure.GetGame().GetScene().GetPlayer();
        playerTrans = player.GetRoot();

        // Example: Critical 0.1 and Luck 1.5 give a 15% chance; the result is passed to Death and,
        // when true, drop items are left out of the sweep.
        flag = Random.Range(0f, 1f) <= attackObj.weapon.Critical * player.GetAttributeFieldValue("Luck");

        // << binds tighter than |, so this ORs one bit per layer.
        int layerMask = 1 << LayerMask.NameToLayer("Monster") | 1 << LayerMask.NameToLayer("SceneObject");
        if (!flag)
        {
            layerMask |= 1 << LayerMask.NameToLayer("DropItem");
        }
        // Taken once here, so colliders arriving during the 0.7 second wait are not affected.
        cols = GetAllTransByScreenBox(layerMask);
    }

    public override void OnUpdate(float elapseSeconds, float realElapseSeconds)
    {
        elapseTime += elapseSeconds;
        if (isInit && elapseTime > 0.7f)
        {
            // Cleared so the sweep runs only once.
            isInit = false;
            if (cols != null)
            {
                foreach (var col in cols)
                {
                    var linkMonster = col.GetComponent<LinkMonster>();
                    if (linkMonster != null && linkMonster.GetMonster() != null && !linkMonster.GetMonster().IsDead && linkMonster.GetMonster().ResistKill == 0)
                    {
                        linkMonster.GetMonster().Death(flag);
                    }
                    else if(linkMonster == null)
                    {
                        var item = col.GetComponent<DropItem>();
                        if (item != null)
                        {
                            item.DestroyOnly();
                        }
                    }
                }
            }
        }

        if (elapseTime >= 2)
        {
            Recycle();
        }
    }

    private Collider2D[] GetAllTransByScreenBox(int layerMask)
    {
        return Physics2D.OverlapBoxAll(playerTrans.position, player.screenBox, 0, layerMask);
    }

    protected override void Recycle()
    {
        attackObj.RemoveCheck(this);
        SimplePool.Instance.GetPool(gameObject.name).Recycle(gameObject);
    }
}
