/*
 * Runs a loading bar, alongside two plain data classes of tool fields. Opening the form eases the
 * slider from 0 to 1 over two seconds and subscribes to LoadingMessageEventArgs until the form
 * closes. When that event arrives, the bar is re-tweened to 1 in half a second and then set to
 * 0.99. An OpenInterfaceEventArgs is then fired with false and the form closes.
 */
using System.Collections;
using DG.Tweening;
using GameFramework.Event;
using TelroDor;
using UnityEngine;
using UnityEngine.UI;

namespace TelroDor
{
    public class ToolData
    {
        public int ID = 60004;
        public int ToolWeight;
        public int ToolLevel;
        public int ToolClass = 3;
        public int ToolMaxLevel;
        public int AddToolWeight;
        public bool isNew;
        public bool IsEvo;
        public int FromTid;
    }

    public class ToolSendMessage
    {
        public int Tid;
        public int ToolClass;
        public bool IsEvo;
        public int FromTid;
    }

    public class LoadingPanel : UGuiForm
    {
        private Tweener _tweener;
        public Slider TheSlider;

        protected override void OnInit(object userData)
        {
            base.OnInit(userData);
        }

        protected override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            TheSlider.value = 0f;
            _tweener = TheSlider.DOValue(1, 2f, false).SetEase(Ease.OutSine);
            // Unsubscribed in OnClose, so only an open form reacts to the event.
            GameEntry.Event.Subscribe(LoadingMessageEventArgs.EventId, CanStartGame);
        }

        protected override void OnUpdate(float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(elapseSeconds, realElapseSeconds);
        }

        protected override void OnClose(bool isShutdown, object userData)
        {
            base.OnClose(isShutdown, userData);
            GameEntry.Event.Unsubscribe(LoadingMessageEventArgs.EventId, CanStartGame);
        }

        public void CanStartGame(object sender, GameEventArgs e)
        {
            StartCoroutine(CloseInfor());
        }

        IEnumerator CloseInfor()
        {
            // Kill(false) stops the two-second tween where it stands without jumping to its end,
            // so the half-second tween starts from the bar's current value.
            _tweener.Kill(false);
            _tweener = TheSlider.DOValue(1, 0.5f, false).SetEase(Ease.OutSine);
            yield return new WaitForSeconds(0.5f);
            TheSlider.value = 0.99f;
            // OpenInterfaceBgPanel sets its Bg active from this event's IsShow.
            GameEntry.Event.Fire(this, OpenInterfaceEventArgs.Create(false));
            Close(true);
        }
    }
}
