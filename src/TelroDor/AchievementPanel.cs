/*
 * Builds the achievement list each time the panel opens and lets the player claim rewards for
 * finished achievements. Refresh reads the player's achievement dictionary from Global and the
 * TBAchievement data table, then creates one row per achievement in three passes: claimable, then
 * locked, then already claimed. Every icon goes through LoadImage. LoadImage serves sprites from
 * the shared Global.Instance.LoadedImage cache, or starts an async load whose success callback
 * fills both the Image and the cache. Claiming a row grants the reward, records the achievement in
 * Global and restyles the row in place. Closing destroys every row so the next open can rebuild
 * the list from scratch.
 */
using System.Collections.Generic;
using DG.Tweening;
using GameFramework.Localization;
using TelroDor;
using UnityEngine;
using UnityEngine.UI;
using GameFramework;
using GameFramework.DataTable;
using GameFramework.Resource;
using UnityEngine.Events;

namespace TelroDor
{
    /// <summary>
    /// UI form whose lifecycle runs OnInit once, then OnOpen and OnClose for each showing; the row
    /// list and load callbacks are created in OnInit and reused by every later open.
    /// </summary>
    public class AchievementPanel:UGuiForm
    {
        /// <summary>
        /// Holds the widgets of one instantiated row, so the claim handler can restyle that row and
        /// CleanEntity can destroy it.
        /// </summary>
        private class AchievementData
        {
            public GameObject ItemEntity;
            /// <summary>
            /// Achievement id, taken either from the player's dictionary key or from the table
            /// row's Id.
            /// </summary>
            public int ID;
            
            public Image Icon;
            /// <summary>
            /// Marker that is active only on claimable rows; claiming hides it.
            /// </summary>
            public GameObject Sign;
            public Text DecTop;
            public Text DecButtom;
            public Image LockImage;
            public Button GetButton;
            public Image ButtonIcon;

        }
        //关闭按钮
        public Button CloseBtn;
        //成就父物体
        public GameObject Item;
        //成就容器
        public GameObject ItemContent;
        //金币text
        public Text GoldText;
        //存储ArchivevmentData的集合
        private List<AchievementData> _achivevments;
        
        /// <summary>
        /// A single callback pair shared by every asset request; each request carries its own
        /// LoadContent as userData, so the callbacks know which Image to fill.
        /// </summary>
        private LoadAssetCallbacks _loadAssetCallbacks;


        /// <summary>
        /// The close listener is added here rather than in OnOpen, so reopening the panel does not
        /// stack duplicate listeners.
        /// </summary>
        protected override void OnInit(object userData)
        {
            base.OnInit(userData);
            //添加回调函数
            CloseBtn.onClick.AddListener(OnClickCloseBtn);
            _achivevments = new List<AchievementData>();
            _loadAssetCallbacks = new LoadAssetCallbacks(OnLoadSuccess,OnLoadFailed);

        }

        /// <summary>
        /// Refresh runs on every open and appends rows to _achivevments, which relies on the
        /// previous OnClose having emptied it.
        /// </summary>
        protected override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            MelneTec.AdManager.Instance.SendOpenAchievementPanel();
            //刷新成就
            Refresh();
            //刷新金币
            GoldText.text = Global.Instance.GetPlayerGold.ToString();
        }
        /// <summary>
        /// Adds nothing beyond the base per-frame update.
        /// </summary>
        protected override void OnUpdate(float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(elapseSeconds, realElapseSeconds);
        }

        

        /// <summary>
        /// Rows are destroyed before the refresh event is fired, so no stale rows survive into the
        /// next OnOpen.
        /// </summary>
        protected override void OnClose(bool isShutdown, object userData)
        {
            base.OnClose(isShutdown, userData);
            CleanEntity();
            
            //刷新主界面
            GameEntry.Event.Fire(this, RefreshOpenGameEventArgs.Create());
        }
        #region#资源回调API
        /// <summary>
        /// 资源加载成功回调
        /// </summary>
        /// <param name="assetName"></param>
        /// <param name="asset"></param>
        /// <param name="duration"></param>
        /// <param name="userData"></param>
        private void OnLoadSuccess(string assetName, object asset, float duration, System.Object userData)
        {
            // userData is the LoadContent built in LoadImage; the null checks only log and return,
            // leaving the Image unchanged.
            LoadContent loadContent = (LoadContent)userData;
            if (loadContent==null)
            {
                Debug.LogError("GetToolPanel LoadContent is null ");
                return;
            }

            if (loadContent.Node==null)
            {
                Debug.LogError("GetToolPanel LoadContent Node is null");
                return;
            }
            Sprite sprite = null;
            // Uses UnityEngine.Object's implicit bool conversion, so this branch runs only when
            // the asset is a live Texture2D; sprites are handled next.
            if (asset as Texture2D)
            {
                Texture2D tempTexture = (Texture2D)asset;
                 // Wraps the whole texture in a new sprite with a centered pivot; because the
                 // result is cached below, later requests for the same name skip this step.
                 sprite = Sprite.Create(tempTexture, new Rect(0, 0, tempTexture.width, tempTexture.height), new Vector2(0.5f, 0.5f));
                 sprite.name = tempTexture.name;
            }
            else if (asset as Sprite)
            {
                sprite = (Sprite)asset;
            }
            if (sprite!= null)
            {
                loadContent.Node.sprite = sprite;
                loadContent.Node.SetNativeSize();
                // Double carries the scale requested by LoadImage; every call in this panel passes
                // Vector3.one.
                loadContent.Node.transform.localScale = loadContent.Double;
                // Two requests for the same name can both miss the cache before either finishes;
                // this check keeps the second completion from adding a duplicate key, which would
                // throw.
                if (!Global.Instance.LoadedImage.ContainsKey(loadContent.Name))
                {
                    Global.Instance.LoadedImage.Add(loadContent.Name,sprite);
                }
            }
            else
            {
                Debug.LogError("GetToolPanel tempSprite is null");
            }
        }
        /// <summary>
        /// 资源加载失败回调
        /// </summary>
        /// <param name="assetName"></param>
        /// <param name="status"></param>
        /// <param name="errorMessage"></param>
        /// <param name="userData"></param>
        private void OnLoadFailed(string assetName, LoadResourceStatus status, string errorMessage, System.Object userData)
        {
            // Nothing is cached on failure, so the next LoadImage for this name requests the asset
            // again; the Image keeps whatever sprite it had.
            Debug.Log("加载失败+"+assetName);
        }
        #endregion
        #region#回调函数
        /// <summary>
        /// The sound plays and the main panel opens before this form closes.
        /// </summary>
        private void OnClickCloseBtn()
        {
            
            Game.PlaySound("UI", Sound.Close);
            GameEntry.UI.OpenUIForm(AssetUtility.GetUIFormAsset("OpenGamePanel"), Constant.UIGroupNames.DefaultGroup, true);
            // Closing runs OnClose, which destroys the rows and fires the refresh event.
            Close(true);
        }
        /// <summary>
        /// 刷新成就界面
        /// </summary>
        private void Refresh()
        {
            //拿到玩家已经有的成就字典表
            Dictionary<int, bool>  achievementDictionary = Global.Instance.GetAchievementList();
            //获取成就表格
            IDataTable<TBAchievement> dataTable = GameEntry.DataTable.GetDataTable<TBAchievement>();
            // The full table is needed for the second pass, which shows achievements the player
            // has no entry for.
            TBAchievement[] tbArray = dataTable.GetAllDataRows();
            // First pass: entries with a false value are instantiated first, so claimable rows sit
            // at the top of the content.
            foreach (KeyValuePair<int, bool> pair in achievementDictionary)
            {
                //如果玩家成未完成，将该成就放在队列下方显示
                if (!pair.Value)
                {
                    //实例化成就条目
                    GameObject itemObject = UnityEngine.Object.Instantiate(Item,ItemContent.transform);
                    //成就头像
                    Image icon = itemObject.transform.Find("HeadBg/Image").GetComponent<Image>();
                    //成就完成符号（可以控制对号版）
                    GameObject sign = itemObject.transform.Find("HeadBg/Sign").gameObject;
                    //上文本
                    Text top = itemObject.transform.Find("Dec/DecTopBg/Text").GetComponent<Text>();
                    //下文本
                    Text buttom = itemObject.transform.Find("Dec/DecButtomBg/Text").GetComponent<Text>();
                    //完成按钮
                    Button btn = itemObject.transform.Find("Button").GetComponent<Button>();
                    //完成按钮Icon
                    Image btnImage = itemObject.transform.Find("Button").GetComponent<Image>();
                    //完成按钮首图
                    Image lockImage = itemObject.transform.Find("Dec/DecTopBg/Image").GetComponent<Image>();
                    // Only rows from this pass get an enabled button; both later passes disable
                    // it.
                    btn.enabled = true;
                    itemObject.SetActive(true);
                    AchievementData ad = new AchievementData();
                    ad.ItemEntity = itemObject;
                    ad.Icon = icon;
                    ad.Sign = sign;
                    ad.DecTop = top;
                    ad.DecButtom = buttom;
                    ad.GetButton = btn;
                    ad.ButtonIcon = btnImage;
                    ad.ID = pair.Key;
                    ad.LockImage = lockImage;
                    
                    // The marker and the button images (ids 4 and 2) mark the row as ready to
                    // claim.
                    sign.SetActive(true);
                    LoadButtonImage(4, ad.LockImage);
                    //绑定按钮Icon
                    LoadButtonImage(2, ad.ButtonIcon);
                    
                    //根据模型ID加载成就Icon
                    var achievement = dataTable.GetDataRow(pair.Key);
                    // Every key in the player's dictionary needs a row in the table, since the row
                    // is used here without a null check.
                    string iconString = achievement.Icon;
                    string loadPath = "Public/" + iconString;
                    LoadImage(ad.Icon,loadPath,iconString,Vector3.one);
                    ad.DecButtom.text = achievement.Name;
                    // Claimable and claimed rows share the "已解锁" prefix; locked rows from the
                    // second pass use "解锁" instead.
                    ad.DecTop.text = "已解锁"+achievement.Describe;
                    
                    // achievement and ad are declared inside the loop body, so each listener
                    // captures its own row and its own table entry.
                    ad.GetButton.onClick.AddListener(() =>
                    {
                        OnClickItemButton(achievement, ad);
                    });
                    _achivevments.Add(ad);
                }
                
            }
           

            // Second pass: table rows whose Id is missing from the player's dictionary become
            // locked rows, listed between the claimable and the claimed ones.
            for (int i = 0; i < tbArray.Length; i++)
            {
                //遍历总的表格
                //如果玩家没有这个成就字典
                if (!achievementDictionary.ContainsKey(tbArray[i].Id))
                {
                    
                    //实例化成就条目
                    GameObject itemObject = UnityEngine.Object.Instantiate(Item,ItemContent.transform);
                    //成就头像
                    Image icon = itemObject.transform.Find("HeadBg/Image").GetComponent<Image>();
                    //成就完成符号（可以控制对号版）
                    GameObject sign = itemObject.transform.Find("HeadBg/Sign").gameObject;
                    //上文本
                    Text top = itemObject.transform.Find("Dec/DecTopBg/Text").GetComponent<Text>();
                    //下文本
                    Text buttom = itemObject.transform.Find("Dec/DecButtomBg/Text").GetComponent<Text>();
                    //完成按钮
                    Button btn = itemObject.transform.Find("Button").GetComponent<Button>();
                    //完成按钮Icon
                    Image btnImage = itemObject.transform.Find("Button").GetComponent<Image>();
                    //完成按钮首图
                    Image lockImage = itemObject.transform.Find("Dec/DecTopBg/Image").GetComponent<Image>();
                    // The button is disabled, no listener is added, the marker is hidden and lock
                    // images (ids 5 and 1) are used, so a locked row cannot be claimed.
                    btn.enabled = false;
                    itemObject.SetActive(true);
                    AchievementData ad = new AchievementData();
                    ad.ItemEntity = itemObject;
                    ad.Icon = icon;
                    ad.Sign = sign;
                    ad.DecTop = top;
                    ad.DecButtom = buttom;
                    ad.GetButton = btn;
                    ad.ButtonIcon = btnImage;
                    ad.ID = tbArray[i].Id;
                    ad.LockImage = lockImage;
                    sign.SetActive(false);
                    //玩家成就字典中没有，并且不能直接达成的字典，显示完成按钮不可用
                    ad.DecButtom.text = tbArray[i].Name;
                    ad.DecTop.text = "解锁"+tbArray[i].Describe;
                    
                    //根据模型ID加载成就Icon
                    string iconString = tbArray[i].Icon;
                    string loadPath = "Public/" + iconString;
                    LoadImage(ad.Icon,loadPath,iconString,Vector3.one);
                    LoadButtonImage(5, ad.LockImage);
                    //绑定按钮Icon
                    LoadButtonImage(1, ad.ButtonIcon);
                    _achivevments.Add(ad);
                }
            }
            //遍历玩家成就字典，如果字典中这个字典是玩家直接达成的，表示的是描述和图片和完成
            //按钮
            foreach (KeyValuePair<int, bool> pair in achievementDictionary)
            {
               
                // Third pass: entries with a true value have already been claimed and are added
                // last, at the bottom of the list.
                if (pair.Value)
                {
                    //实例化成就条目
                    GameObject itemObject = UnityEngine.Object.Instantiate(Item,ItemContent.transform);
                    //成就头像
                    Image icon = itemObject.transform.Find("HeadBg/Image").GetComponent<Image>();
                    //成就完成符号（可以控制对号版）
                    GameObject sign = itemObject.transform.Find("HeadBg/Sign").gameObject;
                    //上文本
                    Text top = itemObject.transform.Find("Dec/DecTopBg/Text").GetComponent<Text>();
                    //下文本
                    Text buttom = itemObject.transform.Find("Dec/DecButtomBg/Text").GetComponent<Text>();
                    //完成按钮
                    Button btn = itemObject.transform.Find("Button").GetComponent<Button>();
                    //完成按钮Icon
                    Image btnImage = itemObject.transform.Find("Button").GetComponent<Image>();
                    //完成按钮首图
                    Image lockImage = itemObject.transform.Find("Dec/DecTopBg/Image").GetComponent<Image>();
                    // The button is disabled and images 4 and 3 are used, matching what
                    // OnClickItemButton sets after a claim.
                    btn.enabled = false;
                    itemObject.SetActive(true);
                    AchievementData ad = new AchievementData();
                    ad.ItemEntity = itemObject;
                    ad.Icon = icon;
                    ad.Sign = sign;
                    ad.DecTop = top;
                    ad.DecButtom = buttom;
                    ad.GetButton = btn;
                    ad.ButtonIcon = btnImage;
                    ad.ID = pair.Key;
                    ad.LockImage = lockImage;
                    sign.SetActive(false);
                    LoadButtonImage(4, ad.LockImage);
                    //绑定按钮Icon
                    LoadButtonImage(3, ad.ButtonIcon);
                    //根据模型ID加载成就Icon
                    var achievement = dataTable.GetDataRow(pair.Key);
                    
                    string iconString = achievement.Icon;
                    string loadPath = "Public/" + iconString;
                    LoadImage(ad.Icon,loadPath,iconString,Vector3.one);
                    ad.DecButtom.text = achievement.Name;
                    ad.DecTop.text = "已解锁"+achievement.Describe;
                    
                    _achivevments.Add(ad);
                }
            }
        }
        /// <summary>
        /// 清除生成的Entity
        /// </summary>
        private void CleanEntity()
        {
            // Destroying every row and clearing the list keeps the next Refresh from adding a
            // second set beside the first.
            if (_achivevments!=null)
            {
                for (int i = 0; i < _achivevments.Count; i++)
                {
                    // A row object that Unity has already destroyed compares equal to null here
                    // and is skipped.
                    if (_achivevments[i].ItemEntity != null)
                    {
                        UnityEngine.Object.Destroy(_achivevments[i].ItemEntity);
                    }
                }
                _achivevments.Clear();
            }
        }
        /// <summary>
        /// 成就条目领取按钮点击事件
        /// </summary>
        private void OnClickItemButton(TBAchievement ach,AchievementData ad)
        {
            //处理奖励
            GetReward(ach);
            
            // The claim handler hides the marker and removes all button listeners so the row
            // cannot be claimed twice. It then moves the row to the last sibling position, placing
            // it after the other claimed rows at the bottom. The reward is granted before the
            // achievement is stored as true in Global.
            ad.Sign.SetActive(false);
            
            //处理点击后的逻辑
            ad.GetButton.onClick.RemoveAllListeners();
           
            //把该条目放到最后面的位置
            ad.ItemEntity.transform.SetAsLastSibling();
            //获得当前条目的ID
            Global.Instance.AddAchievementID(ach.Id, true);
            //Icon换图
            LoadButtonImage(3, ad.ButtonIcon);
            // These images and texts make the row match the rows built in the third pass of
            // Refresh.
            LoadButtonImage(4, ad.LockImage);
            ad.DecButtom.text = ach.Name;
            ad.DecTop.text = "已解锁"+ach.Describe;
            // The button stays visible but no longer responds, just like the buttons on rows built
            // as already claimed.
            ad.GetButton.enabled = false;
            //领取成就事件
            MelneTec.AdManager.Instance.SendGetAchievement(ach.Id);
            Game.PlaySound("UI", Sound.Achievemtn);
        }
        #endregion
        #region#私有函数
        /// <summary>
        /// 领取成就后的奖励，默认通过解锁不会获得新地图
        /// </summary>
        /// <param name="ach"></param>
        private void GetReward(TBAchievement ach)
        {
            // TempType is matched against fixed strings in turn, and the first match returns; any
            // other value grants nothing.
            if (ach.TempType=="装备")
            {
                 // RewardID must be a plain integer string, because int.Parse throws on anything
                 // else.
                 Global.Instance.AddEquipID(int.Parse(ach.RewardID));
                 return;
            }
            if (ach.TempType=="武器")
            {
                Global.Instance.AddWeaponID(int.Parse(ach.RewardID));
                return;
            }
            if (ach.TempType=="新地图")
            {
                // RewardID must have the form "x|y": the first number goes to
                // AddSceneDifficulities as its first argument and the second as its second; fewer
                // than two parts throws.
                var temp = ach.RewardID.Split('|');
                Global.Instance.AddSceneDifficulities(int.Parse(temp[0]),int.Parse(temp[1]));
                return;
            }
            if (ach.TempType=="角色")
            {
                Global.Instance.AddRole(int.Parse(ach.RewardID), false);
                return;
            }
            if (ach.TempType=="金币")
            {
                // The counter animates before the stored gold changes, so both ends are read from
                // the old total; e.g. with 100 gold and RewardNum 50, the text counts from 100 to
                // 150 over 0.3 seconds.
                TextEffect(GoldText, Global.Instance.GetPlayerGold,
                    Global.Instance.GetPlayerGold + ach.RewardNum, 0.3f);
                
                // The stored total is updated at once, while the text catches up over the tween.
                Global.Instance.GetPlayerGold += ach.RewardNum;
                return;
            }
        }
        //加载按钮Icon
        private void LoadButtonImage(int id, Image image)
        {
            // Maps a small id to a fixed sprite under "OpenGamePanel/": 1 achievement_unfinish, 2
            // achievement_btnget, 3 achievement_finish, 4 achievement_unlock, 5 achievement_lock;
            // any other id leaves the image unchanged.
            if (id==1)
            {
                string iconString = "achievement_unfinish";
                string  loadPath =  "OpenGamePanel/" + iconString;
                LoadImage(image,loadPath,iconString,Vector3.one);
                return;
            }

            if (id==2)
            {
                string iconString = "achievement_btnget";
                string  loadPath =  "OpenGamePanel/" + iconString;
                LoadImage(image,loadPath,iconString,Vector3.one);
                return;
            }

            if (id==3)
            {
                string iconString = "achievement_finish";
                string  loadPath =  "OpenGamePanel/" + iconString;
                LoadImage(image,loadPath,iconString,Vector3.one);
                return;
            }

            if (id == 4)
            {
                string iconString = "achievement_unlock";
                string  loadPath =  "OpenGamePanel/" + iconString;
                LoadImage(image,loadPath,iconString,Vector3.one);
                return;
            }

            if (id==5)
            {
                string iconString = "achievement_lock";
                string  loadPath =  "OpenGamePanel/" + iconString;
                LoadImage(image,loadPath,iconString,Vector3.one);
                return;
            }
        }
        /// <summary>
        /// 数字变化动画
        /// </summary>
        /// <param name="coinText"></param>
        /// <param name="startValue"></param>
        /// <param name="endValue"></param>
        /// <param name="spaceTime"></param>
        private void TextEffect(Text coinText, int startValue, int endValue, float spaceTime)
        {
            // Tweens a float from startValue to endValue and writes every intermediate value into
            // the text through the setter.
            DOTween.To(value =>
            {
                // Floor keeps the shown value whole; e.g. an intermediate value of 127.6 is
                // displayed as "127".
                coinText.text = Mathf.Floor(value).ToString();
            }, startValue, endValue, spaceTime);
        }
        
        /// <summary>
        /// 资源抽象化，可以加载各种资源用
        /// </summary>
        /// <param name="node"></param>
        /// <param name="loadPath"></param>
        /// <param name="resourceName"></param>
        private void LoadImage(Image node, string loadPath, string resourceName, Vector3 iconScale)
        {
            // The cache is keyed by resourceName only, so two paths that end in the same name
            // share one sprite.
            Dictionary<string, Sprite> loadedImage = Global.Instance.LoadedImage;
            if (loadedImage.ContainsKey(resourceName))
            {
                // On a cache hit the sprite, native size and scale are applied at once, with no
                // load request.
                loadedImage.TryGetValue(resourceName, out var sprite);
                node.sprite = sprite;
                node.SetNativeSize();
                node.transform.localScale = iconScale;
            }
            else
            {
                // On a miss, the target Image, cache key and scale travel to OnLoadSuccess as
                // userData, because the shared callbacks have no other way to tell requests apart.
                LoadContent loadContent = new LoadContent();
                loadContent.Node = node;
                loadContent.Name = resourceName;
                loadContent.Double = iconScale;
                // The request is asynchronous; until it succeeds the Image keeps its prefab
                // sprite, and on failure it keeps it for good.
                GameEntry.Resource.LoadAsset(AssetUtility.GetUIAtlas(loadPath), _loadAssetCallbacks,loadContent);
            }
         
        }
        
        #endregion
    }
}
