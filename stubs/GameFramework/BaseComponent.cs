// Stand-in for UnityGameFramework's base component, written for this project: game speed only.
using UnityEngine;

namespace UnityGameFramework.Runtime
{
    public sealed class BaseComponent : GameFrameworkComponent
    {
        public void ResetNormalGameSpeed()
        {
            Time.timeScale = 1f;
        }
    }
}
