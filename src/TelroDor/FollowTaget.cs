/*
 * Moves this object toward Target at 3 units per second while IsStart is set and the game is not
 * paused. When it arrives, it snaps onto Target and calls Ower.DestroyOwer once.
 */
using UnityEngine;

namespace TelroDor
{
    public class FollowTaget : MonoBehaviour
    {

        public float Duration { get; set; }
        public Transform Target { get; set; }

        public bool IsStart { get; set; }
        public DropItem Ower { get; set; }
        public Game _game;

        // Start is called before the first frame update
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {
            if (Target == null || !IsStart || _game.IsPause) return;
            // Within 0.1 units the object snaps to the target. IsStart is cleared first so that
            // later frames return early and DestroyOwer does not run again.
            if (Vector3.Distance(Target.position, transform.position) <= 0.1f)
            {
                IsStart = false;
                transform.position = Target.position;
                Ower.DestroyOwer();
                return;
            }
            transform.position = Vector3.MoveTowards(transform.position, Target.position, 3f * Time.deltaTime);
        }
    }
}
