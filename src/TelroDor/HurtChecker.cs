/*
 * Applies contact damage to the Owner player when this object's collider hits something tagged
 * "Monster". It then disables the collider for two frames so the same contact cannot hit again at
 * once.
 */
using System.Collections;
using UnityEngine;

namespace TelroDor
{
    /// <summary>
    /// 伤害检测
    /// </summary>
    public class HurtChecker : MonoBehaviour
    {
        private Collider2D _collider;
        public Player Owner { get; set; }

        private void Awake()
        {
            _collider = GetComponent<Collider2D>();
        }

        void OnCollisionEnter2D(Collision2D collision)
        {
            if (collision.gameObject.CompareTag("Monster"))
            {
                LinkMonster linkMonster = collision.gameObject.GetComponent<LinkMonster>();
                // Objects tagged Monster but lacking LinkMonster are ignored.
                if (linkMonster == null) return;
                Monster monster = linkMonster.GetMonster();
                // Frozen monsters deal no damage.
                if (monster.FrozenTime > 0) return;
                _collider.enabled = false;
                StartCoroutine(DoProtect());
                // Damage is the monster's Damage minus the player's Armor, floored at 0: Damage 10
                // with Armor 4 gives 6, and Armor 12 gives 0.
                float Harm = monster.Damage - Owner.GetAttributeFieldValue("Armor");
                Harm = Mathf.Max(0, Harm);
                Owner.OnHit(Harm, linkMonster.GetMonster().Tid);
            }
        }

        private IEnumerator DoProtect()
        {
            // Two yields wait two frames before the collider is enabled again.
            yield return null;
            yield return null;
            _collider.enabled = true;
        }

    }
}
