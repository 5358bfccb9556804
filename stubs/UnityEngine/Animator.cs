// Stand-in for UnityEngine's Animator (Unity engine), written for this project: keeps the state it was told to play; no animation runs.
namespace UnityEngine
{
    public class Animator : Behaviour
    {
        internal string stateName;
        internal int stateLayer;
        internal float stateTime;

        public float speed { get; set; } = 1f;

        public void Play(string stateName, int layer, float normalizedTime)
        {
            this.stateName = stateName;
            stateLayer = layer;
            stateTime = normalizedTime;
        }
    }
}
