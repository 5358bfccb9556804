/*
 * Each Init places an area at the player, scaled by weapon and player Area and rotated a further
 * 30 degrees per cast, and restarts its "shizhen" animation; monsters entering it get BaseDamage
 * times the player's Duration attribute passed to OnFrozen.
 */
using TelroDor;
using UnityEngine;

public class ShiZhenCheck : Check
{
    public static int index = 0;
    private Animator animator;

    public override void Init(AttackRound attackObj, object userdata = null)
    {
        base.Init(attackObj, userdata);

        // At most one 360 is added: index 12 gives -360 → 0, index 13 gives -390 → -30.
        float angle = -30 * index;
        if (angle <= -360f)
        {
            angle += 360f;
        }

        transform.position = player.GetRoot().position;
        transform.localScale = Vector3.one * attackObj.weapon.Area * player.GetAttributeFieldValue("Area");
        transform.localEulerAngles = Vector3.forward * angle;

        index++;

        if (animator == null)
        {
            animator = GetComponentInChildren<Animator>(true);
        }
        // Replays from time 0 on layer 0 so a reused instance starts the clip over.
        animator.Play("shizhen", 0, 0f);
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

                var linkMonster = collider.gameObject.GetComponent<LinkMonster>();
                if (linkMonster == null)
                {
                    return;
                }

                linkMonster.GetMonster().OnFrozen(attackObj.weapon.BaseDamage * player.GetAttributeFieldValue("Duration"));
            }
        }
    }
}
