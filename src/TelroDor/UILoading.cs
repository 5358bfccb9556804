/*
 * Runs the loading splash: shortly after start it animates the slider to full and waits for the
 * start-game-loaded event, then hides itself.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace TelroDor
{
    public class UILoading : MonoBehaviour
    {
        public Slider TheSlider;
        public Text TheText;
        private Tweener _tweener;

        void Start()
        {
            // Init runs 0.1 seconds after Start, through the DelayAction coroutine.
            StartCoroutine(DelayAction(0.1f, () => { Init(); }));
        }

        void Init()
        {
            GameEntry.Event.Subscribe(LoadStartGameOkEventArgs.EventId, OnMainUIOpened);
            MelneTec.AdManager.Instance.SendGameStep(10007);
            // Fills the slider to 1 as a fixed one-second ease-out animation.
            _tweener=TheSlider.DOValue(1,1f).SetEase(Ease.OutSine);
        }

        /// <summary>
        /// Waits the given number of scaled seconds, then runs the action once.
        /// </summary>
        public IEnumerator DelayAction(float duration,System.Action action)
        {
            yield return new WaitForSeconds(duration);
            action();
        }
        // Update is called once per frame
        void Update()
        {
        }

        public void OnMainUIOpened(object sender, GameFramework.Event.GameEventArgs e)
        {
            // The splash hides once, so later menu opens no longer reach this object.
            GameEntry.Event.Unsubscribe(LoadStartGameOkEventArgs.EventId, OnMainUIOpened);
            gameObject.SetActive(false);
        }
    }
}
