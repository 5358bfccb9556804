/*
 * Shows a fading afterimage of the player. Init copies the player's current sprite, position,
 * scale and rotation, then Update fades it out and after activeTime seconds hands the GameObject
 * back to the pool. SetPlayer must be called before Init, and SetPool before the lifetime ends.
 */
using GameFramework;
using UnityEngine;

namespace TelroDor
{
    public class GhostSprite : MonoBehaviour
    {
        private Transform player;
        private SpriteRenderer thisSprite;
        private SpriteRenderer playerSprite;

        private SPool _pool;


        private Color color;

        [Header("时间控制参数")]
        public float activeTime;
        public float activeStart;

        [Header("不透明度控制")]
        public float alphaOriginal;
        public float alphaMultiplier;
        private float alpha;

        public void Init()
        {
            activeTime = 0.6f;
            activeStart = 0.2f;

            alphaOriginal = 0.8f;
            alphaMultiplier = 0.8f;

            thisSprite = GetComponent<SpriteRenderer>();
            playerSprite = player.GetComponentInChildren<SpriteRenderer>();

            alpha = alphaOriginal;
            thisSprite.sprite = playerSprite.sprite;
            transform.position = player.position;
            transform.localScale = player.localScale;
            transform.rotation = player.rotation;

            // This overwrites the 0.2 assigned above, so the lifetime is measured from the moment
            // Init runs.
            activeStart = Time.time;
        }



        public void SetPool(SPool pool)
        {
            _pool = pool;
        }
        public void SetPlayer(Transform playerRoot)
        {
            player = playerRoot;
        }
        void Update()
        {
            // Alpha shrinks by a factor per frame, not per second. Starting at 0.8, three frames
            // give 0.8 × 0.8³ ≈ 0.41, so the fade speed depends on frame rate.
            alpha *= alphaMultiplier;
            color = new Color(1f, 1f, 1f, alpha);
            thisSprite.color = color;

            // The lifetime ends 0.6 s after Init.
            if (Time.time >= (activeStart + activeTime))
            {
                Destroy(this);
                _pool.Recycle(gameObject);
            }
        }
    }
}
