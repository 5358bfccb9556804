/*
 * Drives the in-game HUD while a run is in progress. Each frame it moves the player from the
 * joystick, opens at most one queued popup and pauses the game for it, and refreshes the timer,
 * the experience bar, the arrows toward off-screen boxes and the pause-button cooldown. Event
 * handlers subscribed in OnOpen feed experience, gold, kills, items, level-up choices and death or
 * win results into fields and into the popup queue. Twelve slots show owned weapons (0–5) and
 * equipment (6–11), and their icons load through a shared sprite cache in
 * Global.Instance.LoadedImage. OnClose undoes the subscriptions and destroys everything the form
 * created.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;
using GameFramework.Event;
using GameFramework.Resource;
using UnityEngine.Events;
using GameFramework.DataTable;
using System;

namespace TelroDor
{
    public class UIMainForm : UGuiForm
    {
        /// <summary>
        /// One HUD slot. isAdd true means the slot is still empty and may be filled. Tid identifies
        /// the weapon or equipment shown in it, and Level is the number on its label.
        /// </summary>
        class MainToolData
        {

            public int Tid;
            public int Level;
            public bool isAdd;
            public GameObject ToolEntity;
            public Text LevelText;
            public Image Icon;

            /// <summary>
            /// Updates only the level label. The icon is set separately through LoadImage.
            /// </summary>
            public void Init()
            {

                LevelText.text = "Lv" + Level.ToString();

            }

        }
        /// <summary>
        /// A pending popup. Name is the UI form asset name given to AssetUtility.GetUIFormAsset,
        /// and Message is passed to the opened form as its user data.
        /// </summary>
        class PanelData
        {
            public string Name;
            public string Message;
        }
        public Slider ExpSlider;
        public GameObject WeaponItem;
        public GameObject GiftsItem;
        public GameObject WeaponContent;
        public GameObject GiftContent;
        public Button StopBtn;
        public Button TestBtn;
        public Button BoxBtn;
        public GameObject GoldIcon;
        public GameObject SignDirect;
        public GameObject SignsContent;
        public Text GameTimeText;
        public Text GoldText;
        public Text KillText;
        public Text Level;
        public Text SliderValue;
        public Button MessageBtn;
        public Button AddBox;
        /// <summary>
        /// Amount of experience added by each click of TestBtn.
        /// </summary>
        public int NeedCount = 20000;

        /// <summary>
        /// Arrow widgets for boxes. Each frame BoxDirect resizes this list so that index i matches
        /// the i-th "GetItem" drop it found.
        /// </summary>
        private List<GameObject> _signsList;
        /// <summary>
        /// One callback pair shared by every LoadImage request. The LoadContent passed as user data
        /// tells OnLoadSuccess which Image to fill.
        /// </summary>
        private LoadAssetCallbacks _loadAssetCallbacks;
        /// <summary>
        /// Seconds accumulated since the timer label last changed. RefreshGameTime resets it after
        /// each one-second update.
        /// </summary>
        private float _inTime;
        private float _gameTime;
        private int _kills;
        private float _golds;
        private int _level;
        /// <summary>
        /// Experience toward the current level. A level-up subtracts that level's requirement, so
        /// any surplus carries over to the next level.
        /// </summary>
        private float _Exp;
        private Camera _uiCamera;
        /// <summary>
        /// Distance, in SignsContent local units, from the player's projected position to each
        /// arrow. It is set in OnInit.
        /// </summary>
        private float min_radius;
        private float max_radius;
        private Game _game;
        private Player _player;
        private Joystick _joystick;
        /// <summary>
        /// Time since the bar was last evaluated. RefreshSlider checks every 0.21 s, and AddExp and
        /// LevelUpOver set this to 0.21 to force a check on the next frame.
        /// </summary>
        private float _sliderRefreshTime;
        /// <summary>
        /// Stays false from the start of a level-up tween until it completes. While false,
        /// RefreshSlider neither advances the timer nor re-evaluates the bar.
        /// </summary>
        private bool _isRefresh;
        /// <summary>
        /// Kept so that OnClose can kill a level-up tween that is still running.
        /// </summary>
        private Tween _levelUpTween;
        /// <summary>
        /// Twelve entries in creation order: indices 0–5 are weapon slots and 6–11 are equipment
        /// slots. RefreshTools relies on this split.
        /// </summary>
        private List<MainToolData> _playerTool;

        public Button ShiftButton;
        /// <summary>
        /// Percent most recently drawn by a slider tween. RefreshSlider skips any update that would
        /// not go above it, so the bar only moves forward, except for the reset to 0 after a
        /// level-up.
        /// </summary>
        private float recordValue;
        private bool _isMove;
        /// <summary>
        /// Positions of the boxes spawned by AddBoxs.
        /// </summary>
        private List<Vector3> _box;
        /// <summary>
        /// First-in, first-out list of popups. OnUpdate opens the head entry and pauses the game,
        /// so later entries wait until the game is resumed.
        /// </summary>
        private List<PanelData> openPanelQueue;

        /// <summary>
        /// Cooldown for StopBtn. It grows only inside OnUpdate after the pause checks, so it
        /// advances only while the game is running.
        /// </summary>
        private float _pauseBtnTime;
        private bool _onPauseBtn;

        /// <summary>
        /// Sound id of the looping track started by the 40005 skill. _isPlayerSoundOver is false
        /// while that track should keep playing.
        /// </summary>
        private int _ToolMusicId;
        private bool _isPlayerSoundOver;
        private bool _isRefreSilder;

        /// <summary>
        /// Runs once per form instance: wires the buttons, creates the lists and resolves the UI
        /// camera and the Game object. Per-run state is reset in OnOpen instead.
        /// </summary>
        protected override void OnInit(object userData)
        {
            base.OnInit(userData);

            _loadAssetCallbacks= new LoadAssetCallbacks(OnLoadSuccess,OnLoadFailed);

            _signsList = new List<GameObject>();

            _playerTool = new List<MainToolData>();
            
            StopBtn.onClick.AddListener(OnclickStop);

            BoxBtn.onClick.AddListener(OnClickBoxBtn);

            // Debug shortcut that adds NeedCount experience through the normal AddExp path.
            TestBtn.onClick.AddListener(() => {
                AddExp(NeedCount);
            
            });

            MessageBtn.onClick.AddListener(DebugMessage);
            ShiftButton.onClick.AddListener(ShiftWeapon);
            max_radius = 500;
            min_radius = 360;

            // Needs an active GameObject named "UICamera". Its camera converts screen points into
            // SignsContent space in BoxDirect.
            _uiCamera = GameObject.Find("UICamera").GetComponent<Camera>();

            // The cast throws if the current procedure is not a ProcedureMain.
            ProcedureMain curProcedure = (ProcedureMain)GameEntry.Procedure.CurrentProcedure;
            _game = curProcedure.GetGame();

            AddBox.onClick.AddListener(AddBoxs);

            openPanelQueue = new List<PanelData>();
            

        }

        /// <summary>
        /// Subscriptions made here are matched one-for-one by Unsubscribe calls in OnClose.
        /// </summary>
        protected override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            GameEntry.Event.Subscribe(AddPlayerEvent.EventId,OnAddPlayer);
            GameEntry.Event.Subscribe(GetWeaponAndEquipEventArgs.EventId, LevelUpOver);
            GameEntry.Event.Subscribe(AddPlayerGoldEventArgs.EventId,RefreshPlayerGold);
            GameEntry.Event.Subscribe(PlayerRaisedEventArgs.EventId, JumpSettle);
            GameEntry.Event.Subscribe(MeetDropItemEventArgs.EventId, GetProps);
            GameEntry.Event.Subscribe(MonsterDeathEvent.EventId, RefreshKill);
            GameEntry.Event.Subscribe(PlayerDeathEventArgs.EventId, JumpDeath);
            GameEntry.Event.Subscribe(CanOpenPanelEventArgs.EventId, OpenPanel);
            GameEntry.Event.Subscribe(CloseMusicEventArgs.EventId, CloseToolMusic);
            // Expects a child named "Joystick" that carries a VariableJoystick component.
            var joystick = transform.Find("Joystick").gameObject;
            this._joystick = joystick.GetComponent<VariableJoystick>();

            _inTime = 0;
            _gameTime = 0;
            _gameTime = 3550;
            _kills = 0;
            _golds = 0;
            _Exp = 0;
            GameTimeText.text = "00:00";
            ExpSlider.value = 0;
            SliderValue.text = "0%";
            _level = 1;
            _sliderRefreshTime = 0;
            _isRefresh = true;
            Level.text = "1";
            GoldText.text = "0";
            KillText.text = "0";

            recordValue=0;
            _isMove = true;

            // InitTools must run first. AddPlayer reaches RefreshTools, which indexes _playerTool
            // from slot 0 and would fail on an empty list.
            InitTools();
            AddPlayer();
            InitPlayerWeapon();
            // Stops the previous background track by its stored id, then stores the new id in
            // Global so the next open can stop it in turn.
            GameEntry.Sound.StopSound(Global.Instance.MusicBgID);
            Global.Instance.MusicBgID = Game.PlaySound("Bg", 2, true);


            _box = new List<Vector3>();

            _pauseBtnTime = 0f;
            _onPauseBtn = false;
            StopBtn.enabled = true;

            GameEntry.Event.Fire(this, LoadingMessageEventArgs.Create());

            _ToolMusicId = 0;
            _isPlayerSoundOver = true;


        }
        /// <summary>
        /// Re-enables StopBtn once more than 0.2 s of unpaused time has passed. At 60 fps that is
        /// about 13 updates.
        /// </summary>
        private void RefreshPauseBtn()
        {
            if (_onPauseBtn)
            {
                _pauseBtnTime += Time.deltaTime;

                if (_pauseBtnTime > 0.2f) {
                    _pauseBtnTime = 0f;
                    _onPauseBtn = false;
                    StopBtn.enabled = true;

                }
            }
        }

        /// <summary>
        /// Creates six weapon slots and six equipment slots, all empty with hidden icons. It then
        /// fills them in dictionary order from NowGameData. Weapons start at index 0 and equipment
        /// at index 6, so each dictionary is expected to hold at most six entries.
        /// </summary>
        private void InitTools()
        {
            
            for (int i = 0; i <6; i++)
            {
                GameObject toolEntity = Instantiate(WeaponItem, WeaponContent.transform);
                Image Icon = toolEntity.transform.Find("Image").GetComponent<Image>();
                Text levelText = toolEntity.transform.Find("Text").GetComponent<Text>();
                Text LvBg = toolEntity.transform.Find("Image/Text").GetComponent<Text>();

                toolEntity.SetActive(true);
                Icon.gameObject.SetActive(false);

                MainToolData mainToolData = new MainToolData();
                mainToolData.ToolEntity = toolEntity;
                mainToolData.Icon = Icon;
                // Marks the slot as free, so that RefreshTools can place a newly gained tool here.
                mainToolData.isAdd = true;
                mainToolData.LevelText = levelText;
                _playerTool.Add(mainToolData);


            }

            for (int j = 0; j <6; j++)
            {

                GameObject toolEntity = Instantiate(GiftsItem, GiftContent.transform);
                Image Icon = toolEntity.transform.Find("Image").GetComponent<Image>();
                Text levelText = toolEntity.transform.Find("Text").GetComponent<Text>();
                Text LvBg = toolEntity.transform.Find("Image/Text").GetComponent<Text>();
                toolEntity.SetActive(true);
                Icon.gameObject.SetActive(false);

                MainToolData mainToolData = new MainToolData();
                mainToolData.ToolEntity = toolEntity;
                mainToolData.Icon = Icon;
                mainToolData.isAdd = true;
                mainToolData.LevelText = levelText;
                _playerTool.Add(mainToolData);
            }

            IDataTable<TBWeaponBase> weaponTable = GameEntry.DataTable.GetDataTable<TBWeaponBase>();
            IDataTable<TBEquipBase> equipTable = GameEntry.DataTable.GetDataTable<TBEquipBase>();

            Dictionary<int, int> playerWeapon = NowGameData.Instance.GetPlayerWeapon();
            Dictionary<int, int> PlayerEquip = NowGameData.Instance.GetPlayerEquip();
            int addIndex = 0;
            foreach (var  kv in playerWeapon)
            {
                _playerTool[addIndex].Tid=kv.Key;
                _playerTool[addIndex].Level = kv.Value;
                _playerTool[addIndex].isAdd = false;
                _playerTool[addIndex].LevelText.gameObject.SetActive(true);
                _playerTool[addIndex].Init();

                string ResName = weaponTable.GetDataRow(kv.Key).Icon;
                string loadPath = "Public/" + ResName;
                // The icon stays hidden until LoadImage assigns a sprite and activates it, at half
                // scale.
                LoadImage(_playerTool[addIndex].Icon, loadPath, ResName, new Vector3(.5f, .5f, .5f));
                addIndex++;
            }
            // Equipment always starts at slot 6, however many weapon slots were filled.
            addIndex = 6;
            foreach (var kv in PlayerEquip)
            {
                _playerTool[addIndex].Tid = kv.Key;
                _playerTool[addIndex].Level = kv.Value;

                _playerTool[addIndex].LevelText.gameObject.SetActive(true);
                _playerTool[addIndex].isAdd = false;
                _playerTool[addIndex].Init();
                string ResName = equipTable.GetDataRow(kv.Key).Icon;
                string loadPath = "Public/" + ResName;
                LoadImage(_playerTool[addIndex].Icon, loadPath, ResName, new Vector3(.5f, .5f, .5f));
                addIndex++;
            }

        }
        /// <summary>
        /// 清除生成的实体
        /// </summary>
        void CleanEntity()
        {
            // Destroys every slot and arrow and empties all three lists. The next OnOpen calls
            // InitTools again, which appends twelve new slots and expects to start from an empty
            // list.
            if (_playerTool != null)
            {
                for (int i = 0; i < _playerTool.Count; i++)
                {
                    // 确保对象存在，然后销毁
                    if (_playerTool[i].ToolEntity != null)
                    {
                        Destroy(_playerTool[i].ToolEntity);
                    }
                }
                _playerTool.Clear();
            }

            if(_signsList!=null)
            {
                for (int i = 0; i < _signsList.Count; i++)
                {
                    // 确保对象存在，然后销毁
                    if (_signsList[i] != null)
                    {
                        Destroy(_signsList[i]);
                    }
                }
                _signsList.Clear();
            }
            
            // Drops any popups not yet shown, so none of them opens in the next session.
            openPanelQueue.Clear();
        }


        private void OnAddPlayer(object sender,GameEventArgs e)
        {

            AddPlayer();
        }
        /// <summary>
        /// Caches the player from the scene only once. It returns early if the scene does not exist
        /// yet or a player is already cached, and on success it pushes the owned weapons into the
        /// slots.
        /// </summary>
        private void AddPlayer()
        {
            Scene scene = _game.GetScene();
            if (scene==null)
            {
                return;
            }
            if (_player!= null)
            {
                return;
            }
            _player = scene.GetPlayer();
            InitPlayerWeapon();

        }
        /// <summary>
        /// 初始化玩家的武器
        /// </summary>
        private void InitPlayerWeapon()
        {
            // Wraps each owned weapon in a ToolSendMessage with ToolClass 1. A weapon already in a
            // slot then hits the same-Tid branch of RefreshTools and only has its level refreshed,
            // unless the message counts as an evolution.
            Dictionary<int, int> playerWeapons = NowGameData.Instance.GetPlayerWeapon();

            List<ToolSendMessage> tools = new List<ToolSendMessage>();
            foreach (var kv in playerWeapons)
            {
                ToolSendMessage message = new ToolSendMessage();
                message.Tid = kv.Key;
                message.ToolClass = 1;
                tools.Add(message);
            }
            RefreshTools(tools);

        }

        /// <summary>
        /// Returns early when there is no game, the game is paused or there is no player. Because
        /// opening a popup pauses the game, each later frame stops here until something resumes it,
        /// which is what makes queued popups appear one at a time.
        /// </summary>
        protected override void OnUpdate(float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(elapseSeconds, realElapseSeconds);
            if (_game==null)
            {
                return;
            }
           
            if (_game.IsPause)
            {
                return;
            }
            if (_player==null)
            {
                return;
            }
            // Movement needs a held key or mouse button, a non-zero joystick direction, an active
            // joystick and _isMove. Any other frame calls StopMove.
            if (Input.anyKey && _joystick.Direction != Vector2.zero && _joystick.gameObject.activeInHierarchy && _isMove)
            {
                _player.Move(_joystick.Direction);
            }
            else
            {
                _player.StopMove();
            }

            if (openPanelQueue != null && openPanelQueue.Count > 0)
            {
                // The pause takes effect at once, but the rest of this update still runs: the
                // timer, the slider, the arrows and the cooldown.
                _game.Pause();
                PanelData panelInfo = openPanelQueue[0];
                openPanelQueue.RemoveAt(0);
                
                // The sound is chosen by panel name. WinPanel and GameOverPanel open without one.
                if (panelInfo.Name == "LevelUpPanel")
                {
                    Game.PlaySound("UI", 3, false);
                }
                else if (panelInfo.Name == "BoxPanel")
                {
                    Game.PlaySound("UI", 6, false);
                }
                else if (panelInfo.Name == "PausePanel")
                {
                    Game.PlaySound("UI", 5, false);
                }
                // The third argument is the framework's flag for pausing covered UI forms. Message
                // reaches the opened form as its user data.
                GameEntry.UI.OpenUIForm(AssetUtility.GetUIFormAsset(panelInfo.Name), Constant.UIGroupNames.TipGroup, true, panelInfo.Message);
            }

            RefreshGameTime();
            RefreshSlider();
            BoxDirect(_game.GetScene().GetNoExpDropItem());
            RefreshPauseBtn();
        }

        /// <summary>
        /// Every 0.21 s it turns _Exp into a percentage of the current level's requirement and
        /// tweens the bar to it over 0.2 s. For example, a requirement of 50 with _Exp 20 gives
        /// 40%. With _Exp 60 it gives 120%: _Exp drops to 10, the level goes up, the bar fills to
        /// 100, and on completion the level is applied and a LevelUpPanel is queued.
        /// </summary>
        private void RefreshSlider()
        {
            
            if (_isRefresh)
            {
                _sliderRefreshTime += Time.deltaTime;
                if (_sliderRefreshTime >= 0.21f)
                {
                    IDataTable<TBLevelExp> levelTable = GameEntry.DataTable.GetDataTable<TBLevelExp>();
                    // The row count is taken as the highest level. Past it, the bar is pinned at
                    // 100 and the timer is not reset, so this check repeats every frame.
                    if (_level > levelTable.GetAllDataRows().Length)
                    {
                        ExpSlider.value = 100;
                        return;
                    }
                    // Rows are looked up by id equal to the level number.
                    TBLevelExp levelReq = levelTable.GetDataRow(_level);
                    float value = (_Exp / levelReq.ExpReq) * 100;
                    int needExp = levelReq.ExpReq;
                    float overValue = _Exp;
                    _sliderRefreshTime = 0;
                    float start = ExpSlider.value;

                    // Nothing changes when the percentage does not exceed what is drawn, for
                    // example when no experience arrived since the last check.
                    if (recordValue >= value)
                    {
                        return;
                    }
                    // Surplus experience can cover the next level too. With requirements 50 and
                    // then 80 and _Exp 140, this leaves 90 at level 2. After the reset, the next
                    // check gives 112.5% and levels up again.
                    if (value>=100)
                    {
                        _Exp -= needExp;
                        _level++;
                        value = 100;
                        _isRefresh = false;
                        _levelUpTween = DOTween.To(delegate (float tweenValue) 
                        {
                            ExpSlider.value = tweenValue;
                            recordValue = tweenValue;
                            SliderValue.text = Mathf.FloorToInt(tweenValue).ToString() + "%";
                            
                        }, ExpSlider.value, value, 0.2f).OnComplete(() => 
                        {
                            RefreshLevel();
                            JumpLevelUp();
                            recordValue = 0;
                            ExpSlider.value = 0;
                            SliderValue.text = "0%";
                            _isRefresh = true;
                        });
                    }
                    else
                    {
                        // Ordinary progress. _isRefresh is already true in this branch, so the
                        // completion callback does not change it.
                        DOTween.To(delegate (float tweenValue) 
                        {
                            ExpSlider.value = tweenValue;
                            recordValue = tweenValue; 
                            SliderValue.text = Mathf.FloorToInt(tweenValue).ToString() + "%";
                        }, ExpSlider.value, value, 0.2f)
                        .OnComplete(() =>
                        {
                            _isRefresh = true;
                        });
                    }
                }
            }
        }
        /// <summary>
        /// Mirrors OnOpen: removes all nine handlers, then destroys the created widgets before the
        /// form is closed.
        /// </summary>
        protected override void OnClose(bool isShutdown, object userData)
        {
            GameEntry.Event.Unsubscribe(AddPlayerEvent.EventId, OnAddPlayer);
            GameEntry.Event.Unsubscribe(GetWeaponAndEquipEventArgs.EventId, LevelUpOver);
            GameEntry.Event.Unsubscribe(AddPlayerGoldEventArgs.EventId, RefreshPlayerGold);
            GameEntry.Event.Unsubscribe(PlayerRaisedEventArgs.EventId, JumpSettle);
            GameEntry.Event.Unsubscribe(MeetDropItemEventArgs.EventId, GetProps);
            GameEntry.Event.Unsubscribe(MonsterDeathEvent.EventId, RefreshKill);
            GameEntry.Event.Unsubscribe(PlayerDeathEventArgs.EventId, JumpDeath);
            GameEntry.Event.Unsubscribe(CanOpenPanelEventArgs.EventId, OpenPanel);
            GameEntry.Event.Unsubscribe(CloseMusicEventArgs.EventId, CloseToolMusic);
            CleanEntity();
            // A level-up tween still running would complete on the closed HUD without its player.
            _levelUpTween?.Kill();
            _player = null;
            // Stops the skill track if one is still playing, so it does not outlive the HUD.
            GameEntry.Sound.StopSound(_ToolMusicId);
            base.OnClose(isShutdown, userData);
        }
        /// <summary>
        /// Completion handler for LoadImage requests. The user data must be a LoadContent, and the
        /// cast throws for any other type. It accepts either a Texture2D, wrapped in a Sprite that
        /// covers the whole texture with a centred pivot, or a Sprite as is.
        /// </summary>
        private void OnLoadSuccess(string assetName, object asset, float duration, object userData)
        {
            LoadContent content = (LoadContent)userData;
            if (content == null)
            {
                Debug.LogError("GetToolPanel LoadContent is null ");
                return;
            }
            if (content.Node == null)
            {
                Debug.LogError("GetToolPanel LoadContent Node is null");
                return;
            }
            Sprite tempSprite = null;

            // `as` combined with Unity's implicit Object-to-bool conversion acts as a non-null
            // type test.
            if (asset as Texture2D)
            {
                Texture2D texture = (Texture2D)asset;
                tempSprite = Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                tempSprite.name = texture.name;
            }
            else if (asset as Sprite)
            {
                tempSprite = (Sprite)asset;
            }
            if (tempSprite != null)
            {
                content.Node.sprite = tempSprite;

                content.Node.SetNativeSize();

                content.Node.transform.localScale = content.Double;
                content.Node.gameObject.SetActive(true);

                // Caches the sprite under the resource name, so later LoadImage calls for that
                // name skip loading. When two loads of the same name overlap, the first one to
                // finish is cached and the second only fills its own Image.
                if (!Global.Instance.LoadedImage.ContainsKey(content.Name))
                {
                    Global.Instance.LoadedImage.Add(content.Name, tempSprite);
                    return;
                }
            }
            else
            {
                Debug.LogError("GetToolPanel tempSprite is null");
            }
        }

        /// <summary>
        /// Only logs the failure. The icon stays hidden, because only a successful load activates
        /// it.
        /// </summary>
        private void OnLoadFailed(string assetName, LoadResourceStatus status, string errorMessage, object userData)
        {
            Debug.LogError("加载失败+" + assetName);
        }

        /// <summary>
        /// Pushes the level to the shared game data, the label and the player. It is called from
        /// the level-up tween, so _player must still be set.
        /// </summary>
        private void RefreshLevel()
        {
            NowGameData.Instance.Level = _level;
            Level.text = _level.ToString();
            _player.Level = _level;
        }
        /// <summary>
        /// Disabling the button stops repeated taps from queuing several pause panels. The panel
        /// itself opens on the next OnUpdate, and RefreshPauseBtn re-enables the button.
        /// </summary>
        private void OnclickStop()
        {
            StopBtn.enabled = false;
            _onPauseBtn = true;
            PanelData panelInfo = new PanelData();
            panelInfo.Name = "PausePanel";
            panelInfo.Message = "0";
            openPanelQueue.Add(panelInfo);
        }
        /// <summary>
        /// Skips the popup queue: it pauses and opens BoxPanel straight away, with the string
        /// "60013" as user data.
        /// </summary>
        private void OnClickBoxBtn()
        {
          
            _game.Pause();
            object openArgs = 60013.ToString();
            GameEntry.UI.OpenUIForm(AssetUtility.GetUIFormAsset("BoxPanel"), Constant.UIGroupNames.TipGroup, openArgs);

        }
       
        /// <summary>
        /// Once a second it copies the scene's GameTime and formats it with TimeUtils.FormatTime.
        /// The scene, not this form, owns the clock.
        /// </summary>
        private void RefreshGameTime()
        {
            _inTime += Time.deltaTime;
            if (_inTime >= 1f)
            {
                _gameTime = _game.GetScene().GameTime;
                GameTimeText.text = TimeUtils.FormatTime(_gameTime);
                _inTime = 0f;
            }
        }
        /// <summary>
        /// While a level-up is in progress, setting the timer to 0.21 makes the first check after
        /// _isRefresh returns to true happen at once, so the new experience shows up without
        /// waiting.
        /// </summary>
        private void AddExp(float count)
        {
             _Exp += count;

            if (!_isRefresh)
            {
                _sliderRefreshTime = 0.21f;
            }

        }
        /// <summary>
        /// Counts the label up from the old total to the new one over 0.1 s.
        /// </summary>
        private void AddKill(int count)
        {
            TextEffect(KillText, _kills, _kills + count, 0.1f);
            _kills += count;
        }
        /// <summary>
        /// Applies each gained item in order, and first records its Tid with
        /// Global.Instance.AddDropsID. Weapons (class 1) and equipment (class 2) search their slot
        /// ranges front to back. A message whose FromTid matches a slot evolves that slot, a
        /// matching Tid only refreshes the level, and otherwise the first empty slot is filled. If
        /// every slot is taken and none matches, the item gets no slot.
        /// </summary>
        private void RefreshTools(List<ToolSendMessage> playerGettools)
        {
            IDataTable<TBItemBase> itemTempTable = GameEntry.DataTable.GetDataTable<TBItemBase>();
            IDataTable<TBWeaponBase> weaponTempTable = GameEntry.DataTable.GetDataTable<TBWeaponBase>();
            IDataTable<TBEquipBase> equipTable = GameEntry.DataTable.GetDataTable<TBEquipBase>();
            for (int i = 0; i < playerGettools.Count; i++)
            {
               
                Global.Instance.AddDropsID(playerGettools[i].Tid);

                if (playerGettools[i].ToolClass==1)
                {
                    for (int j = 0; j < 6; j++)
                    {
                        // An evolution replaces the source weapon in place, resets it to level 1
                        // and loads the icon of the new Tid.
                        if (playerGettools[i].IsEvo && playerGettools[i].FromTid == _playerTool[j].Tid)
                        {
                            _playerTool[j].Tid = playerGettools[i].Tid;
                            _playerTool[j].Level = 1;
                            _playerTool[j].Init();
                            string ResName = weaponTempTable.GetDataRow(_playerTool[j].Tid).Icon;
                            string loadPath = "Public/" + ResName;
                            LoadImage(_playerTool[j].Icon, loadPath, ResName, new Vector3(.5f,.5f,.5f));
                            break;
                        }
                        else if (_playerTool[j].Tid == playerGettools[i].Tid)
                        {
                            _playerTool[j].Level = NowGameData.Instance.GetWeaponLevel(_playerTool[j].Tid);
                            _playerTool[j].Init();
                            break;
                        }
                        else if (_playerTool[j].isAdd)
                        {
                            _playerTool[j].LevelText.gameObject.SetActive(true);
                            _playerTool[j].Tid = playerGettools[i].Tid;
                            _playerTool[j].Level = NowGameData.Instance.GetWeaponLevel(_playerTool[j].Tid);
                            _playerTool[j].isAdd = false;
                            _playerTool[j].Init();
                            string ResName = weaponTempTable.GetDataRow(_playerTool[j].Tid).Icon;
                            string loadPath = "Public/" + ResName;
                            LoadImage(_playerTool[j].Icon, loadPath, ResName, new Vector3(.5f, .5f, .5f));
                            break;
                        }
                    }
                }
                else if (playerGettools[i].ToolClass == 2)
                {
                    // Runs through every equipment slot, from index 6 to the end of the list.
                    for (int j = 6; j < _playerTool.Count; j++)
                    {
                        if (_playerTool[j].Tid == playerGettools[i].Tid)
                        {
                            _playerTool[j].Level = NowGameData.Instance.GetEquipLevel(_playerTool[j].Tid);
                            _playerTool[j].Init();
                            break;
                        }
                        else if (_playerTool[j].isAdd)
                        {
                            _playerTool[j].LevelText.gameObject.SetActive(true);
                            _playerTool[j].Tid = playerGettools[i].Tid;
                            _playerTool[j].isAdd = false;
                            string ResName = equipTable.GetDataRow(_playerTool[j].Tid).Icon;
                            string loadPath = "Public/" + ResName;
                            LoadImage(_playerTool[j].Icon, loadPath, ResName, new Vector3(.5f,.5f,.5f));
                            _playerTool[j].Level = NowGameData.Instance.GetEquipLevel(_playerTool[j].Tid);
                            _playerTool[j].Init();
                            break;
                        }
                    }
                    // Any gain of equipment 50011 also fires a RefreshAreaRadiusEventsArgs event.
                    if (playerGettools[i].Tid==50011)
                    {
                        GameEntry.Event.Fire(this, RefreshAreaRadiusEventsArgs.Create());
                    }
                }
                else if (playerGettools[i].ToolClass == 3 && playerGettools[i].Tid != 60004)
                {
                    TBItemBase item=itemTempTable.GetDataRow(playerGettools[i].Tid);
                    if(item== null)
                    {
                        Debug.LogError(playerGettools[i].Tid);
                        return;
                    }
                    RefreshGoldCountEff(int.Parse(item.BonusValue));
                }
                else
                {
                    TBItemBase tempItem = itemTempTable.GetDataRow(playerGettools[i].Tid);
                    
                    _player.Curl(int.Parse(tempItem.BonusValue));
                    Global.Instance.ReviveHP += int.Parse(tempItem.BonusValue);
                }
            }

        }
        /// <summary>
        /// Adds the floored amount to the saved gold and keeps the exact total in _golds for the
        /// label. For example, with _golds 12 and count 5, GoldNum gains 5 and the label counts
        /// from 12 to 17 over 1 s. Meanwhile the icon grows to 1.5 and shrinks back, half a second
        /// each way.
        /// </summary>
        private void RefreshGoldCountEff(float count)
        {
            NowGameData.Instance.GoldNum += Mathf.FloorToInt(count);

            float time = 1;
            TextEffect(GoldText, Mathf.FloorToInt(_golds), Mathf.FloorToInt(_golds + count), time);
            GoldIcon.transform.DOScale(new Vector3(1.5f, 1.5f, 1.5f), time / 2).OnComplete(() =>
            {
                GoldIcon.transform.DOScale(new Vector3(1f, 1f, 1f), time / 2);
            });
            _golds += count;
        }

        /// <summary>
        /// Points arrows toward boxes ("GetItem" drops) whose position falls outside a ±360 by ±450
        /// area of SignsContent. Each visible arrow sits min_radius from the player's projected
        /// position, along the world x/y direction to the box.
        /// </summary>
        private void BoxDirect(List<DropItem> boxItems)
        {
            List<Vector3> boxTargetPos = new List<Vector3>();
            for (int i=0;i<boxItems.Count;i++)
            {
                if (boxItems[i].ItemClass== "GetItem")
                {
                    boxTargetPos.Add(boxItems[i].StartPos);
                }
            }

            // With no boxes, every arrow is destroyed and the list is emptied.
            if (boxTargetPos==null || boxTargetPos.Count==0)
            {
                for (int i = 0; i < _signsList.Count; i++)
                {
                    // 确保对象存在，然后销毁
                    if (_signsList[i] != null)
                    {
                        Destroy(_signsList[i].gameObject);
                    }
                }
                _signsList.Clear();
                return;
            }

            if (_signsList.Count > boxTargetPos.Count)
            {
                var dif = _signsList.Count - boxTargetPos.Count;
                var count = _signsList.Count;
                // Removes from the end so that RemoveAt does not shift indices still to be
                // visited. For example, 5 arrows and 3 boxes gives dif 2, and i runs 4, 3.
                for (int i = count - 1; i >= count - dif; i--)
                {
                    Destroy(_signsList[i].gameObject);
                    _signsList.RemoveAt(i);
                }
            }
            else if(_signsList.Count<boxTargetPos.Count)
            {
                var dif = boxTargetPos.Count- _signsList.Count;
                for (int i = 0; i < dif; i++)
                {
                    GameObject sign = Instantiate(SignDirect, SignsContent.transform);
                    sign.SetActive(true);
                    _signsList.Add(sign);
                }
            }

            for (int i=0;i< boxTargetPos.Count;i++)
            {
                Vector2 boxScreenPos = Camera.main.WorldToScreenPoint(boxTargetPos[i]);
                Vector2 boxWidgetPos;
                RectTransformUtility.ScreenPointToLocalPointInRectangle(SignsContent.GetComponent<RectTransform>(), boxScreenPos, _uiCamera, out boxWidgetPos);
                // Arrows show only for boxes whose local point lies outside this rectangle. Boxes
                // inside it hide their arrow and skip placement.
                if (boxWidgetPos.y<-450||boxWidgetPos.x< -360||boxWidgetPos.y>450||boxWidgetPos.x> 360)
                {
                    _signsList[i].SetActive(true);
                }
                else
                {
                    _signsList[i].SetActive(false);
                    continue;
                }

                Vector2 signPos;
                Vector2 normalized;
                Vector3 playerPos = _player.GetRoot().position;
                // Only the x and y of the world direction are used for placement and rotation.
                Vector3 direction = (boxTargetPos[i] - playerPos).normalized;
                Vector2 playerScreenPos = Camera.main.WorldToScreenPoint(playerPos);
                RectTransformUtility.ScreenPointToLocalPointInRectangle(SignsContent.GetComponent<RectTransform>(), playerScreenPos, _uiCamera, out signPos);

                normalized.x = direction.x;
                normalized.y = direction.y;
                signPos += normalized.normalized * min_radius;
                _signsList[i].GetComponent<RectTransform>().anchoredPosition = signPos;
                // The z angle is 180 − atan(x/y) degrees for y ≥ 0 and 360 − atan(x/y) otherwise.
                // A box straight above (x 0, y 1) gives 180°, straight below gives 360°, and
                // nearly to the right gives about 90°.
                if (normalized.y>=0)
                {
                    float rValue = Mathf.Atan(normalized.x / normalized.y) * Mathf.Rad2Deg;
                    _signsList[i].GetComponent<RectTransform>().rotation = Quaternion.Euler(0, 0, 180 - rValue);
                }
                else
                {
                    float rValue= Mathf.Atan(normalized.x / normalized.y) * Mathf.Rad2Deg;
                    _signsList[i].GetComponent<RectTransform>().rotation = Quaternion.Euler(0, 0, 360-rValue);
                }
            }
        }
        /// <summary>
        /// Tweens a float from startValue to endValue over spaceTime and writes its floor to the
        /// label at each step.
        /// </summary>
        private void TextEffect(Text coinText, int startValue, int endValue, float spaceTime)
        {
            DOTween.To(delegate (float value) { coinText.text = Mathf.Floor(value).ToString(); }, startValue, endValue, spaceTime);
        }
        /// <summary>
        /// Applies the tools picked after a level-up. When IsOpen is false, it also restarts
        /// experience polling at once, so surplus experience can trigger the next level.
        /// </summary>
        private void LevelUpOver(object sender,GameEventArgs e)
        {
            GetWeaponAndEquipEventArgs args = (GetWeaponAndEquipEventArgs)e;

            if (args.IsOpen)
            {
                RefreshTools(args.Tools);
                return;
            }
            _isRefresh = true;
            _sliderRefreshTime = 0.21f;
            RefreshTools(args.Tools);
            
        }

        /// <summary>
        /// Only additions are applied. Events with IsAdd false are ignored.
        /// </summary>
        private void RefreshPlayerGold(object sender,GameEventArgs e)
        {
            AddPlayerGoldEventArgs args = (AddPlayerGoldEventArgs)e;
            if (args.IsAdd)
            {
                RefreshGoldCountEff(args.GoldCount);
            }
        }

        /// <summary>
        /// Acts only when IsRaies is false. Past a scene GameTime of 1800 (60 * 30), a win settles
        /// immediately and any other result queues a WinPanel. Before that time, it always settles.
        /// </summary>
        private void JumpSettle(object sender, GameEventArgs e)
        {
            PlayerRaisedEventArgs args = (PlayerRaisedEventArgs)e;
            if (!args.IsRaies)
            {
                if(_game.GetScene().GameTime> 60 * 30)
                {

                    if (args.IsWin)
                    {
                        ShifeSettle();
                    }
                    else
                    {
                        PanelData panelInfo = new PanelData();
                        panelInfo.Name = "WinPanel";
                        panelInfo.Message = "0";
                        openPanelQueue.Add(panelInfo);
                    }
                }
                else
                {
                    ShifeSettle();
                }
            }

        }

        /// <summary>
        /// Pauses, opens SettlePanel in the default group and closes this HUD, which then runs
        /// OnClose.
        /// </summary>
        private void ShifeSettle()
        {
            _game.Pause();
            GameEntry.UI.OpenUIForm(AssetUtility.GetUIFormAsset("SettlePanel"), Constant.UIGroupNames.DefaultGroup,true);
            Close(true);
        }

        /// <summary>
        /// Handles a drop the player touched, chosen by ItemClass. XP goes to the slider, heal adds
        /// HP and ReviveHP, gold updates the counter, a box queues BoxPanel, and a skill passes its
        /// id in Count to the player.
        /// </summary>
        private void GetProps(object sender, GameEventArgs e)
        {
            MeetDropItemEventArgs args = (MeetDropItemEventArgs)e;
            if (args.IsMeet)
            {
                Global.Instance.AddDropsID(args.Item.Tid);
                
                if (args.Item.ItemClass == "AddXP")
                {
                    Game.PlaySound("UI", 4,false);
                    AddExp(args.Item.Count);
                }
                else if (args.Item.ItemClass == "AddCurHp")
                {
                    NowGameData.Instance.PlayerChickens++;
                    Game.PlaySound("UI", 10, false);
                    _player.Curl(args.Item.Count);
                    Global.Instance.ReviveHP += args.Item.Count;
                }
                else if (args.Item.ItemClass == "AddGold")
                {
                    // Reports the gold change to AdManager, with Global.Instance.GetPlayerGold and
                    // 10003, before this pickup is added.
                    MelneTec.AdManager.Instance.SendGoldChangeEvent(Global.Instance.GetPlayerGold, 10003);
                    Game.PlaySound("UI", 8, false);
                    RefreshGoldCountEff(args.Item.Count);
                }
                else if (args.Item.ItemClass== "GetItem")
                {
                    // BoxTid is stored so that the queued BoxPanel can read which box was opened.
                    NowGameData.Instance.BoxTid = args.Item.Tid;
                    PanelData panelInfo = new PanelData();
                    panelInfo.Name = "BoxPanel";
                    panelInfo.Message = "0";
                    openPanelQueue.Add(panelInfo);
                }
                else if (args.Item.ItemClass == "UseSkill")
                {
                    // For UseSkill drops, Count carries the skill id. Only 40001, 40002, 40003 and
                    // 40005 play a sound, but every id is passed to AddProp.
                    var tempId = (int)args.Item.Count;
                    if (tempId == 40001)
                    {
                        Game.PlaySound("UI", 29,false);
                    }
                    else if (tempId == 40002)
                    {
                        Game.PlaySound("UI", 27, false);
                    }
                    else if (tempId == 40003)
                    {
                        Game.PlaySound("UI", 28, false);
                    }
                    else if (tempId == 40005)
                    {
                        // Restarts the looping skill track and stores its id, so OpenPanel,
                        // CloseToolMusic and OnClose can stop it.
                        GameEntry.Sound.StopSound(_ToolMusicId);
                        _ToolMusicId = Game.PlaySound("Bg", 26, true);
                        _isPlayerSoundOver = false;
                    }
                    _player.AddProp((int)args.Item.Count);

                }
            }
        }
        /// <summary>
        /// Has three outcomes. With revives left and GameTime below 1800, it queues GameOverPanel.
        /// At 1800 or more, it queues WinPanel. Otherwise it settles at once; for example, 0
        /// revives at time 900 goes straight to settlement.
        /// </summary>
        private void JumpDeath(object sender,GameEventArgs e)
        {
            if(NowGameData.Instance._playerRevive > 0 && _game.GetScene().GameTime < 60 * 30)
            {
                PanelData panelInfo = new PanelData();
                panelInfo.Name = "GameOverPanel";
                panelInfo.Message = "0";
                openPanelQueue.Add(panelInfo);
                return;
            }
            else if (_game.GetScene().GameTime >= 60 * 30)
            {
                PanelData panelInfo = new PanelData();
                panelInfo.Name = "WinPanel";
                panelInfo.Message = "0";
                openPanelQueue.Add(panelInfo);
                return;
            }
            ShifeSettle();
        }
        /// <summary>
        /// Each MonsterDeathEvent counts as exactly one kill, in both the saved data and the label.
        /// </summary>
        void RefreshKill(object sender, GameEventArgs e)
        {
            NowGameData.Instance.KillNum++;
            AddKill(1);

        }
        /// <summary>
        /// Marks the skill track as finished, so OpenPanel will not start it again.
        /// </summary>
        void CloseToolMusic(object sender, GameEventArgs e)
        {
            _isPlayerSoundOver = true;
            GameEntry.Sound.StopSound(_ToolMusicId);
        }
        /// <summary>
        /// CanMove false blocks joystick movement in OnUpdate and stops the skill track. CanMove
        /// true restarts that track from the beginning under a new id, but only while it has not
        /// been marked finished.
        /// </summary>
        void OpenPanel(object sender, GameEventArgs e)
        {
            var args=e as CanOpenPanelEventArgs;
            _isMove = args.CanMove;
            if (!_isMove)
            {
                if (!_isPlayerSoundOver)
                {
                    GameEntry.Sound.StopSound(_ToolMusicId);
                }
            }
            else
            {
                if (!_isPlayerSoundOver)
                {
                    GameEntry.Sound.StopSound(_ToolMusicId);
                    _ToolMusicId = Game.PlaySound("Bg", 26, true);
                }
            }
        }
        /// <summary>
        /// The new level goes into Message as the panel's user data.
        /// </summary>
        private void JumpLevelUp()
        {
            PanelData panelInfo = new PanelData();
            panelInfo.Name = "LevelUpPanel";
            panelInfo.Message = _level.ToString();
            openPanelQueue.Add(panelInfo);
        }
        /// <summary>
        /// Logs owned weapons and equipment with their levels, then the Tid in every slot, empty
        /// slots included.
        /// </summary>
        private void DebugMessage()
        {

            Dictionary<int,int> weapons = NowGameData.Instance.GetPlayerWeapon();
            Dictionary<int, int> equips = NowGameData.Instance.GetPlayerEquip();
            foreach (var kv in weapons)
            {
                Debug.Log("当前武器是："+kv.Key.ToString()+ ", 等级为："+kv.Value.ToString());
            }
            foreach (var kv in equips)
            {
                Debug.Log("当前装备是：" + kv.Key.ToString() + ", 等级为：" + kv.Value.ToString());
            }

            for (int i = 0; i < _playerTool.Count; i++)
            {
                Debug.Log("道具：" + _playerTool[i].Tid.ToString());
            }
            
            
        }
        private void ShiftWeapon()
        {
        }
        /// <summary>
        /// Uses a cached sprite at once when one exists under resourceName. Otherwise it starts an
        /// asynchronous load from the UI atlas path, and OnLoadSuccess later fills the Image and
        /// adds the sprite to the cache.
        /// </summary>
        private void LoadImage(Image node,string loadPath,string resourceName,Vector3 iconScale)
        {
            Dictionary<string, Sprite> loadedImageDic = Global.Instance.LoadedImage;
            if (loadedImageDic.ContainsKey(resourceName))
            {
                loadedImageDic.TryGetValue(resourceName,out Sprite sprite);
                node.sprite = sprite;
                node.SetNativeSize();
                node.transform.localScale = iconScale;
                node.gameObject.SetActive(true);
                return;
            }
            LoadContent content = new LoadContent();
            content.Node = node;
            content.Double = iconScale;
            content.Name = resourceName;
            GameEntry.Resource.LoadAsset(AssetUtility.GetUIAtlas(loadPath), _loadAssetCallbacks,content);
        }
        /// <summary>
        /// Spawns a drop with Tid 60013 at the player's x + 5 and y + 5, with z 0 from the
        /// two-argument Vector3 constructor. It sets value 1 before InitData and records the spawn
        /// position in _box.
        /// </summary>
        private void AddBoxs()
        {
            DropItem drop=_game.GetScene().GetDropItem()[60013].Spawn().GetOrAddComponent<DropItem>();
            drop.enabled = true;
            drop.Tid = 60013;
            Vector3 startPos = new Vector3(_player.GetRoot().position.x+5, _player.GetRoot().position.y+5);
            drop.StartPos = startPos;
            drop.value = 1;
            drop.InitData();
            _box.Add(startPos);
        }

    }
}
