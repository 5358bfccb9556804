/*
 * Runs a reward-box popup. On open it reads the box's loot-table id and reward count from the item
 * table, rolls a gold amount, and offers either a plain claim or a rewarded ad that raises the
 * count from 1 to 3 or from 3 to 5. Claiming calls RefreData, which fills each slot in turn:
 * ChickEvo may first turn maxed weapons into their evolutions, then RecursiveGetPool picks a loot
 * table, GetPlayerDrawPool builds its candidates and LuckyDraw picks one by weight, and each grant
 * is written into NowGameData at once. OpenBox then builds one row per result and fills the icons
 * from a sprite cache kept in Global, loading any that are missing in the background. Clicking the
 * result view sends the results and gold as events, reports analytics and closes the form, and
 * OnClose then resumes the game and destroys the rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameFramework.DataTable;
using GameFramework.Resource;
using MelneTec;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace TelroDor
{
    public class BoxPanel: UGuiForm
    {
        /// <summary>
        /// Bg1 is the offer view with the two buttons and Bg2 is the result view. RefreData swaps
        /// them, and the Button on Bg2 is what ends the panel through CloseInfor.
        /// </summary>
        public GameObject Bg1;
        public GameObject Bg2;
        public Text LostText;
        public Text GetGoldText;
        /// <summary>
        /// Parent under which OpenBox instantiates one copy of the ItemEntity template per result.
        /// The template needs Name, Describe, Icon/Image, Icon/Text and Icon/New children, because
        /// OpenBox finds them by those paths.
        /// </summary>
        public GameObject ADDCountContent;
        public GameObject ItemEntity;
        /// <summary>
        /// Hidden on open and shown only with the results, so the rolled gold is visible on both
        /// views through GetGoldText but framed as won only after the reveal.
        /// </summary>
        public GameObject GoldEntity;
        public Button VideoBtn;
        public Button LostBtn;

        /// <summary>
        /// Rows built by OpenBox, in the same order as _playerGettools so that row i shows result
        /// i. CleanEntity destroys their GameObjects.
        /// </summary>
        private List<BoxItemData> _itemEntitys;
        /// <summary>
        /// Results of the current opening in the order gained: any evolutions ChickEvo adds in a
        /// pass come before that pass's draw. Its Count is compared with _playerCanGetToolCount to
        /// decide when the box is full.
        /// </summary>
        private List<ToolData> _playerGettools;

        /// <summary>
        /// Number of results the box gives. It is read from the item row in OnOpen, raised by a
        /// successful ad, and also multiplies the gold range.
        /// </summary>
        private int _playerCanGetToolCount;
        private int _gold;
        private int _boxId;
        /// <summary>
        /// Luck attribute read on open. It scales only the ItemsByLuck weights in
        /// GetPlayerDrawPool.
        /// </summary>
        private float _playerLucky;
        private Game _game;
        /// <summary>
        /// 1 when the reveal came through the rewarded ad and 0 through the plain button. It is
        /// used only in the open-box analytics event.
        /// </summary>
        private int isVideo;

        /// <summary>
        /// One callback pair shared by every icon load. The Image to fill for each load travels
        /// with it as LoadContent userData.
        /// </summary>
        private LoadAssetCallbacks _loadAssetCallbacks;
        
        /// <summary>
        /// Debounce state. A click disables its button and sets its flag, and OnUpdate turns the
        /// button back on after more than 0.2 seconds.
        /// </summary>
        private float _videoBtnTime = 0;
        private bool _onVideoBtn = false;
        private float _lostBtnTime = 0;
        private bool _onLostBtn = false;

        /// <summary>
        /// Runs once per form instance, so the click listeners are added here. In OnOpen they would
        /// be added again on every reopen and each click would run its handler more than once.
        /// </summary>
        protected override void OnInit(object userData)
        {
            base.OnInit(userData);
            _loadAssetCallbacks = new LoadAssetCallbacks(OnLoadSuccess, OnLoadFailed);
            _itemEntitys = new List<BoxItemData>();
            _playerGettools = new List<ToolData>();
            
            VideoBtn.onClick.AddListener(OnClickVideoBtn);
            LostBtn.onClick.AddListener(OnClickLostBtn);
            Bg2.GetComponent<Button>().onClick.AddListener(CloseInfor);
        }

        protected override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            
            // Reset because the form can be reopened while a button is still disabled from its
            // last use.
            _videoBtnTime = 0;
            _onVideoBtn = false;
            VideoBtn.enabled = true;
            _lostBtnTime = 0;
            _onLostBtn = false;
            LostBtn.enabled = true;

            // The cast assumes the current procedure is ProcedureMain. The Game it returns is kept
            // for the analytics calls and for Resume in OnClose.
            ProcedureMain procedure = (ProcedureMain)GameEntry.Procedure.CurrentProcedure;
            _game = procedure.GetGame();
            // Fires CanOpenPanel with false while the box is shown. OnClose fires it with true.
            GameEntry.Event.Fire(this, CanOpenPanelEventArgs.Create(false));
            
            Bg1.SetActive(true);
            Bg2.SetActive(false);
            
            IDataTable<TBItemBase> itemTb = GameEntry.DataTable.GetDataTable<TBItemBase>();
            int giftId = NowGameData.Instance.BoxTid;
            // The box item's BonusValue has the form boxId|count, so "40|3" gives loot table 40
            // and three results. With any other number of parts the error is logged and both
            // fields keep the values from the previous opening.
            string[] longstr = itemTb.GetDataRow(giftId).BonusValue.Split('|');
            if (longstr.Length == 2)
            {
                _boxId = int.Parse(longstr[0]);
                _playerCanGetToolCount = int.Parse(longstr[1]);
            }
            else
            {
                Debug.LogError("Box is error");
            }

            GoldEntity.SetActive(false);
            // The BonusValue of row 60016 is split into a per-result minimum and maximum, and both
            // are scaled by the count. With "10|20" and three results the bounds become 30 and 60.
            string[] gold = itemTb.GetDataRow(60016).BonusValue.Split('|');
            int minGold = int.Parse(gold[0])*_playerCanGetToolCount;
            int maxGold = int.Parse(gold[1])*_playerCanGetToolCount;

            // Integer Random.Range excludes the upper bound, so that example yields 30 to 59.
            _gold = Random.Range(minGold, maxGold);
            GetGoldText.text = _gold.ToString();

            // The ad offer appears only when isHaveCount(1) holds and the box is not already at
            // five. The label of the claim button changes along with it.
            if (NowGameData.Instance.isHaveCount(1) && _playerCanGetToolCount != 5)
            {
                LostText.text = "不了，谢谢";
                VideoBtn.gameObject.SetActive(true);
            }
            else
            {
                LostText.text = "领取";
                VideoBtn.gameObject.SetActive(false);
            }

            LostBtn.gameObject.SetActive(true);
            // Reset here so that a claim made without the ad reports 0.
            isVideo = 0;
            // Read once per opening. A later change to the player's luck does not affect this box.
            _playerLucky = _game.GetScene().GetPlayer().GetAttributeFieldValue("Luck");
            // Analytics for the box being shown, sent before the player chooses. It carries the
            // starting count, so an ad upgrade is not reflected in it.
            AdManager.Instance.SendGetBoxEvent(NowGameData.Instance.GoldNum,
                _game.GetScene().GetPlayer().GetPlayerID(), _game.GetScene().SceneId,
                _game.GetScene().GameTime, NowGameData.Instance.Level, NowGameData.Instance.KillNum,
                _playerCanGetToolCount, _game.HardIndex);
        }

        protected override void OnUpdate(float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(elapseSeconds, realElapseSeconds);
            // Uses Time.deltaTime, not elapseSeconds. At 60 frames a second the sum passes 0.2
            // after about 13 frames.
            if (_onVideoBtn == true)
            {
                _videoBtnTime += Time.deltaTime;
                if (_videoBtnTime > 0.2f)
                {
                    _videoBtnTime = 0;
                    _onVideoBtn = false;
                    VideoBtn.enabled = true;
                }
            }

            if (_onLostBtn == true)
            {
                _lostBtnTime += Time.deltaTime;
                if (_lostBtnTime > 0.2f)
                {
                    _onLostBtn = false;
                    _lostBtnTime = 0;
                    LostBtn.enabled = true;
                }
            }
        }

        protected override void OnClose(bool isShutdown, object userData)
        {
            base.OnClose(isShutdown, userData);
            // Reverses OnOpen: panels may open again, the game resumes, the rows are destroyed and
            // the results are dropped, so the next opening starts empty.
            GameEntry.Event.Fire(this, CanOpenPanelEventArgs.Create(true));
            _game.Resume();
            CleanEntity();
            _playerGettools.Clear();
            _itemEntitys.Clear();
        }

        private void OnLoadSuccess(string assetName, object asset, float duration, object userData)
        {
            // userData is the LoadContent that LoadImage created for this request. It carries the
            // target Image, the cache key and the scale.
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

            Sprite newIcon = null;
            // Accepts either a raw texture, which is wrapped in a sprite that covers the whole
            // image with a centred pivot, or a ready sprite. Any other asset type logs an error
            // and leaves the Image as it was.
            if (asset as Texture2D)
            {
                Texture2D texture = (Texture2D)asset;
                newIcon = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                newIcon.name = texture.name;
            }
            else if (asset as Sprite)
            {
                newIcon = (Sprite)asset;
            }

            if (newIcon != null)
            {
                content.Node.sprite = newIcon;
                content.Node.SetNativeSize();
                content.Node.transform.localScale = content.Double;
                // Caches the sprite by resource name so later LoadImage calls for the same icon
                // skip loading. The key check keeps Dictionary.Add from throwing when two loads
                // for one name both complete.
                if (Global.Instance.LoadedImage.ContainsKey(content.Name) == false)
                {
                    Global.Instance.LoadedImage.Add(content.Name,newIcon);
                }
            }
            else
            {
                Debug.LogError("GetToolPanel tempSprite is null");
            }
        }

        private void OnLoadFailed(string assetName, LoadResourceStatus status, string errorMessage, object userData)
        {
            // Only logs. The target Image keeps whatever sprite the template already had.
            Debug.Log("加载失败+" + assetName);
        }

        private void OnClickVideoBtn()
        {
            VideoBtn.enabled = false;
            _onVideoBtn = true;
            Game.PlaySound("UI", 5);
            // GetReward receives the ad's status strings. Only "AdSuccess" changes the box; the
            // other statuses are just reported to analytics.
            AdManager.Instance.ShowRewardedAd("10003", ADType.MultGet,(s=>{ GetReward(s); } ));
        }

        private void GetReward(string result)
        {
            switch (result)
            {
                case "AdShow":
                    AdManager.Instance.SendRewardAdShowEvent(ADType.MultGet);
                    break;
                case "AdClick":
                    AdManager.Instance.SendRewardAdClickEvent(ADType.MultGet);
                    break;
                case "AdSuccess":
                    // Success raises 3 to 5 or 1 to 3 and rerolls the gold with the new count, so
                    // a range of 10|20 at five gives 50 to 99. Any other count keeps its gold, and
                    // in every case the results are revealed at once.
                    if (_playerCanGetToolCount == 3)
                    {
                        _playerCanGetToolCount = 5;
                        IDataTable<TBItemBase> itemTb = GameEntry.DataTable.GetDataTable<TBItemBase>();  
                        string[] gold = itemTb.GetDataRow(60016).BonusValue.Split('|');
                        int minGold = int.Parse(gold[0])*_playerCanGetToolCount;
                        int maxGold = int.Parse(gold[1])*_playerCanGetToolCount;
                        _gold = Random.Range(minGold, maxGold);
                        GetGoldText.text = _gold.ToString();
                    }
                    else if (_playerCanGetToolCount == 1)
                    {
                        _playerCanGetToolCount = 3;
                        IDataTable<TBItemBase> itemTb = GameEntry.DataTable.GetDataTable<TBItemBase>();  
                        string[] gold = itemTb.GetDataRow(60016).BonusValue.Split('|');
                        int minGold = int.Parse(gold[0])*_playerCanGetToolCount;
                        int maxGold = int.Parse(gold[1])*_playerCanGetToolCount;
                        
                        _gold = Random.Range(minGold, maxGold);
                        GetGoldText.text = _gold.ToString();
                    }

                    RefreData();
                    // Set after RefreData has revealed the results. The value is read only when
                    // CloseInfor sends the analytics event.
                    isVideo = 1;
                    AdManager.Instance.SendRewardAdSuccessEvent(ADType.MultGet);
                        break;
                case "AdFail":
                    AdManager.Instance.SendRewardAdFailEvent(ADType.MultGet);
                    break;
            }
        }
        
        private void OnClickLostBtn()
        {
            // Plain claim: reveals the results at the current count, and isVideo is set to 0 for
            // analytics.
            LostBtn.enabled = false;
            _onLostBtn = true;
            Game.PlaySound("UI", 5);
            RefreData();
            isVideo = 0;
        }

        /// <summary>
        /// Switches to the result view and fills _playerGettools up to _playerCanGetToolCount.
        /// Every pass adds at least one entry, and both count checks stop at the count, so the list
        /// reaches the count exactly within the loop and OpenBox runs once.
        /// </summary>
        private void RefreData()
        {
            Bg1.SetActive(false);
            Bg2.SetActive(true);
            GoldEntity.SetActive(true);
            VideoBtn.gameObject.SetActive(false);
            LostBtn.gameObject.SetActive(false);

            for (int j = 0; j < _playerCanGetToolCount; j++)
            {
                // Runs on every pass, because grants from earlier passes change which weapons and
                // equipment are at max level and so which loot classes are eligible.
                ChickEvo(out List<int> playerToolClass);
                if (_playerGettools.Count == _playerCanGetToolCount)
                {
                    OpenBox(_playerCanGetToolCount);
                    return;
                }
                // The pool is chosen again on each pass for the same reason, so one box can draw
                // from different tables along its PoolEmpty chain.
                int poolId = RecursiveGetPool(_boxId, playerToolClass); 
                GetPlayerDrawPool(poolId, out List<ToolData> playerCanTools); 
                
                ToolData tempTool = LuckyDraw(playerCanTools);
                // Weapons and equipment are granted to NowGameData immediately, before the player
                // closes the panel. isNew records whether the id was already owned before this
                // grant, and more than six held only logs an error. Other classes are not written
                // here and are passed on only in the CloseInfor events.
                if (tempTool.ToolClass == 1)
                {
                    if (NowGameData.Instance.HasWeaponID(tempTool.ID))
                    {
                        tempTool.isNew = false;
                    }
                    else
                    {
                        tempTool.isNew = true;
                    }
                    NowGameData.Instance.AddPlayerWeapon(tempTool.ID,1,false);
                    if (NowGameData.Instance.GetPlayerWeapon().Count > 6)
                    {
                        Debug.LogError("武器越界");
                    }
                }
                else if (tempTool.ToolClass == 2)
                {
                    if (NowGameData.Instance.HasEquipId(tempTool.ID))
                    {
                        tempTool.isNew = false;
                    }
                    else
                    {
                        tempTool.isNew = true;
                    }
                    NowGameData.Instance.AddPlayerEquip(tempTool.ID,1);
                    if (NowGameData.Instance.GetPlayerEquip().Count > 6)
                    {
                        Debug.LogError("装备越界");
                    }
                }
                // The drawn entry is added after any evolutions from this pass, so the order of
                // rows matches the order of grants.
                _playerGettools.Add(tempTool);
                if (_playerGettools.Count == _playerCanGetToolCount)
                {
                    OpenBox(_playerCanGetToolCount);
                    return;
                }
            }
        }

        private void CleanEntity()
        {
            // When there are no rows the loop does nothing and the list is simply cleared.
            if (_itemEntitys != null)
            {
                for (int i = 0; i < _itemEntitys.Count; i++)
                {
                    Destroy(_itemEntitys[i].ItemEntity);
                }
                _itemEntitys.Clear();
            }
        }

        /// <summary>
        /// Bound to the Button on Bg2, so it runs when the revealed results are clicked. realCount
        /// counts the results whose class is not Gold.
        /// </summary>
        private void CloseInfor()
        {
            Game.PlaySound("UI", 5);
            int realCount = 0;
            List<ToolSendMessage> toolSendMessages = new List<ToolSendMessage>();

            //处理背包内容
            for (int i = 0; i < _playerGettools.Count; i++)
            {
                ToolSendMessage newTool = new ToolSendMessage();
                newTool.Tid = _playerGettools[i].ID;
                newTool.ToolClass = _playerGettools[i].ToolClass;
                newTool.IsEvo = _playerGettools[i].IsEvo;
                newTool.FromTid = _playerGettools[i].FromTid;
                if (newTool.ToolClass != (int)LootMem.Gold)
                {
                    realCount++;
                }

                toolSendMessages.Add(newTool);
            }
            // Sends the results and the rolled gold as events. The gold is added through the event
            // and not by the panel itself.
            GameEntry.Event.Fire(this, GetWeaponAndEquipEventArgs.Create(toolSendMessages,false));
            GameEntry.Event.Fire(this, AddPlayerGoldEventArgs.Create(true, _gold));

            #region 埋点
            IDataTable<TBItemBase> items = GameEntry.DataTable.GetDataTable<TBItemBase>();
            int otherCoin = 0;
            int otherBox = 0;
            List<int> otherItems = new List<int>();
            // Gold-class ids 60006 and 60007 set otherCoin to 1 and add their BonusValue integers
            // into otherBox, so two such results with values 50 and 100 give 150. Every non-Gold
            // id goes into otherItems, which is serialized as a JSON array such as [3,7].
            for (int i = 0; i < _playerGettools.Count; i++)
            {
                if (_playerGettools[i].ToolClass == (int)LootMem.Gold)
                {
                    TBItemBase item = items.GetDataRow(_playerGettools[i].ID);
                    if (_playerGettools[i].ID == 60006 || _playerGettools[i].ID == 60007)
                    {
                        otherCoin = 1;
                        otherBox += int.Parse(item.BonusValue);
                    }
                }
                else
                {
                    otherItems.Add(_playerGettools[i].ID);
                }
            }

            string otherList = JsonConvert.SerializeObject(otherItems);
            AdManager.Instance.SendOpenBoxEvent(NowGameData.Instance.GoldNum,_game.GetScene().GetPlayer().GetPlayerID(), _game.GetScene().SceneId,
                _game.GetScene().GameTime, NowGameData.Instance.Level, NowGameData.Instance.KillNum,isVideo,realCount,otherCoin,otherBox,_gold,otherList, _game.HardIndex);
            AdManager.Instance.SendGoldChangeEvent(Global.Instance.GetPlayerGold,10002);
            #endregion

            // Closing the form leads to OnClose, which resumes the game and clears this opening's
            // state.
            Close(true);
        }

        /// <summary>
        /// Adds evolved weapons to _playerGettools and returns, through playerToolClass, the loot
        /// classes that fit the player's current items. A weapon at max level evolves when it is
        /// Type 1, its WeaponNeed is not -1 and is held as equipment, its EvolveTo row has
        /// Skillseection 1, and Global.HasWeaponId accepts the EvolveTo id. The result is a new
        /// level-1 entry marked IsEvo, with FromTid set to the source weapon.
        /// </summary>
        private void ChickEvo(out List<int> playerToolClass)
        {
            Dictionary<int, int> playerWeapons = NowGameData.Instance.GetPlayerWeapon();
            Dictionary<int, int> playerEquips = NowGameData.Instance.GetPlayerEquip();

            IDataTable<TBWeaponBase> weaponItemTable = GameEntry.DataTable.GetDataTable<TBWeaponBase>(); //武器表
            IDataTable<TBEquipBase> equipItemTable = GameEntry.DataTable.GetDataTable<TBEquipBase>(); //装备表

            bool isWeaponNoMax = false;
            foreach (KeyValuePair<int, int> keyValPair in playerWeapons)
            {
                // Once the box is full no more evolutions are added and the remaining weapons are
                // skipped. The list assigned here is replaced after the loops.
                if (_playerGettools.Count == _playerCanGetToolCount)
                {
                    playerToolClass = new List<int>();
                    continue;
                }

                TBWeaponBase tempWeaponDataRow = weaponItemTable.GetDataRow(keyValPair.Key);
                // A weapon with no evolution (WeaponNeed -1) still counts while below max level.
                if (tempWeaponDataRow.WeaponNeed >= 0 || keyValPair.Value < int.Parse(tempWeaponDataRow.MaxLevel))
                {
                    ToolData toolData = new ToolData();
                    toolData.ID = keyValPair.Key;
                    toolData.ToolLevel = keyValPair.Value;
                    toolData.ToolClass = 1;
                    toolData.ToolMaxLevel = int.Parse(tempWeaponDataRow.MaxLevel);
                    toolData.ToolWeight = int.Parse(tempWeaponDataRow.Rarity);
                    // A weapon below its MaxLevel sets isWeaponNoMax. Only weapons already at or
                    // above MaxLevel are checked for evolution.
                    if (keyValPair.Value >= int.Parse(tempWeaponDataRow.MaxLevel))
                    {
                        if (tempWeaponDataRow.Type == 1)
                        {
                            TBWeaponBase tempEvoWeaponDataRow = weaponItemTable.GetDataRow(tempWeaponDataRow.EvolveTo);
                            if (tempWeaponDataRow.WeaponNeed != -1 &&
                                tempEvoWeaponDataRow.Skillseection == 1 &&
                                playerEquips.ContainsKey(tempWeaponDataRow.WeaponNeed) &&
                                Global.Instance.HasWeaponId(tempWeaponDataRow.EvolveTo)) //武器进化条件是否已满足
                            {
                                toolData.ID = tempWeaponDataRow.EvolveTo;
                                toolData.ToolLevel = 1;
                                toolData.ToolMaxLevel = 1;
                                toolData.isNew = true;
                                toolData.IsEvo = true;
                                toolData.FromTid = keyValPair.Key;
                                _playerGettools.Add(toolData);
                            }
                        }
                    }
                    else
                    {
                        isWeaponNoMax = true;
                    }
                }
            }
            // Calls EvoWeapon in NowGameData for each IsEvo entry currently in _playerGettools,
            // using FromTid as the source and ID as the target.
            for (int i = 0; i < _playerGettools.Count; i++)
            {
                if (_playerGettools[i].IsEvo == true)
                {
                    NowGameData.Instance.EvoWeapon(_playerGettools[i].FromTid,_playerGettools[i].ID);
                }
            }

            bool isEquipNoMax = false;
            foreach (KeyValuePair<int, int> keyValPair in playerEquips)
            {
                TBEquipBase tempDataRow = equipItemTable.GetDataRow(keyValPair.Key);
                // Any equipment below its MaxLevel sets isEquipNoMax. For equipment this flag is
                // the only thing the loop decides.
                if (int.Parse(tempDataRow.MaxLevel) > keyValPair.Value)
                {
                    isEquipNoMax = true;
                }
            }

            // The class list always holds four values: WeaponMax or Weapon, then EquipMax or
            // Equip, then Item and Gold. RecursiveGetPool compares each loot table against this
            // list.
            playerToolClass = new List<int>();
            if (isWeaponNoMax)
            {
                playerToolClass.Add((int)LootMem.WeaponMax);
            }
            else
            {
                playerToolClass.Add((int)LootMem.Weapon);
            }

            if (isEquipNoMax)
            {
                playerToolClass.Add((int)LootMem.EquipMax);
            }
            else
            {
                playerToolClass.Add((int)LootMem.Equip);
            }

            playerToolClass.Add((int)LootMem.Item);
            playerToolClass.Add((int)LootMem.Gold);
        }
        
        /// <summary>
        /// Follows the PoolEmpty chain from boxId to the first loot table whose content tags share
        /// a value with the player's classes. Each of the four content columns adds a Find-style
        /// tag when filled and a Lost-style tag when empty, so a table with only Items filled gives
        /// Lost, ItemFind, EquipLost and WeaponLost. A table with an empty PoolEmpty is returned
        /// without that check and ends the chain.
        /// </summary>
        private int RecursiveGetPool(int boxId,List<int> _playerToolClass)
        {
            IDataTable<TBLootTable> lootTables = GameEntry.DataTable.GetDataTable<TBLootTable>();
            TBLootTable table = lootTables.GetDataRow(boxId);
            
            List<int> haveData = new List<int>();

            if (table.PoolEmpty == "")
            {
                return boxId;
            }

            if (table.ItemsByLuck == "")
            {
                haveData.Add((int)LootMem.Lost);
            }
            else
            {
                haveData.Add((int)LootMem.Find);
            }

            if (table.Items == "")
            {
                haveData.Add((int)LootMem.ItemLost);
            }
            else
            {
                haveData.Add((int)LootMem.ItemFind);
            }
            
            if (table.Equip == "")
            {
                haveData.Add((int) LootMem.EquipLost);
            }
            else
            {
                haveData.Add((int) LootMem.EquipFind);
            }
            
            if (table.Weapon == "")
            {
                haveData.Add((int) LootMem.WeaponLost);
            }
            else
            {
                haveData.Add((int) LootMem.WeaponFind);
            }
            
            if (haveData.Intersect(_playerToolClass).Count() > 0)
            {
                return boxId;
            }
            else
            {
                return RecursiveGetPool(int.Parse(table.PoolEmpty),_playerToolClass);
            }
        }

        /// <summary>
        /// Builds the weighted candidate list from one loot table. ItemsByLuck, Items, Equip and
        /// Weapon add their candidates in that order, and the weights come from each row's Rarity.
        /// </summary>
        private void GetPlayerDrawPool(int tableId, out List<ToolData> playerCanTools)
        {
            IDataTable<TBLootTable> lootTables = GameEntry.DataTable.GetDataTable<TBLootTable>();
            IDataTable<TBItemBase> itemTable = GameEntry.DataTable.GetDataTable<TBItemBase>(); //道具表
            IDataTable<TBEquipBase> equipItemTable = GameEntry.DataTable.GetDataTable<TBEquipBase>(); //装备表
            IDataTable<TBWeaponBase> weaponItemTable = GameEntry.DataTable.GetDataTable<TBWeaponBase>(); //武器表
            
            Dictionary<int, int> playerWeapons = NowGameData.Instance.GetPlayerWeapon();
            Dictionary<int, int> playerEquips = NowGameData.Instance.GetPlayerEquip();

            TBLootTable table = lootTables.GetDataRow(tableId);
            
            List<ToolData> tempCanTools = new List<ToolData>();
            if (table.ItemsByLuck != "")
            {
                string[] longStr = table.ItemsByLuck.Split('|');
                for (int i = 0; i < longStr.Length; i++)
                {
                    ToolData tool = new ToolData();
                    tool.ID = int.Parse(longStr[i]);
                    tool.ToolLevel = 0;
                    tool.ToolMaxLevel = 0;
                    tool.ToolClass = 3;
                    // Luck scales these weights and the result is floored: Rarity 10 with luck 1.5
                    // gives 15, and with luck 0.05 gives 0.
                    tool.ToolWeight = Mathf.FloorToInt(int.Parse(itemTable.GetDataRow(tool.ID).Rarity) * _playerLucky);
                    tempCanTools.Add(tool);
                    
                }
            }

            if (table.Items != "") //道具
            {
                string[] longStr = table.Items.Split('|');
                for (int i = 0; i < longStr.Length; i++)
                {
                    ToolData tool = new ToolData();
                    tool.ID = int.Parse(longStr[i]);
                    tool.ToolLevel = 0;
                    tool.ToolMaxLevel = 0;
                    // Items enter at level 0 with class 3, so the draw's increment brings them to
                    // level 1.
                    tool.ToolClass = 3;
                    tool.ToolWeight = int.Parse(itemTable.GetDataRow(tool.ID).Rarity);
                    tempCanTools.Add(tool);
                }
            }

            if (table.Equip != "") //装备
            {
                // "RandomOwn" offers only equipment the player already owns that is still below
                // its MaxLevel.
                if (table.Equip == "RandomOwn")
                {
                    foreach (KeyValuePair<int, int> keyValPair in playerEquips)
                    {
                        TBEquipBase tempDataRow = equipItemTable.GetDataRow(keyValPair.Key);
                        ToolData toolData = new ToolData();
                        toolData.ID = keyValPair.Key;
                        toolData.ToolLevel = keyValPair.Value;
                        toolData.ToolClass = 2;
                        toolData.ToolMaxLevel = int.Parse(tempDataRow.MaxLevel);
                        toolData.ToolWeight = int.Parse(tempDataRow.Rarity);
                        if (keyValPair.Value < int.Parse(tempDataRow.MaxLevel))
                        {
                            tempCanTools.Add(toolData);
                        }
                    }
                }
                else
                {
                    List<int> initEquip = Global.Instance.GetEquips();
                    for (int i = 0; i < initEquip.Count; i++)
                    {
                        TBEquipBase tempDataRow = equipItemTable.GetDataRow(initEquip[i]);
                        // Outside "RandomOwn", the candidates come from Global's equipment list:
                        // owned items below max level, and new ones while fewer than six are held.
                        if ((!playerEquips.TryGetValue(initEquip[i], out int equipLevel) && playerEquips.Count >= 6) ||
                            int.Parse(tempDataRow.MaxLevel) <= equipLevel)
                        {
                            continue;
                        }

                        // equipLevel is 0 when the id is not owned, so new equipment enters at
                        // level 0, and the MaxLevel check above drops any row whose MaxLevel is 0
                        // or less.
                        ToolData toolData = new ToolData();
                        toolData.ID = tempDataRow.Id;
                        toolData.ToolLevel = equipLevel;
                        toolData.ToolClass = 2;
                        toolData.ToolMaxLevel = int.Parse(tempDataRow.MaxLevel);
                        toolData.ToolWeight = int.Parse(tempDataRow.Rarity);
                        tempCanTools.Add(toolData);
                    }
                }
            }

            if (table.Weapon != "") //武器
            {
                if (table.Weapon == "RandomOwn")
                {
                    foreach (KeyValuePair<int, int> keyValPair in playerWeapons)
                    {
                        TBWeaponBase tempDataRow = weaponItemTable.GetDataRow(keyValPair.Key);
                        // From owned weapons, only those whose Type is not 0 and that are still
                        // below MaxLevel become candidates.
                        if (tempDataRow.Type != 0)
                        {
                            ToolData toolData = new ToolData();
                            toolData.ID = keyValPair.Key;
                            toolData.ToolLevel = keyValPair.Value;
                            toolData.ToolClass = 1;
                            toolData.ToolMaxLevel = int.Parse(tempDataRow.MaxLevel);
                            toolData.ToolWeight = int.Parse(tempDataRow.Rarity);
                            if (keyValPair.Value < int.Parse(tempDataRow.MaxLevel))
                            {
                                tempCanTools.Add(toolData);
                            }
                        }
                    }
                }
                else
                {
                    List<int> initWeapon = Global.Instance.GetWeapons();
                    for (int i = 0; i < initWeapon.Count; i++)
                    {
                        // Once the player holds six weapons, only owned ones are offered.
                        if (playerWeapons.Count >= 6 && !playerWeapons.ContainsKey(initWeapon[i]))
                        {
                            continue;
                        }

                        TBWeaponBase tempDataRow = weaponItemTable.GetDataRow(initWeapon[i]);
                        // From Global's list only Type 1 weapons are offered.
                        if (tempDataRow.Type == 1)
                        {
                            ToolData toolData = new ToolData();
                            toolData.ID = tempDataRow.Id;
                            toolData.ToolClass = 1;
                            toolData.ToolMaxLevel = int.Parse(tempDataRow.MaxLevel);
                            toolData.ToolWeight = int.Parse(tempDataRow.Rarity);
                            // A weapon the player does not own enters at level 0, so after the
                            // draw's increment it is granted at level 1.
                            if (playerWeapons.TryGetValue(tempDataRow.Id, out int weaponLevel))
                            {
                                toolData.ToolLevel = weaponLevel;
                                if (int.Parse(tempDataRow.MaxLevel) > weaponLevel)
                                {
                                    tempCanTools.Add(toolData);
                                }
                            }
                            else
                            {
                                toolData.ToolLevel = 0;
                                tempCanTools.Add(toolData);
                            }
                        }
                    }
                }
            }

            // For each evolved id, removes the first candidate with that id. GetPlayerEvoed gives
            // one removal per entry.
            List<int> playerEvoWeapons = NowGameData.Instance.GetPlayerEvoed();
            for (int i = playerEvoWeapons.Count - 1; i >=0 ; i--)
            {
                for (int j = 0; j < tempCanTools.Count; j++)
                {
                    if (tempCanTools[j].ID == playerEvoWeapons[i])
                    {
                        tempCanTools.RemoveAt(j);
                        break;
                    }
                }
            }
            playerCanTools = tempCanTools;
        }

        private ToolData LuckyDraw(List<ToolData> noMaxLevel)
        {
            if (noMaxLevel.Count != 0)
            {
                // Writes a running total of the weights into each entry's AddToolWeight. The roll
                // below is an integer from 0 up to, but not including, the last total.
                for (int i = 0; i < noMaxLevel.Count; i++)
                {
                    if (i == 0)
                    {
                        noMaxLevel[i].AddToolWeight = noMaxLevel[i].ToolWeight;
                    }
                    else
                    {
                        noMaxLevel[i].AddToolWeight = noMaxLevel[i].ToolWeight +
                                                              noMaxLevel[i - 1].AddToolWeight;
                    }
                }

                // 随机出权重
                int findRandom = Random.Range(0, noMaxLevel[noMaxLevel.Count - 1].AddToolWeight);

                // Weights of 5 and 5 give totals 5 and 10. Rolls 0 to 4 reach no total and take
                // index 0, and rolls 5 to 9 take index 1, an even split.
                ToolData resultTool = new ToolData();
                // Scans from the last entry down and picks the entry after the first running total
                // the roll reaches. With totals 10, 30, 60, a roll of 30 reaches 30 and picks index
                // 2, and a roll of 15 reaches 10 and picks index 1. A roll that reaches no total
                // falls back to index 0.
                for (int i = noMaxLevel.Count - 1; i >= 0; i--)
                {
                    if (i == 0)
                    {
                        resultTool = noMaxLevel[0];
                    }

                    if (findRandom >= noMaxLevel[i].AddToolWeight)
                    {
                        int j = i + 1;
                        if (j >= noMaxLevel.Count)
                        {
                            j = noMaxLevel.Count - 1;
                            resultTool = noMaxLevel[j];
                            break;
                        }
                        resultTool = noMaxLevel[j];
                        break;
                    }
                }

                // The returned object is the list entry itself, so its level rises in place: an
                // owned weapon at level 2 comes back at 3.
                resultTool.ToolLevel++;
                return resultTool;
            }
            else
            {
                // An empty pool yields a default ToolData, whose ToolClass matches neither the
                // weapon nor the equipment branch, at the level 1 a drawn item gets.
                ToolData defaultTool = new ToolData();
                defaultTool.ToolLevel = 1;
                return defaultTool;
            }
        }

        private void OpenBox(int Count)
        {
            // Instantiates Count rows from the template, then fills row i from _playerGettools[i].
            // The caller has just made the list's count equal Count.
            for (int i = 0; i < Count; i++)
            {
                GameObject itemEntity = Instantiate(ItemEntity, ADDCountContent.transform);
                Text nameText = itemEntity.transform.Find("Name").GetComponent<Text>();
                Image icon = itemEntity.transform.Find("Icon/Image").GetComponent<Image>();
                Text describeText = itemEntity.transform.Find("Describe").GetComponent<Text>();
                Text levelText = itemEntity.transform.Find("Icon/Text").GetComponent<Text>();
                GameObject newSign = itemEntity.transform.Find("Icon/New").gameObject;
                itemEntity.SetActive(true);
                
                BoxItemData itemData = new BoxItemData();
                itemData.ItemEntity = itemEntity;
                itemData.NameText = nameText;
                itemData.DescribeText = describeText;
                itemData.Icon = icon;
                itemData.LevelText = levelText;
                itemData.NewSign = newSign;
                
                _itemEntitys.Add(itemData);
            }

            IDataTable<TBItemBase> itemBases = GameEntry.DataTable.GetDataTable<TBItemBase>(); //道具表
            IDataTable<TBWeaponBase> weaponBases = GameEntry.DataTable.GetDataTable<TBWeaponBase>(); //武器表
            IDataTable<TBEquipBase> equipBases = GameEntry.DataTable.GetDataTable<TBEquipBase>(); //装备表

            for (int i = 0; i < Count; i++)
            {
                if (_playerGettools[i].ToolClass == 1)
                {
                    TBWeaponBase  weaponpData = weaponBases.GetDataRow(_playerGettools[i].ID);
                    _itemEntitys[i].Name = weaponpData.Name;
                    string[] describestr = weaponpData.Desc.Split('|');
                    _itemEntitys[i].level = _playerGettools[i].ToolLevel.ToString();
                    // Weapon descriptions hold one '|' segment per level. A level past the last
                    // segment shows the last one and lowers the displayed level to match, so four
                    // segments at level 5 show segment 4 as Lv4.
                    if (describestr.Length < int.Parse(_itemEntitys[i].level))
                    {
                        Debug.LogError(describestr.Length.ToString()+"+"+ _itemEntitys[i].level);
                        _itemEntitys[i].Describe = describestr[describestr.Length - 1];
                        _itemEntitys[i].level = describestr.Length.ToString();
                    }
                    else
                    {
                        _itemEntitys[i].Describe =
                            describestr[int.Parse(_itemEntitys[i].level) - 1];
                    }
                    
                    if (_playerGettools[i].isNew == true)
                    {
                        _itemEntitys[i].NewSign.SetActive(true);
                    }
                    else
                    {
                        _itemEntitys[i].NewSign.SetActive(false);
                    }

                    string nameWithoutD = weaponpData.Icon;
                    string loadPath = "Public/" +nameWithoutD;
                    LoadImage(_itemEntitys[i].Icon,loadPath,nameWithoutD,new Vector3(1f,1f,1f));
                }
                else if (_playerGettools[i].ToolClass == 2)
                {
                    TBEquipBase equipData = equipBases.GetDataRow(_playerGettools[i].ID);
                    _itemEntitys[i].Name = equipData.Name;
                    _itemEntitys[i].Describe = equipData.Desc;
                    _itemEntitys[i].level = _playerGettools[i].ToolLevel.ToString();
                    
                    if (_playerGettools[i].isNew == true)
                    {
                        _itemEntitys[i].NewSign.SetActive(true);
                    }
                    else
                    {
                        _itemEntitys[i].NewSign.SetActive(false);
                    }

                    string nameWithoutD = equipData.Icon;
                    string loadPath = "Public/" +nameWithoutD;
                    LoadImage(_itemEntitys[i].Icon,loadPath,nameWithoutD,new Vector3(1f,1f,1f));
                }
                else
                {
                    TBItemBase itemData = itemBases.GetDataRow(_playerGettools[i].ID);
                    _itemEntitys[i].Name = itemData.Name;
                    // Items arrive at level 1, so they show the first description segment, and
                    // their level label is hidden.
                    string[] describestr = itemData.Desc.Split('|');
                    _itemEntitys[i].level = _playerGettools[i].ToolLevel.ToString();
                    _itemEntitys[i].Describe =
                        describestr[int.Parse(_itemEntitys[i].level) - 1];
                    _itemEntitys[i].LevelText.gameObject.SetActive(false);
                    if (_playerGettools[i].isNew == true)
                    {
                        _itemEntitys[i].NewSign.SetActive(true);
                    }
                    else
                    {
                        _itemEntitys[i].NewSign.SetActive(false);
                    }
                    string nameWithoutD = itemData.Icon;
                    string loadPath = "Public/" +nameWithoutD;
                    LoadImage(_itemEntitys[i].Icon,loadPath,nameWithoutD,new Vector3(1f,1f,1f));
                }
                // Init runs after all fields are set. For weapons that means the level has already
                // been lowered to match the description segments when needed.
                _itemEntitys[i].Init();
            }
        }

        /// <summary>
        /// Uses the cached sprite at once when Global holds one for resourceName. Otherwise it
        /// starts a background load, and OnLoadSuccess later applies the sprite, native size and
        /// scale, so the Image shows the template's sprite until then.
        /// </summary>
        private void LoadImage(Image node, string loadPath, string resourceName, Vector3 iconScale)
        {
            Dictionary<string,Sprite> loadedImage = Global.Instance.LoadedImage;
            if (loadedImage.ContainsKey(resourceName))
            {
                loadedImage.TryGetValue(resourceName, out var sp);
                node.sprite = sp;
                node.SetNativeSize();
                node.transform.localScale = iconScale;
            }
            else
            {
                LoadContent loadContent = new LoadContent();
                loadContent.Node = node;
                loadContent.Name = resourceName;
                loadContent.Double = iconScale;
                GameEntry.Resource.LoadAsset(AssetUtility.GetUIAtlas(loadPath), _loadAssetCallbacks, loadContent);      
            }   
        }

        /// <summary>
        /// Holds a row's UI references together with the strings OpenBox computes for it. Init
        /// copies those strings into the Text components.
        /// </summary>
        private class BoxItemData
        {
            public GameObject ItemEntity;
            public Text NameText;
            public string Name;
            public Text LevelText;
            public string level;
            public Image Icon;
            public Text DescribeText;
            public string Describe;
            public GameObject NewSign;

            public void Init()
            {
                NameText.text = Name;
                // Table text stores line breaks as a backslash followed by n, and these become
                // real newlines here. The level is shown as "Lv" followed by the number.
                DescribeText.text = Describe.Replace("\\n", "\n");
                LevelText.text =  "Lv" + level;
            }
        }
    }
} 
