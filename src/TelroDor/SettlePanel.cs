/*
 * Builds the end-of-run settlement screen. On opening it shows each weapon the player holds with
 * its level, plus the run's survival time, level, kills and gold; it adds kills and gold to the
 * global totals, works out which achievements this run newly unlocks, and reports the run and the
 * unlocks through AdManager. Unlocked achievements appear at once as small icons, and from the
 * first update after opening as up to seven animated cards driven by a coroutine. Every icon goes
 * through LoadImage, which either takes a sprite from a shared cache in Global or loads it
 * asynchronously and fills that cache in OnLoadSuccess. Closing destroys the spawned icons, shuts
 * down the run data and stops the game.
 */
using UnityEngine;
using GameFramework;
using UnityEngine.UI;
using GameFramework.Event;
using GameFramework.DataTable;
using UnityGameFramework.Runtime;
using System.Collections.Generic;
using System.Collections;
using GameFramework.Resource;
using Newtonsoft.Json;
using DG.Tweening;

namespace TelroDor
{
    /// <summary>
    /// OnInit runs once per form instance and OnOpen on every opening. The lists and containers
    /// created in OnInit are reused across openings, which is why OnOpen and OnClose clear what an
    /// earlier opening left behind.
    /// </summary>
    public class SettlePanel : UGuiForm
    {
        // 武器
        public GameObject WeaponContent;
        // 成就
        public GameObject SkillContent;
        // 武器显示框
        public GameObject WeaponEntity;
        /// <summary>
        /// Template for the achievement icons placed in SkillContent; its "Text" child is hidden
        /// for these icons.
        /// </summary>
        public GameObject SkillEntity;
        public Text LifeTIme;
        public Text Level;
        public Text Kill;
        public Text GoldText;
        public Button EnterBtn;
        public Button CloseShowBtn;
        public GameObject AchievementEntity;
        /// <summary>
        /// Holds the placeholder slots cloned from pos; the animated cards read their world
        /// positions as start points and targets.
        /// </summary>
        public Transform AchieveContent;
        //解锁的成就
        private List<ShowAchieveData> _list;
        /// <summary>
        /// Holds the weapon icons from OnOpen and the achievement icons from SettleAchievement, so
        /// CleanItems removes both kinds.
        /// </summary>
        private List<SkillShow> _Weapon;//武器
        /// <summary>
        /// Ids unlocked in this settlement, in data-table order; the icon row, the unlock report
        /// and ShowAchieveList all read this list.
        /// </summary>
        private List<int> _unlockAchievements;
        /// <summary>
        /// Seconds since the enter button was disabled; OnUpdate re-enables the button once this
        /// passes 0.2.
        /// </summary>
        private float _enterBtnTime;
        private bool _onEnterBtn;
        /// <summary>
        /// Set at the end of OnOpen and consumed by the next OnUpdate, so the card coroutine starts
        /// once per opening, after the containers have been cleared.
        /// </summary>
        private bool IsRefresh;
        private LoadAssetCallbacks _loadAssetCallbacks;
        private Game _game;
        /// <summary>
        /// Placeholder template found once in OnInit; ShowAchieveList clones it into
        /// AchieveContent.
        /// </summary>
        private Transform pos;
        /// <summary>
        /// Parent of the animated cards, found or created again on every opening.
        /// </summary>
        private Transform content2;

        protected override void OnInit(object userData)
        {
            base.OnInit(userData);
            _loadAssetCallbacks = new LoadAssetCallbacks(OnLoadSuccess, OnLoadFailed);
            EnterBtn.onClick.AddListener(OnClickEnterBtn);
            _Weapon = new List<SkillShow>();
            _unlockAchievements = new List<int>();
            _list = new List<ShowAchieveData>();
            CloseShowBtn.onClick.AddListener(OnclickShowBtn);
            // The child "ShowAchievement/pos" must exist, because ShowAchieveList instantiates
            // whatever this lookup returns.
            pos = transform.Find("ShowAchievement/pos");
        }

        protected override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            _enterBtnTime = 0;
            _onEnterBtn = false;
            EnterBtn.enabled = true;
            // Paired with the CanOpenPanelEventArgs(true) fired in OnClose.
            GameEntry.Event.Fire(this, CanOpenPanelEventArgs.Create(false));
            // The direct cast requires ProcedureMain to be the current procedure while this panel
            // opens; any other procedure throws InvalidCastException.
            ProcedureMain procedureMain = (ProcedureMain)GameEntry.Procedure.CurrentProcedure;
            _game = procedureMain.GetGame();
            //显示所获得的武器
            Dictionary<int, int> weapon = NowGameData.Instance.GetPlayerWeapon();
            IDataTable<TBWeaponBase> weaponTable = GameEntry.DataTable.GetDataTable<TBWeaponBase>();
            // One icon per held weapon: the key is the weapon table row id and the value is shown
            // as its level.
            foreach (KeyValuePair<int, int> kv in weapon)
            {
                GameObject itemEntity = Instantiate(WeaponEntity, WeaponContent.transform);
                Image icon = itemEntity.transform.Find("Image").GetComponent<Image>();
                Text weaponLevel = itemEntity.transform.Find("Text").GetComponent<Text>();
                itemEntity.SetActive(true);
                // Each held weapon id needs a row in TBWeaponBase, otherwise reading Icon from the
                // missing row fails.
                string iconName = weaponTable.GetDataRow(kv.Key).Icon;
                string loadPath = "Public/" + iconName;
                // Weapon icons are drawn at half scale after SetNativeSize.
                LoadImage(icon, loadPath, iconName, new Vector3(0.5f, 0.5f, 0.5f));
                weaponLevel.text = kv.Value.ToString();

                SkillShow weaponShow = new SkillShow();
                weaponShow.SKillEntity = itemEntity;
                weaponShow.SkillImage = icon;
                weaponShow.Level = weaponLevel;
                _Weapon.Add(weaponShow);
            }
            IsRefresh = true;
            // GameTime of the scene is the survival time shown here and is also the value that
            // type 2 achievements compare against.
            LifeTIme.text = TimeUtils.FormatTime(_game.GetScene().GameTime);
            Level.text = NowGameData.Instance.Level.ToString();
            Kill.text = NowGameData.Instance.KillNum.ToString();
            GoldText.text = NowGameData.Instance.GoldNum.ToString();
            // The global totals are updated before SettleAchievement, so the report it may send
            // with Global.Instance.GetPlayerGold already includes this run's gold.
            Global.Instance.KillEnemies += NowGameData.Instance.KillNum;
            Global.Instance.GetPlayerGold += NowGameData.Instance.GoldNum;
            // Must run before the first OnUpdate, because the coroutine started there reads
            // _unlockAchievements.
            SettleAchievement();

            //广告数据
            string _playerWeapon = JsonConvert.SerializeObject(NowGameData.Instance.GetPlayerWeapon());
            string _playerequipment = JsonConvert.SerializeObject(NowGameData.Instance.GetPlayerEquip());
            // The weapon and equipment dictionaries are sent as JSON strings alongside the run's
            // gold, player id, scene, level, time, kills and difficulty index.
            MelneTec.AdManager.Instance.SendSettlementEvent(NowGameData.Instance.GoldNum, _game.GetScene().GetPlayer().GetPlayerID(), _game.GetScene().SceneId, NowGameData.Instance.Level, _game.GetScene().GameTime, NowGameData.Instance.KillNum, _playerWeapon, _playerequipment, 0, _game.HardIndex);

            // DestroyImmediate is required here: Destroy is deferred to the end of the frame, so
            // childCount would never drop and this loop would not end.
            while (AchieveContent.childCount > 0)
            {
                DestroyImmediate(AchieveContent.GetChild(0).gameObject);
            }
            // Cards from an earlier opening are removed the same way if content2 already exists.
            content2 = transform.Find("ShowAchievement/content2");
            if (content2 != null)
            {
                while (content2.childCount > 0)
                {
                    DestroyImmediate(content2.GetChild(0).gameObject);
                }
            }
            else
            {
                // When no content2 child exists, a fresh one is created under ShowAchievement with
                // unit local scale, so cards spawned in it keep their prefab size.
                content2 = new GameObject("content2").transform;
                content2.SetParent(transform.Find("ShowAchievement"));
                content2.localScale = Vector3.one;
            }
        }

        protected override void OnUpdate(float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(elapseSeconds, realElapseSeconds);
            if (IsRefresh)
            {
                IsRefresh = false;
                // The card animation runs as a coroutine so it can wait between cards without
                // blocking the frame.
                StartCoroutine(ShowAchieveList());
            }
            if (_onEnterBtn)
            {
                // This uses UnityEngine.Time.deltaTime rather than the elapseSeconds argument; at
                // 60 fps the button comes back after about 13 frames.
                _enterBtnTime += UnityEngine.Time.deltaTime;
                if (_enterBtnTime > 0.2f)
                {
                    _enterBtnTime = 0;
                    _onEnterBtn = false;
                    EnterBtn.enabled = true;
                }
            }
        }

        /// <summary>
        /// Closing tears down the icons, the run data and the game, in that order.
        /// </summary>
        protected override void OnClose(bool isShutdown, object userData)
        {
            base.OnClose(isShutdown, userData);
            // Clears the icons before NowGameData is shut down.
            CleanItems(); 
            NowGameData.Instance.Shut();
            // Re-allows other panels to open, undoing the block fired in OnOpen.
            GameEntry.Event.Fire(this, CanOpenPanelEventArgs.Create(true));
            _game.Resume();
            _game.Stop();
            //游戏结束了，清空所有解锁的成就
            _unlockAchievements.Clear();
        }

        /// <summary>
        /// Receives the LoadContent passed by LoadImage as userData and applies the loaded asset to
        /// its Image.
        /// </summary>
        private void OnLoadSuccess(string assetName, object asset, float duration, object userData)
        {
            // A direct cast: null userData gives null and is logged below, while a non-LoadContent
            // object throws.
            LoadContent loadContent = (LoadContent)userData;
            if (loadContent == null)
            {
                Debug.LogError("GetToolPanel LoadContent is null ");
                return;
            }
            if (loadContent.Node == null)
            {
                Debug.LogError("GetToolPanel LoadContent Node is null");//node 为null 意味着预制体或者对应的引用为null
                return;
            }
            Sprite tempSprite = null;
            // The as-cast relies on UnityEngine.Object's bool conversion, which is true only for a
            // live, non-null object of that type.
            if (asset as Texture2D)
            {
                Texture2D texture = (Texture2D)asset;
                // A Texture2D is wrapped in a sprite covering the whole texture with a centred
                // pivot.
                tempSprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                tempSprite.name = texture.name;
            }
            else if (asset as Sprite)
            {
                tempSprite = (Sprite)asset;
            }
            if (tempSprite != null)
            {
                loadContent.Node.sprite = tempSprite;
                // SetNativeSize resets the size to the sprite's pixels, and only then is the
                // caller's scale from Double applied.
                loadContent.Node.SetNativeSize();
                loadContent.Node.transform.localScale = loadContent.Double;
                // The cache is keyed by icon name; if two loads of one icon finish, the first
                // sprite stays cached and the second is only shown.
                if (!Global.Instance.LoadedImage.ContainsKey(loadContent.Name))
                {
                    Global.Instance.LoadedImage.Add(loadContent.Name, tempSprite);
                }
            }
            else
            {
                Debug.LogError("GetToolPanel tempSprite is null");//ttype 不匹配或者tempSprite  没获取到
            }

        }
        /// <summary>
        /// On failure the asset name is only logged, and the Image keeps whatever sprite it already
        /// had.
        /// </summary>
        private void OnLoadFailed(string assetName, LoadResourceStatus status, string errorMessage, object userData)
        {
            Debug.Log("加载失败+" + assetName);
        }

        //进入游戏
        private void OnClickEnterBtn()
        {
            // Disabling the button blocks repeated clicks; OnUpdate re-enables it after 0.2
            // seconds.
            EnterBtn.enabled = false;
            _onEnterBtn = true;
            Game.PlaySound("UI", 5);
            GameEntry.Event.Fire(this, OpenInterfaceEventArgs.Create(true));
            // The next panel is opened before Close(true), and Close goes on to run OnClose, which
            // stops the current game.
            GameEntry.UI.OpenUIForm(AssetUtility.GetUIFormAsset(UIFormName.OpenGamePanel), Constant.UIGroupNames.DefaultGroup, true);
            Close(true);
        }
        /// <summary>
        /// 清除所有实例GameObject
        /// </summary>
        private void CleanItems()
        {
            // With no icons at all, the method returns before clearing _unlockAchievements or the
            // cards in _list; OnClose clears _unlockAchievements again for that reason.
            if (_Weapon == null || _Weapon.Count == 0)
            {
                return;
            }
            for (int i = 0; i < _Weapon.Count; i++)
            {
                Destroy(_Weapon[i].SKillEntity);
            }
            _Weapon.Clear();
            _unlockAchievements.Clear();
            if (_list != null)
            {
                for (int i = 0; i < _list.Count; i++)
                {
                    if (_list[i].ItemEntity != null)
                    {
                        Destroy(_list[i].ItemEntity);
                    }
                }
                _list.Clear();
            }
        }

        //计算本次游戏成绩是否有解锁成就
        private void SettleAchievement()
        {
            // Checks every achievement row the player does not own yet against this run's stats,
            // and records each match both in _unlockAchievements and in Global.
            IDataTable<TBAchievement> achieveTable = GameEntry.DataTable.GetDataTable<TBAchievement>();
            TBAchievement[] achievements = achieveTable.GetAllDataRows();
            //玩家已获得的武器
            Dictionary<int, int> playerWeapon = NowGameData.Instance.GetPlayerWeapon();
            Dictionary<int, int> playerEquip = NowGameData.Instance.GetPlayerEquip();
            IDataTable<TBWeaponBase> weaponTable = GameEntry.DataTable.GetDataTable<TBWeaponBase>();

            for (int i = 0; i < achievements.Length; i++)
            {
                // Owned achievements are skipped, so each one is unlocked at most once across
                // runs.
                if (!Global.Instance.HasAchievementID(achievements[i].Id))
                {
                    //计算已经解锁哪些成就
                    if (achievements[i].Type == 1)
                    {
                        // A RequireTarget of "-1" means any player; any other value must parse as
                        // an int and equal _game.PlayerId.
                        if (achievements[i].RequireTarget == "-1")
                        {
                            // The level test is strict: with RequireNum 10, level 10 does not
                            // unlock the achievement, but level 11 does.
                            if (NowGameData.Instance.Level > achievements[i].RequireNum)
                            {
                                _unlockAchievements.Add(achievements[i].Id);
                                Global.Instance.AddAchievementID(achievements[i].Id, false);
                            }
                        }
                        else
                        {
                            if (_game.PlayerId == int.Parse(achievements[i].RequireTarget))
                            {
                                if (NowGameData.Instance.Level > achievements[i].RequireNum)
                                {
                                    _unlockAchievements.Add(achievements[i].Id);
                                    Global.Instance.AddAchievementID(achievements[i].Id, false);
                                }
                            }
                        }

                    }
                    else if (achievements[i].Type == 2)
                    {
                        if (achievements[i].RequireTarget == "-1")
                        {
                            // Time achievements use >=, so surviving exactly RequireNum seconds of
                            // GameTime is enough.
                            if (_game.GetScene().GameTime >= achievements[i].RequireNum)
                            {
                                _unlockAchievements.Add(achievements[i].Id);
                                Global.Instance.AddAchievementID(achievements[i].Id, false);
                            }
                        }
                        else
                        {
                            if (_game.PlayerId == int.Parse(achievements[i].RequireTarget))
                            {
                                if (_game.GetScene().GameTime >= achievements[i].RequireNum)
                                {
                                    _unlockAchievements.Add(achievements[i].Id);
                                    Global.Instance.AddAchievementID(achievements[i].Id, false);
                                }
                            }
                        }
                    }
                    else if (achievements[i].Type == 3)
                    {
                        TBWeaponBase weapon = weaponTable.GetDataRow(int.Parse(achievements[i].RequireTarget));
                        // The weapon's level must reach RequireNum; with RequireNum 3, a level 3
                        // weapon qualifies.
                        if (playerWeapon.TryGetValue(int.Parse(achievements[i].RequireTarget), out int weaponLevel))
                        {
                            if (weaponLevel >= achievements[i].RequireNum)
                            {
                                _unlockAchievements.Add(achievements[i].Id);
                                Global.Instance.AddAchievementID(achievements[i].Id, false);
                            }
                        }
                        // Holding the evolved weapon also counts, unless the level check above
                        // already added the achievement. Type 3 also assumes RequireTarget parses
                        // as an int and names a row in the weapon table.
                        if (!_unlockAchievements.Contains(achievements[i].Id) && playerWeapon.ContainsKey(weapon.EvolveTo))
                        {
                            _unlockAchievements.Add(achievements[i].Id);
                            Global.Instance.AddAchievementID(achievements[i].Id, false);
                        }
                    }
                    else if (achievements[i].Type == 4)
                    {
                        // Counts distinct held weapon ids, not the sum of their levels.
                        if (playerWeapon.Count >= achievements[i].RequireNum)
                        {
                            _unlockAchievements.Add(achievements[i].Id);
                            Global.Instance.AddAchievementID(achievements[i].Id, false);
                        }
                    }
                    else if (achievements[i].Type == 5)
                    {
                        // ReviveHP is read from Global rather than from this run's NowGameData.
                        if (Global.Instance.ReviveHP >= achievements[i].RequireNum)
                        {
                            _unlockAchievements.Add(achievements[i].Id);
                            Global.Instance.AddAchievementID(achievements[i].Id, false);
                        }
                    }
                    else if (achievements[i].Type == 6)
                    {
                        if (NowGameData.Instance.GoldNum >= achievements[i].RequireNum)
                        {
                            _unlockAchievements.Add(achievements[i].Id);
                            Global.Instance.AddAchievementID(achievements[i].Id, false);
                        }
                    }
                    else if (achievements[i].Type == 7)
                    {
                        if (NowGameData.Instance.PlayerKillLight >= achievements[i].RequireNum)
                        {
                            _unlockAchievements.Add(achievements[i].Id);
                            Global.Instance.AddAchievementID(achievements[i].Id, false);

                        }
                    }
                    else if (achievements[i].Type == 8)
                    {
                        if (NowGameData.Instance.PlayerChickens >= achievements[i].RequireNum)
                        {
                            _unlockAchievements.Add(achievements[i].Id);
                            Global.Instance.AddAchievementID(achievements[i].Id, false);
                        }
                    }
                    else if (achievements[i].Type == 9)
                    {
                        // Type 9 only needs the weapon to be held at any level; RequireTarget must
                        // parse as an int.
                        if (playerWeapon.ContainsKey(int.Parse(achievements[i].RequireTarget)))
                        {
                            _unlockAchievements.Add(achievements[i].Id);
                            Global.Instance.AddAchievementID(achievements[i].Id, false);
                        }
                    }
                    else if (achievements[i].Type==10)
                    {
                        if (NowGameData.Instance.KillNum >= achievements[i].RequireNum)
                        {
                            _unlockAchievements.Add(achievements[i].Id);
                            Global.Instance.AddAchievementID(achievements[i].Id, false);
                        }
                    }
                }
            }
            // Builds a small icon for each unlock; rows whose Type matches none of the branches
            // above never reach this list.
            for (int i = 0; i < _unlockAchievements.Count; i++)
            {
                // This one achievement id also triggers SendUnlockPlayerRole with the global gold
                // total and a fixed id.
                if (_unlockAchievements[i] == 80006)
                {
                    MelneTec.AdManager.Instance.SendUnlockPlayerRole(Global.Instance.GetPlayerGold, 10002);
                }
                GameObject itemEntity = Instantiate(SkillEntity, SkillContent.transform);
                Image icon = itemEntity.transform.Find("Image").GetComponent<Image>();
                Text weaponLevel = itemEntity.transform.Find("Text").GetComponent<Text>();
                itemEntity.SetActive(true);
                // Achievements have no level, so the reused level text is hidden.
                weaponLevel.gameObject.SetActive(false);
                string iconName = achieveTable.GetDataRow(_unlockAchievements[i]).Icon;
                string loadPath = "Public/" + iconName;
                // Achievement thumbnails are drawn at 0.3 scale.
                LoadImage(icon, loadPath, iconName, new Vector3(0.3f, 0.3f, 0.3f));
                SkillShow weaponShow = new SkillShow();
                weaponShow.SKillEntity = itemEntity;
                weaponShow.SkillImage = icon;
                weaponShow.Level = weaponLevel;
                // Added to _Weapon so that CleanItems destroys these icons together with the
                // weapon icons.
                _Weapon.Add(weaponShow);
            }

            string _playerAchievements = JsonConvert.SerializeObject(_unlockAchievements);
            string _playerWeapon = JsonConvert.SerializeObject(NowGameData.Instance.GetPlayerWeapon());
            string _playerequipment = JsonConvert.SerializeObject(NowGameData.Instance.GetPlayerEquip());

            // Sends the unlocked ids as a JSON array; an empty run still sends "[]".
            MelneTec.AdManager.Instance.SendUnlockAchievementEvent(_playerAchievements, NowGameData.Instance.GoldNum, NowGameData.Instance.Level, _game.GetScene().GameTime, NowGameData.Instance.KillNum, _game.PlayerId, _game.SceneId, _playerWeapon, _playerequipment);
        }
        /// <summary>
        /// 添加成就，将成就RewardID区分类型进行记录
        /// </summary>
        /// <param name="ach"></param>
        private void AddAchievement(TBAchievement ach)
        {
            if (ach.RewardType == 1)
            {
                Global.Instance.AddWeaponID(int.Parse(ach.RewardID));
                return;
            }
            if (ach.RewardType == 2)
            {
                Global.Instance.AddEquipID(int.Parse(ach.RewardID));
                return;
            }
            if (ach.RewardType == 3)
            {
                // For gold rewards, RewardID holds the amount, so "500" adds 500 to the global
                // gold.
                Global.Instance.GetPlayerGold += int.Parse(ach.RewardID);
                return;
            }
            if (ach.RewardType == 8)
            {
                Global.Instance.AddRole(int.Parse(ach.RewardID), false);
                return;
            }
            if (ach.RewardType == 9)
            {
                int sceneId = _game.SceneId;
                int hardIndex = _game.HardIndex;
                IDataTable<TBStageBase> sceneTable = GameEntry.DataTable.GetDataTable<TBStageBase>();
                TBStageBase scene = sceneTable.GetDataRow(sceneId);

                // LevelDesign has one '|'-separated entry per difficulty: with "a|b|c" and
                // hardIndex 1, the check 2 < 3 passes and index 2 becomes the candidate, while at
                // hardIndex 2 nothing changes.
                if (hardIndex + 1 < scene.LevelDesign.Split('|').Length)
                {
                    hardIndex++;
                    int level = Global.Instance.GetSceneLevel(sceneId);
                    // The stored difficulty only ever increases; a candidate at or below it is
                    // ignored.
                    if (hardIndex > level)
                    {
                        Global.Instance.AddSceneDifficulities(sceneId, hardIndex);
                    }
                }
            }
        }

        /// <summary>
        /// Hides the button and stops the card coroutine mid-sequence; cards already created stay
        /// where they are.
        /// </summary>
        private void OnclickShowBtn()
        {
            CloseShowBtn.gameObject.SetActive(false);
            StopAllCoroutines();
        }
        /// <summary>
        /// Lays out placeholder slots, waits one frame, then flies each card from the last slot
        /// into its own slot, and hides the close button three seconds after the last card.
        /// </summary>
        private IEnumerator ShowAchieveList()
        {
            // A different sound plays depending on whether anything was unlocked.
            if (_unlockAchievements.Count>0)
                Game.PlaySound("UI", 30,false);
            else
                Game.PlaySound("UI", 31);
            if (_unlockAchievements.Count <= 0)
            {

                CloseShowBtn.gameObject.SetActive(false);
                yield break;
            }
            else
            {
                CloseShowBtn.gameObject.SetActive(true);
            }
            IDataTable<TBAchievement> achievement = GameEntry.DataTable.GetDataTable<TBAchievement>();
            int count =0;
            // At most seven cards are shown: with ten unlocks, only the first seven ids in the
            // list get cards.
            if (_unlockAchievements.Count > 7)
            {
                count = 7;
            }
            else
            {
                count = _unlockAchievements.Count;
            }
            for (int i = 0; i < count; i++)
            {
                Transform parent = Instantiate(pos, AchieveContent);
                parent.name = i.ToString();
                // Sibling order matches the index, so child i is slot i when the cards look up
                // their targets.
                parent.SetSiblingIndex(i);
                parent.gameObject.SetActive(true);
            }
            // The one-frame wait comes before the world positions of the fresh slots are read.
            yield return null;
            for (int i = 0; i < count; i++)
            {
                GameObject itemEntity = Instantiate(AchievementEntity, content2);
                itemEntity.name = i.ToString();
                itemEntity.SetActive(true);
                // Every card starts at the last slot; with three unlocks, all three start at slot
                // 2 and move to slots 0, 1 and 2.
                itemEntity.transform.position = AchieveContent.GetChild(count - 1).position;
                Image icon = itemEntity.transform.Find("HeadBg/Image").GetComponent<Image>();
                Text decText = itemEntity.transform.Find("Dec/DecButtomBg/Text").GetComponent<Text>();
                GameObject light = itemEntity.transform.Find("Light").gameObject;

                ShowAchieveData achieveData = new ShowAchieveData();
                achieveData.ItemEntity = itemEntity;
                achieveData.Icon = icon;
                achieveData.Dec = decText;
                achieveData.Light = light;
                TBAchievement data = achievement.GetDataRow(_unlockAchievements[i]);
                string iconName = data.Icon;
                string loadPath = "Public/" + iconName;
                LoadImage(icon, loadPath, iconName, new Vector3(1f, 1f, 1f));
                decText.text = data.Name;
                _list.Add(achieveData);
                if (count > 1)
                {
                    // Each move takes 0.2 seconds and the loop waits the same time, so the cards
                    // arrive one after another; a single card gets no move because its start slot
                    // is already its target.
                    itemEntity.transform.DOMove(AchieveContent.GetChild(i).position, 0.2f);
                    yield return new WaitForSeconds(0.2f);
                }
                // The light is switched on once the card has reached its slot.
                light.SetActive(true);
            }
            yield return new WaitForSeconds(3f);
            CloseShowBtn.gameObject.SetActive(false);

        }

        /// <summary>
        /// Serves the sprite from Global's cache at once when one is stored under resourceName,
        /// otherwise starts an asynchronous load whose result OnLoadSuccess applies later.
        /// </summary>
        private void LoadImage(Image node, string loadPath, string resourceName, Vector3 iconScale)
        {
            Dictionary<string, Sprite> loadedImage = Global.Instance.LoadedImage;
            // The cache is keyed by icon name, not by load path.
            if (loadedImage.ContainsKey(resourceName))
            {
                Sprite sprite;
                loadedImage.TryGetValue(resourceName, out sprite);
                node.sprite = sprite;
                node.SetNativeSize();
                node.transform.localScale = iconScale;
                return;
            }
            LoadContent loadContent = new LoadContent();
            loadContent.Node = node;
            loadContent.Name = resourceName;
            loadContent.Double = iconScale;
            // LoadContent carries the target Image, the cache key and the scale through to
            // OnLoadSuccess.
            GameEntry.Resource.LoadAsset(AssetUtility.GetUIAtlas(loadPath), _loadAssetCallbacks, loadContent);
        }

        /// <summary>
        /// Groups the parts of one animated card; CleanItems destroys ItemEntity through _list.
        /// </summary>
        private class ShowAchieveData
        {
            public GameObject ItemEntity;
            public Image Icon;
            public Text Dec;
            public GameObject Light;
        }

    }
}
