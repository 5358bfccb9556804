/*
 * On a hit, damages the linked monster and knocks it away from the player by weapon.Knockback;
 * weapon 20001 also sets the attack's hitEffect flag.
 */
using TelroDor;
using UnityEngine;

public class WhipCheck : Check
{
    protected override void HitEnemy(GameObject gameObject)
    {
        var linkMonster = gameObject.GetComponent<LinkMonster>();
        // Objects without LinkMonster are skipped.
        if (linkMonster == null)
        {
            return;
        }
        var enemy = linkMonster.GetMonster();
        Vector3 hitDir = (gameObject.transform.position - player.GetRoot().position).normalized;
        int hitPoint = HitPoint(enemy, out bool isCrit);
        enemy.OnHit(hitPoint, isCrit);
        enemy.KnockBack(attackObj.weapon.Knockback * hitDir);

        if (attackObj.weapon.ID == 20001)
        {
            attackObj.hitEffect = true;
        }
    }
}
