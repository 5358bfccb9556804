/*
 * Holds a wave number paired with a 2D direction.
 */
using GameFramework;
using GameFramework.DataTable;
using UnityGameFramework.Runtime;
using UnityEngine;
using DG.Tweening;

namespace TelroDor
{
    public class WaveInfo
    {
        public int Wave;
        public Vector2 direction;
    }
}
