/*
 * Drives one play session. Start opens the opening and background UI panels, picks stage 10001 and
 * activates the "Camera" object. EnterBattleScene builds a Scene from SceneId and enters it, and
 * Update then ticks TimerManager and the current scene each frame unless paused or stopped. Pause
 * and Resume freeze and restore timers, the player and 2D physics stepping, while Stop tears the
 * scene down. RefreshOpenGameEventArgs is a pooled event with no payload, and PlaySound plays a
 * TBAudio row if the music or sound-effect setting allows it.
 */
using GameFramework.Event;
using GameFramework.Sound;
using Newtonsoft.Json;
using UnityEngine;
namespace TelroDor
{
    public class RefreshOpenGameEventArgs : GameEventArgs
    {
        /// <summary>
        /// The id comes from the type's hash code, so every instance shares one value for both
        /// subscribing and firing.
        /// </summary>
        public static readonly int EventId = typeof(RefreshOpenGameEventArgs).GetHashCode();
        public override int Id
        {
            get
            {
                return EventId;
            }
        }
        public static RefreshOpenGameEventArgs Create()
        {
            // Taken from the framework reference pool. Clear has nothing to reset because the
            // event carries no data.
            return GameFramework.ReferencePool.Acquire<RefreshOpenGameEventArgs>();
        }
        public override void Clear()
        {
        }
    }
    public class Game
    {
        int _playerId;
        public int PlayerId { get => _playerId; set => _playerId = value; }

        private int _sceneId;
        private int _hardIndex;
        public int SceneId { get => _sceneId; set => _sceneId = value; }
        public int HardIndex { get => _hardIndex; set => _hardIndex = value; }
        private Scene _curScene;

        public Scene GetScene()
        {
            return _curScene;
        }
        public bool IsPause { get; set; }

        public GameObject MainCamera { get; set; }
        public void Start()
        {
            MelneTec.AdManager.Instance.SendGameStep(10009);
            GameEntry.UI.OpenUIForm(AssetUtility.GetUIFormAsset("OpenGamePanel"), Constant.UIGroupNames.DefaultGroup, true); //打开开场UI


            GameEntry.UI.OpenUIForm(AssetUtility.GetUIFormAsset("OpenInterfaceBgPanel"), Constant.UIGroupNames.LowGroup);

            // Start only chooses the stage; no Scene exists until EnterBattleScene runs.
            SceneId = 10001; //开始先进入一级战场
            IsStop = false;
            MainCamera = GameObject.Find("Camera");
            if (MainCamera != null)
            {
                MainCamera.SetActive(true);
            }
        }

        //执行关卡内逻辑
        private bool IsStop;
        public void Update(float elapseSeconds, float realElapseSeconds)
        {
            // Returns before ticking anything while IsPause or IsStop is set, so timers and scene
            // logic freeze together.
            if (IsPause || IsStop) return;

            TimerManager.Instance.Update(elapseSeconds, realElapseSeconds);

            if (_curScene != null)
            {
                _curScene.Update(elapseSeconds, realElapseSeconds);
            }
        }

        public void Pause()
        {
            // Expects a current scene, because _curScene is read below without a null check.
            IsPause = true;
            TimerManager.Instance.PauseAllTimer();
            if (_curScene.GetPlayer() != null)
            {
                _curScene.GetPlayer().SetPause(IsPause);
            }
            // Script mode stops Physics2D from stepping on its own, so rigidbodies and collisions
            // halt until Resume sets FixedUpdate back.
            Physics2D.simulationMode = SimulationMode2D.Script;
        }

        public void Resume()
        {
            IsPause = false;
            TimerManager.Instance.RecoverAllTimer();
            if (_curScene.GetPlayer() != null)
            {
                _curScene.GetPlayer().SetPause(IsPause);
            }
            Physics2D.simulationMode = SimulationMode2D.FixedUpdate;
        }

        public void Stop()
        {
            if (MainCamera != null)
            {
                MainCamera.SetActive(true);
            }
            // IsStop stays set until EnterBattleScene clears it, so Update does nothing in
            // between.
            IsStop = true;
            TimerManager.Instance.CancelAllTimer();
            if (_curScene != null)
            {
                // OnLeave runs before CleanUp. The reference is then dropped so that Update no
                // longer reaches the old scene.
                _curScene.OnLeave();
                _curScene.CleanUp();
                _curScene = null;
            }
        }
        public void EnterBattleScene()
        {
            // Builds the scene from whatever SceneId holds at this moment. The scene is created
            // and entered before IsStop is cleared.
            _curScene = new Scene(SceneId);
            _curScene.OnEnter();
            IsStop = false;
        }

        public static int PlaySound(string soundGroupName, int id,bool isLoop = false)
        {
            // Looping sounds are gated by the music setting and one-shots by the sound-effect
            // setting. When the matching toggle is off nothing plays and -1 is returned; otherwise
            // the framework's sound serial id is returned.
            if (isLoop)
            {
                if (Global.Instance.GetMusic)
                {
                    PlaySoundParams playSoundParams = PlaySoundParams.Create();
                    playSoundParams.Loop = isLoop;
                    playSoundParams.FadeInSeconds = 0;
                    // id must name a TBAudio row, and its AudioName is turned into a sound asset
                    // path.
                    var Audioname = AssetUtility.GetSoundAsset(GameEntry.DataTable.GetDataTable<TBAudio>().GetDataRow(id).AudioName);
                    return GameEntry.Sound.PlaySound(Audioname, soundGroupName, playSoundParams);
                }
            }
            else
            {
                if (Global.Instance.GetSoundEffect)
                {
                    PlaySoundParams playSoundParams = PlaySoundParams.Create();
                    playSoundParams.Loop = isLoop;
                    playSoundParams.FadeInSeconds = 0;
                    var Audioname = AssetUtility.GetSoundAsset(GameEntry.DataTable.GetDataTable<TBAudio>().GetDataRow(id).AudioName);
                    return GameEntry.Sound.PlaySound(Audioname, soundGroupName, playSoundParams);
                }
            }
            return -1;
        }
    }
}
