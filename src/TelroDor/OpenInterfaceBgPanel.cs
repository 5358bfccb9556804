/*
 * Background form whose Bg is shown on every opening. While the form is open, Bg then follows the
 * IsShow value of each OpenInterfaceEventArgs fired, such as the one LoadingPanel fires before
 * closing.
 */
using GameFramework.Event;
using UnityEngine;
using UnityEngine.UI;

namespace TelroDor
{
    public class OpenInterfaceBgPanel : UGuiForm
    {
        public GameObject Bg;

        protected override void OnInit(object userData)
        {
            base.OnInit(userData);
        }

        protected override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            GameEntry.Event.Subscribe(OpenInterfaceEventArgs.EventId, ShowBg);
            Bg.SetActive(true);
        }

        protected override void OnUpdate(float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(elapseSeconds, realElapseSeconds);
        }

        protected override void OnClose(bool isShutdown, object userData)
        {
            base.OnClose(isShutdown, userData);
            GameEntry.Event.Unsubscribe(OpenInterfaceEventArgs.EventId, ShowBg);
        }

        private void ShowBg(object sender, GameEventArgs e)
        {
            // The handler is registered only under OpenInterfaceEventArgs.EventId, which is what
            // this cast relies on.
            var args = (OpenInterfaceEventArgs)e;
            Bg.SetActive(args.IsShow);
        }
    }
}
