using UnityEngine.UI;

namespace TelroDor
{
    /// <summary>
    /// Victory screen, queued by the HUD when the player dies or quits after 30 minutes of game
    /// time. Its button reports a win, which the HUD turns into the settlement.
    /// </summary>
    public class WinPanel : UGuiForm
    {
        public Text LifeTime;
        public Button EnterBtn;

        private Game _game;

        protected override void OnInit(object userData)
        {
            base.OnInit(userData);
            EnterBtn.onClick.AddListener(OnClickEnter);
        }

        protected override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            ProcedureMain tempProcedure = (ProcedureMain)GameEntry.Procedure.CurrentProcedure;
            _game = tempProcedure.GetGame();
            GameEntry.Event.Fire(this, CanOpenPanelEventArgs.Create(false));
            LifeTime.text = TimeUtils.FormatTime(_game.GetScene().GameTime);
            EnterBtn.enabled = true;
        }

        /// <summary>
        /// Unlike the other battle panels this one does not resume the game: the run is over, and
        /// the settlement it leads to resumes and stops the game when it closes.
        /// </summary>
        protected override void OnClose(bool isShutdown, object userData)
        {
            base.OnClose(isShutdown, userData);
            GameEntry.Event.Fire(this, CanOpenPanelEventArgs.Create(true));
        }

        private void OnClickEnter()
        {
            EnterBtn.enabled = false;
            Game.PlaySound("UI", 5);
            // Not a revive, but a win: the HUD's JumpSettle opens the settlement.
            GameEntry.Event.Fire(this, PlayerRaisedEventArgs.Create(false, true));
            Close(true);
        }
    }
}
