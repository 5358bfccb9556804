/*
 * Runs the player-death dialog. On open it takes the running Game from the current ProcedureMain,
 * fires CanOpenPanelEventArgs with false, and reports a death event with weapons and equipment
 * serialized to JSON. The video button requests a rewarded ad from the ad manager, and only an
 * "AdSuccess" result revives the player, reports the revive and closes the form. The give-up
 * button fires PlayerRaisedEventArgs with false and closes. Each button disables itself on click,
 * and OnUpdate re-enables it once more than 0.2 seconds have passed.
 */
using DG.Tweening;
using GameFramework;
using GameFramework.Event;
using UnityEngine;
using UnityEngine.UI;

namespace TelroDor
{
    public class GameOverPanel : UGuiForm
    {
        public Button VideoBtn;
        public Button GiveUpBtn;
        
        private Game _game;
        
        private float _videoBtnTime=0;
        private bool _onVideoBtn=false;
        private float _giveUpBtnTime=0;
        private bool _onGiveUpBtn=false;

        protected override void OnInit(object userData)
        {
            base.OnInit(userData);
            
            VideoBtn.onClick.AddListener(OnclickVideo);
            GiveUpBtn.onClick.AddListener(OnClickGiveUp);
        }

        protected override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            // The cast throws InvalidCastException if the current procedure is not ProcedureMain.
            ProcedureMain tempProcedure = (ProcedureMain) GameEntry.Procedure.CurrentProcedure;
            _game = tempProcedure.GetGame();
            GameEntry.Event.Fire(this,CanOpenPanelEventArgs.Create(false));
            
            //发送玩家死亡事件
            string weaponString=Newtonsoft.Json.JsonConvert.SerializeObject(NowGameData.Instance.GetPlayerWeapon());
            string equipString=Newtonsoft.Json.JsonConvert.SerializeObject(NowGameData.Instance.GetPlayerEquip());
            MelneTec.AdManager.Instance.SendPlayerDeathEvent(NowGameData.Instance.GoldNum,_game.GetScene().GetPlayer().GetPlayerID(),_game.GetScene().SceneId,NowGameData.Instance.Level,_game.GetScene().GameTime,NowGameData.Instance.KillNum,weaponString,equipString,_game.GetScene().GetPlayer().GetKillPlayerId(),_game.HardIndex);


            // OnClickGiveUp and Reward close the form right after locking, so a lock can still be
            // set when the form opens again.
            _videoBtnTime = 0;
            _onVideoBtn = false;
            VideoBtn.enabled = true;

            _giveUpBtnTime = 0;
            _onGiveUpBtn = false;
            GiveUpBtn.enabled = true;
        }

        protected override void OnUpdate(float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(elapseSeconds, realElapseSeconds);

            if (_onVideoBtn)
            {
                // Counts scaled frame time from Time.deltaTime, not the elapseSeconds argument; at
                // 60 frames per second the button returns after about a dozen frames.
                _videoBtnTime += Time.deltaTime;
                if (_videoBtnTime > 0.2f)
                {
                    _videoBtnTime = 0;
                    _onVideoBtn = false;
                    VideoBtn.enabled = true;
                }
            }

            if (_onGiveUpBtn)
            {
                _giveUpBtnTime += Time.deltaTime;
                if (_giveUpBtnTime > 0.2f)
                {
                    _giveUpBtnTime = 0;
                    _onGiveUpBtn = false;
                    GiveUpBtn.enabled = true;
                }
            }
           
            
        }

        protected override void OnClose(bool isShutdown, object userData)
        {
            base.OnClose(isShutdown, userData);
            GameEntry.Event.Fire(this,CanOpenPanelEventArgs.Create(true));
            // Fires CanOpenPanelEventArgs with true and resumes the game on every close, whether
            // by revive or by giving up.
            _game.Resume();
        }

        private void OnclickVideo()
        {
            _onVideoBtn = true;
            VideoBtn.enabled = false;
            
            Game.PlaySound("UI",5);
            // Every result string from the ad goes to GetReward; the button lock runs on its own
            // timer, separate from those results.
            MelneTec.AdManager.Instance.ShowRewardedAd("10004", MelneTec.ADType.Revive, (s) => { GetReward(s); });
        }

        private void GetReward(string result)
        {
            // Strings other than the four below are ignored.
            switch (result)
            {
                case "AdShow":
                    MelneTec.AdManager.Instance.SendRewardAdShowEvent(MelneTec.ADType.Revive);
                    break;
                case "AdClick":
                    MelneTec.AdManager.Instance.SendRewardAdClickEvent(MelneTec.ADType.Revive);
                    break;
                case "AdSuccess":
                    // The reward is granted before the success event is sent.
                    Reward();
                    MelneTec.AdManager.Instance.SendRewardAdSuccessEvent(MelneTec.ADType.Revive);
                    break;
                case "AdFail":
                    MelneTec.AdManager.Instance.SendRewardAdFailEvent(MelneTec.ADType.Revive);
                    break;
            }
        }
        
        //奖励
        private void Reward()
        {
            // Uses up one revive from the shared game data.
            NowGameData.Instance._playerRevive -= 1;
            GameEntry.Event.Fire(this,PlayerRaisedEventArgs.Create(true, false));
            _game.GetScene().GetPlayer().Revive();
            
            //发送玩家复活事件
            string weaponString=Newtonsoft.Json.JsonConvert.SerializeObject(NowGameData.Instance.GetPlayerWeapon());
            string equipString=Newtonsoft.Json.JsonConvert.SerializeObject(NowGameData.Instance.GetPlayerEquip());
            // Passes 1 where the death event passes the killer id.
            MelneTec.AdManager.Instance.SendPlayerReviveEvent(NowGameData.Instance.GoldNum,_game.GetScene().GetPlayer().GetPlayerID(),_game.GetScene().SceneId,NowGameData.Instance.Level,_game.GetScene().GameTime,NowGameData.Instance.KillNum,weaponString,equipString,1,_game.HardIndex);


            Close(true);
        }

        private void OnClickGiveUp()
        {
            _onGiveUpBtn = true;
            GiveUpBtn.enabled = false;
            
            Game.PlaySound("UI",5);
            // Fires the give-up outcome, then closes, which also resumes the game through OnClose.
            GameEntry.Event.Fire(this,PlayerRaisedEventArgs.Create(false, false));
            Close(true);
        }
    }
}
