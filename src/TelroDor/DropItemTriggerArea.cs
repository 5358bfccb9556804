/*
 * Makes drop items follow the player. Start caches the game, scene and player from the current
 * ProcedureMain. Each 2D trigger entry by an object on the DropItem layer enables its DropItem and
 * sets up a FollowTaget aimed at the player's root.
 */
using UnityEngine;
namespace TelroDor
{
    public class DropItemTriggerArea : MonoBehaviour
    {
        private Game _game;
        private Scene currentScene;
        private Player _player;
        void Start()
        {
            ProcedureMain p = (ProcedureMain)GameEntry.Procedure.CurrentProcedure;
            _game = p.GetGame();
            currentScene = _game.GetScene();
            _player = currentScene.GetPlayer();

        }

        /// <summary>
        /// 进入训练师一定范围就跟随
        /// </summary>
        private void OnTriggerEnter2D(Collider2D other)
        {
            if (other.gameObject.layer == LayerMask.NameToLayer("DropItem"))
            {
                DropItem d = other.gameObject.GetComponent<DropItem>();
                // An object on the drop layer that has no DropItem is destroyed rather than
                // followed.
                if (d == null)
                {
                    Destroy(other.gameObject);
                    return;
                }
                d.enabled = true;
                var f = other.gameObject.GetOrAddComponent<FollowTaget>();
                if (f != null)
                {
                    f.enabled = true;
                    // Uses the player cached in Start, so that lookup must have succeeded before
                    // any trigger is handled.
                    f.Target = _player.GetRoot();
                    f.Ower = d;
                    f.Duration = 0.5f;
                    f._game = _game;
                    f.IsStart = true;
                }
            }
        }
    }
}
