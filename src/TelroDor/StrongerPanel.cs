/*
 * Shows a talent upgrade screen. On open it builds one list row per TBTalent table row whose
 * Talentseection is nonzero. Each row has a level pip per price entry, with pips lit up to the
 * player's saved level from Global, and the rows are destroyed again on close. Clicking a row
 * highlights it and fills a shared detail pane with the icon, name, description, and either the
 * next price or a max marker; the level-up button is rebound on every refresh to spend that price.
 * Gold is copied into _golds on open, reduced locally on each upgrade and written back to Global
 * with the talent level. Icons come from a sprite cache in Global, or else from an asynchronous
 * resource load whose callback fills that cache.
 */
using DG.Tweening;
using GameFramework.Resource;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace TelroDor
{
    public class StrongerPanel: UGuiForm
    {
        /// <summary>
        /// Row template. OnOpen clones it under ItemContent once per shown talent and looks up its
        /// children Text, ToolBg/Image, Sign, Level/NoHave and Choose by those paths.
        /// </summary>
        public GameObject Item;
        public Transform ItemContent;
        public Button CloseBtn;
        public GameObject MessageEntity;
        public Text PlayerGold;

        /// <summary>
        /// 当前物品列表
        /// </summary>
        private List<ItemMessage> _items;

        /// <summary>
        /// 当前显示的物品承载
        /// </summary>
        private string[] _tools;

        /// <summary>
        /// 当前鼠标点击的道具id
        /// </summary>
        private int _chooseId;

        /// <summary>
        /// 当前显示的物品信息
        /// </summary>
        private ChooseMessage _chooseMessage;


        /// <summary>
        /// Working copy of the player's gold. It is loaded in OnOpen, compared against prices by
        /// Refreshinf and RefreshLevelUp, reduced in LevelUp and written back to Global there.
        /// </summary>
        private int _golds;

        /// <summary>
        /// 加载资源回调
        /// </summary>
        private LoadAssetCallbacks _loadAssetCallbacks;
        /// <summary>
        /// Stays true until the first row click is handled, so the selection OnOpen triggers itself
        /// plays no sound while later user clicks do.
        /// </summary>
        private bool _isDefault;

        private Vector3 _imageScale = new Vector3(1, 1, 1);
        #region 基本框架
        /// <summary>
        /// Runs once per form instance, and the load callbacks and detail-pane references built
        /// here are reused by every open. If a child path is missing, Find returns null and the
        /// GetComponent call on it throws.
        /// </summary>
        protected override void OnInit(object userData)
        {
            base.OnInit(userData);
            //预加载的回调
            _loadAssetCallbacks = new LoadAssetCallbacks(OnLoadSuccess, OnLoadFailed);
            _items=new List<ItemMessage>();
            CloseBtn.onClick.AddListener(OnclickCloseBtn);
            _chooseMessage = new ChooseMessage();
            Image icon = MessageEntity.transform.Find("Describe/IconBg/Icon").GetComponent<Image>();
            Text name = MessageEntity.transform.Find("Describe/Name").GetComponent<Text>();
            Text describe = MessageEntity.transform.Find("Describe/Text").GetComponent<Text>();
            Button levelUpBtn = MessageEntity.transform.Find("LevelUp").GetComponent<Button>();
            GameObject maxEntity=MessageEntity.transform.Find("Max").gameObject;
            Text goldText = MessageEntity.transform.Find("LevelUp/Text").GetComponent<Text>();
            _chooseMessage.Icon = icon;
            _chooseMessage.Name = name;
            _chooseMessage.Describe = describe;
            _chooseMessage.LevelUpBtn = levelUpBtn;
            _chooseMessage.MaxEntity = maxEntity;
            _chooseMessage.GoldText = goldText;
            _isDefault = true;
        }

        protected override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            MelneTec.AdManager.Instance.SendOpenstrengPanel();
            var allData = GameEntry.DataTable.GetDataTable<TBTalent>().GetAllDataRows();
            //服务器获取的道具等级（第一次进入没有 投入数据）
            var playerdict = Global.Instance.GetTalents();
            for (int i = 0; i < allData.Length; i++)
            {
                // Rows with a Talentseection of 0 get no list entry.
                if (allData[i].Talentseection == 0) continue;
                ItemMessage mes = new ItemMessage();
                //实例化物品
                GameObject itemEntity = Instantiate(Item, ItemContent);
                Text toolName= itemEntity.transform.Find("Text").GetComponent<Text>();
                Image toolImage = itemEntity.transform.Find("ToolBg/Image").GetComponent<Image>();
                GameObject sign= itemEntity.transform.Find("Sign").gameObject;
                GameObject noHave= itemEntity.transform.Find("Level/NoHave").gameObject;
                GameObject chooseEntity= itemEntity.transform.Find("Choose").gameObject;
                sign.SetActive(false);
                //可加等级
                mes.Cost = allData[i].Price.Split('|');
                mes.TalentID = allData[i].Id;
                //设置等级展示
                for (int j = 0; j < mes.Cost.Length; j++)
                {
                    // One level slot is cloned from the NoHave template per price entry, with its
                    // Have child switched off and stored in signs by level index; a Price of
                    // "100|200|300" gives three slots.
                    GameObject levelSlot=Instantiate(noHave, noHave.transform.parent);
                    GameObject have= levelSlot.transform.Find("Have").gameObject;
                    levelSlot.SetActive(true);
                    have.SetActive(false);
                    mes.signs.Add(have);
                }
                //设置玩家当前已加等级
                int playerLevel;
                // A talent absent from the player's dictionary starts at level 0; otherwise the
                // first playerLevel pips are lit, so level 2 lights signs[0] and signs[1].
                if (playerdict.TryGetValue(mes.TalentID, out playerLevel))
                {
                    mes.Level = playerLevel;
                    //设置显示
                    for (int j = 0; j < playerLevel; j++)
                    {
                        mes.signs[j].SetActive(true);
                    }
                }
                else mes.Level = 0;
                string iconName = allData[i].Icon;
                string loadPath = "Public/" + iconName;
                // List icons are shown at half scale, while RefreshMessage loads the same icon
                // into the detail pane at full scale.
                LoadImage(toolImage, loadPath, iconName, new Vector3(0.5f,0.5f,0.5f));
              
                itemEntity.SetActive(true);
                // id equals the row's index in _items, which OnClickItemBtn and LevelUp rely on to
                // index the list directly.
                mes.id = _items.Count;
                mes.ItemEntity = itemEntity;
                mes.ToolName = toolName;
                mes.ToolImage =toolImage;
                mes.sign = sign;
                mes.Decribe = allData[i].Desc;
                mes.Name = allData[i].Name;
                mes.ToolName.text = mes.Name;
                mes.IconName = iconName;
                mes.ChooseEntity = chooseEntity;
                // mes is declared inside the loop, so each listener captures its own row.
                mes.ItemEntity.GetComponent<Button>().onClick.AddListener(() =>
                {
                    OnClickItemBtn(mes.id);
                });
                _items.Add(mes);
            }
            // Gold must be set before the simulated click below, because Refreshinf compares
            // _golds with the price when deciding whether the level-up button gets a listener.
            _golds = Global.Instance.GetPlayerGold;
            PlayerGold.text = _golds.ToString();
            // Reset on every open, so the selection below stays silent after a reopen too.
            _isDefault = true;
            // Simulates a click on the first row to select it and fill the detail pane.
            _items[0].ItemEntity.GetComponent<Button>().onClick.Invoke();
            RefreshLevelUp();
        }

        protected override void OnUpdate(float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(elapseSeconds, realElapseSeconds);
        }

        protected override void OnClose(bool isShutdown, object userData)
        {
            base.OnClose(isShutdown, userData);
            // Destroying the rows lets the next OnOpen rebuild the list from scratch without
            // duplicates, and the event then notifies its subscribers that the panel has closed.
            CleanEntiry();
            GameEntry.Event.Fire(this, RefreshOpenGameEventArgs.Create());
        }
        #endregion
        #region 加载图片资源令回调结果
        private void OnLoadSuccess(string assetName, object asset, float duration, object userData)
        {
            // userData is the LoadContent that LoadImage passed to the resource load, carrying the
            // target Image, its scale and the cache key.
            LoadContent load = (LoadContent)userData;
            if (load == null)
            {
                Debug.LogError("GetToolPanel LoadContent is null ");
                return;
            }
            if (load.Node == null)
            {
                Debug.LogError("GetToolPanel LoadContent Node is null");
                return;
            }

            Sprite tempSprite = null;
            // A texture is wrapped in a sprite covering its full size with a centred pivot, while
            // a sprite asset is used as it is.
            if (asset as Texture2D)
            {
                Texture2D tex = asset as Texture2D;
                tempSprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
            }
            else if (asset as Sprite)
            {
                tempSprite = asset as Sprite;
            }
            if (tempSprite != null)
            {
                load.Node.sprite = tempSprite;
                load.Node.SetNativeSize();
                load.Node.transform.localScale = load.Double;
                //储存
                if (!Global.Instance.LoadedImage.ContainsKey(load.Name))
                {
                    Global.Instance.LoadedImage.Add(load.Name, tempSprite);
                }
            }
            else
            {
                Debug.LogError("GetToolPanel tempSprite is null");
            }
        }
        private void OnLoadFailed(string assetName, LoadResourceStatus status, string errorMessage, object userData)
        {
            Debug.Log("加载失败+" + assetName);
        }
        #endregion
        #region 等级提升操作
        /// <summary>
        /// Reached only through the listener Refreshinf binds when the price is affordable; cost is
        /// that price, already parsed.
        /// </summary>
        private void LevelUp(int cost)
        {
            Game.PlaySound("UI", 5, false);
            // Lights the pip for the level being bought before Level is incremented. With Level 1,
            // signs[1] turns on and Level becomes 2, so Refreshinf then shows Cost[2] or the max
            // marker.
            _items[_chooseId].signs[_items[_chooseId].Level].SetActive(true);
            _golds -= cost;
            PlayerGold.text = _golds.ToString();
            _items[_chooseId].Level++;
            //刷新对应的物品按钮
            Refreshinf(_items[_chooseId]);
            //刷新当前界面数据
            //发送回去
            Global.Instance.GetPlayerGold = _golds;
            // Gold and the one-level increment go back to Global so the next OnOpen reads the new
            // values; the enhance event reports the level before and after the upgrade.
            Global.Instance.AddPlayerTalent(_items[_chooseId].TalentID, 1);
            MelneTec.AdManager.Instance.SendGoldChangeEvent(Global.Instance.GetPlayerGold, 20001);
            MelneTec.AdManager.Instance.SendEnhanceEvent(Global.Instance.GetPlayerGold, _items[_chooseId].TalentID.ToString(), _items[_chooseId].Level - 1, _items[_chooseId].Level);
            // Rechecks every row's affordability badge against the reduced gold.
            RefreshLevelUp();
        }
        #endregion
        #region 按钮监听
        private void OnclickCloseBtn()
        {
            Game.PlaySound("UI", Sound.Close, false);
            // Opens the OpenGamePanel form before closing this one, and OnClose then destroys the
            // rows.
            GameEntry.UI.OpenUIForm(AssetUtility.GetUIFormAsset("OpenGamePanel"), Constant.UIGroupNames.DefaultGroup, true);
            Close(true);
        }

        private void CleanEntiry()
        {
            if (_items != null)
            {
                // Destroying a row also removes its cloned level slots, which are its children.
                // Clearing the list afterwards lets ids restart at 0 on the next open.
                for (int i = 0; i < _items.Count; i++)
                {
                    //清除物品实体
                    Destroy(_items[i].ItemEntity);
                }
                _items.Clear();
            }
            
        }
        private void OnClickItemBtn(int btnId)
        {
            // The sound is skipped only for the selection OnOpen triggers right after _isDefault
            // is reset.
            if(!_isDefault)
            Game.PlaySound("UI", 5, false);
            _isDefault = false;
            // Only the row whose id matches shows its Choose highlight.
            for (int i = 0; i < _items.Count; i++)
            {
                if (_items[i].id == btnId)
                {
                   
                    _items[i].ChooseEntity.SetActive(true);
                }
                else
                {
                    _items[i].ChooseEntity.SetActive(false);
                }
            }
            RefreshMessage(_items[btnId]);
 
            // LevelUp reads _chooseId later, when the level-up listener fires.
            _chooseId = btnId;
        }
        /// <summary>
        /// 刷新选中的物品信息
        /// </summary>
        /// <param name="mess"></param>
        private void RefreshMessage(ItemMessage mess)
        {
             string name = mess.IconName;
            string loadPath = "Public/" + name;
            // The icon goes into the detail pane at full scale, and Refreshinf then fills in the
            // price area for this row.
            LoadImage(_chooseMessage.Icon, loadPath, name,new Vector3(1,1,1));
            _chooseMessage.Name.text = mess.Name;
            _chooseMessage.Describe.text = mess.Decribe;
            Refreshinf(mess);
        }

        private void Refreshinf(ItemMessage mess)
        {
            //满级
            if (mess.Level >= mess.Cost.Length)
            {
                // A Level at or beyond the number of prices means fully upgraded, so only the max
                // marker shows.
                _chooseMessage.MaxEntity.SetActive(true);
                _chooseMessage.LevelUpBtn.gameObject.SetActive(false);
            }
            //不是满级
            else
            {
                _chooseMessage.MaxEntity.SetActive(false);
                _chooseMessage.LevelUpBtn.gameObject.SetActive(true);
                string cost = "";
                // The next price is Cost[Level], the entry for the level about to be bought; both
                // branches pick that entry, so Level 0 gives Cost[0].
                if (mess.Level == 0) cost = mess.Cost[0];
                else cost = mess.Cost[mess.Level];
                _chooseMessage.GoldText.text = cost;
              
                //如果能升级
                if (_golds >= int.Parse(cost))
                {
                    _chooseMessage.GoldText.color = Color.white;
                    // Listeners are removed first so each refresh leaves at most one LevelUp
                    // handler bound, and the lambda captures this row's price string.
                    _chooseMessage.LevelUpBtn.onClick.RemoveAllListeners();
                    _chooseMessage.LevelUpBtn.onClick.AddListener(() =>
                    {
                        LevelUp(int.Parse(cost));
                    });
                }
                //没有金币
                else
                {
                    // With prices "100" and "250", Level 1 and 200 gold, the pane shows a red
                    // "250", and the button stays visible but has no handler.
                    _chooseMessage.GoldText.color = Color.red;
                    _chooseMessage.LevelUpBtn.onClick.RemoveAllListeners();
                }
            }
        }

        public void RefreshLevelUp()
        {
            // Returns before any rows exist; otherwise it shows each row's Sign badge when the
            // next level's price is affordable and hides it when unaffordable or fully upgraded.
            if (_items == null||_items.Count==0) return;
            // 计算是否可升级
            for (int i = 0; i < _items.Count; i++)
            {
                //不突破首次突破
                if (_items[i].Level == 0)
                {
                    // At level 0 the next price is Cost[0], so 150 gold against a first price of
                    // 100 shows the badge.
                    if (_golds >= int.Parse(_items[i].Cost[0]))
                    {
                        _items[i].sign.SetActive(true);
                    }
                    else
                    {
                        _items[i].sign.SetActive(false);
                    }
                }
                //是否是满级
                else if (_items[i].Level >= _items[i].Cost.Length)
                {
                    _items[i].sign.SetActive(false);
                }
                //不是满级
                else
                {
                    if (_golds >= int.Parse(_items[i].Cost[_items[i].Level]))
                    {
                        _items[i].sign.SetActive(true);
                    }
                    else
                    {
                        _items[i].sign.SetActive(false);
                    }
                }
            }
        }
        #endregion
        #region 缓存

        /// <summary>
        /// A cached sprite is applied at once; otherwise the target, scale and cache key travel as
        /// userData to OnLoadSuccess, which applies them when the asset arrives. Both paths call
        /// SetNativeSize before scaling, so the scale is relative to the sprite's own size.
        /// </summary>
        private void LoadImage(Image node, string loadPath, string resourceName, Vector3 imageScale)
        {
            var loadedDict = Global.Instance.LoadedImage;
            if (loadedDict.ContainsKey(resourceName))
            {
                Sprite tempSprite;
                loadedDict.TryGetValue(resourceName, out tempSprite);
                node.sprite = tempSprite;
                node.SetNativeSize();
                node.transform.localScale = imageScale;
            }
            else
            {
                LoadContent load = new LoadContent();
                load.Node = node;
                load.Double = imageScale;
                load.Name = resourceName;
                GameEntry.Resource.LoadAsset(AssetUtility.GetUIAtlas(loadPath), _loadAssetCallbacks, load);
            }
        }
        #endregion

        /// <summary>
        /// Per-row state for one talent. id is its index in _items, signs holds one Have pip per
        /// Cost entry, and Cost keeps prices as strings that are parsed each time they are
        /// compared.
        /// </summary>
        class ItemMessage
        {
            public int id;
            public int TalentID;
            /// <summary>
            /// 实体
            /// </summary>
            public GameObject ItemEntity;
            /// <summary>
            /// 名称文本
            /// </summary>
            public Text ToolName;
            /// <summary>
            /// 道具名称
            /// </summary>
            public string Name;
            /// <summary>
            /// 图片显示
            /// </summary>
            public Image ToolImage;

            /// <summary>
            /// 道具等级（已升级等级）
            /// </summary>
            public int Level;

            /// <summary>
            /// 每个等级对应的消耗
            /// </summary>
            public string[] Cost;

            /// <summary>
            /// 每个等级对应的等级展示
            /// </summary>
            public List<GameObject> signs = new List<GameObject>();

            /// <summary>
            /// 对应可升级展示
            /// </summary>
            public GameObject sign;

            /// <summary>
            /// 描述
            /// </summary>
            public string Decribe;
            /// <summary>
            /// 图片名称
            /// </summary>
            public string IconName;
            /// <summary>
            /// 选中展示
            /// </summary>
            public GameObject ChooseEntity;
        }
        /// <summary>
        /// 当前物品描述
        /// </summary>
        class ChooseMessage
        {
            /// <summary>
            /// Detail-pane widgets resolved once in OnInit and shared by every selection.
            /// </summary>
            public Image Icon;
            public Text Name;
            public Text Describe;
            public Button LevelUpBtn;
            public GameObject MaxEntity;
            public Text GoldText;
        }
    }
}
