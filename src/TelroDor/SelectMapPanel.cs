/*
 * Builds a list of selectable maps from the player's scene-to-unlock-count table, lets the player
 * pick one map and step through its difficulty levels, then hands the choice to the running Game
 * and starts the battle. OnOpen instantiates one item per map, fills its icon and texts from the
 * stage table, and clicks the first item so that one map is selected. OnclickItemBtn, the arrow
 * handlers and OnClickEnterBtn share _mapID, _diffID and _unlockCount. The LoadInfor coroutine
 * later copies _mapID and _diffID into the Game. OnClose destroys the items, so each opening
 * starts from an empty list.
 */
using DG.Tweening;
using GameFramework.DataTable;
using GameFramework.Resource;
using MelneTec;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TelroDor
{
    public class SelectMapPanel : UGuiForm
    {
        /// <summary>
        /// 地图选择界面
        /// </summary>
        public Button LeftBtn;
        public Button RightBtn;
        public Button CloseBtn;
        public Button EnterBtn;
        public GameObject Item;
        public GameObject Content;
        public Image NowDiff;
        /// <summary>
        /// Maps a difficulty index to the image whose sprite is copied into NowDiff. OnInit fills
        /// it with keys 0 and 1 from Image1 and Image2, and the arrow handlers index it directly
        /// with _diffID.
        /// </summary>
        public Dictionary<int, Image> Difficulities;
        public Image Image1;
        public Image Image2;
        public Text GoldText;

        /// <summary>
        /// One instantiated list entry. It holds its UI parts, its position in the list (Idex), the
        /// stage-table row ID (SceneID) and the highest difficulty index the player may step to on
        /// this map (UnlockCount).
        /// </summary>
        class SelectMap
        {
            public int Idex;
            public GameObject ItemEntity;
            public GameObject Bg1;
            public GameObject Bg2;
            public Image MapIcon;
            public Text Decr;
            public Text MapName;
            public int UnlockCount;
            public int SceneID;
        }

        /// <summary>
        /// Scene ID of the selected entry. OnOpen resets it to 0, and OnclickItemBtn uses it both
        /// to ignore a repeated click and to find the entry to deselect.
        /// </summary>
        private int _mapID; //给定一个选中的地图ID       
        /// <summary>
        /// Current difficulty index: reset to 0 whenever a new map is selected and changed only by
        /// the arrow buttons.
        /// </summary>
        private int _diffID;  //给定一个难度
        /// <summary>
        /// Copied from the selected map's UnlockCount; the right arrow hides once _diffID equals
        /// it.
        /// </summary>
        private int _unlockCount; //至少解锁多少难度
        private List<SelectMap> _selectMaps;
        private Game _game;        
        /// <summary>
        /// Shared success and failure callbacks for every asynchronous icon load; the per-call
        /// target Image and scale travel in the LoadContent user data.
        /// </summary>
        private LoadAssetCallbacks _loadAssetCallbacks;


        protected override void OnInit(object userData)
        {
            base.OnInit(userData);
            _selectMaps = new List<SelectMap>();
            Difficulities = new Dictionary<int, Image>();
            _loadAssetCallbacks = new LoadAssetCallbacks(OnLoadSuccess, OnLoadFailed);  
            // Button listeners are added here, once per OnInit call, while each list item's
            // listener is added to a fresh clone in OnOpen.
            CloseBtn.onClick.AddListener(OnClickCloseBtn);
            EnterBtn.onClick.AddListener(OnClickEnterBtn);
            LeftBtn.onClick.AddListener(OnClickLeftBtn);
            RightBtn.onClick.AddListener(OnClickRightBtn);
            Difficulities.Add(0, Image1);
            Difficulities.Add(1, Image2);
        }

        /// <summary>
        /// True only while OnOpen triggers the first item's click itself, so that the programmatic
        /// selection plays no click sound; OnclickItemBtn clears it.
        /// </summary>
        private bool isDefault = false;

        /// <summary>
        /// Cooldown state per button: a click disables its button and sets the flag, and OnUpdate
        /// re-enables the button after more than 0.2 seconds.
        /// </summary>
        private float _enterBtnTime = 0f;
        private bool _onEnterBtn = false;

        private float _closeBtnTime = 0f;
        private bool _onCloseBtn = false;
        protected override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            // Reset here because the Enter and Close handlers disable their buttons and close the
            // form in the same call, so the buttons would otherwise still be disabled on the next
            // opening.
            _enterBtnTime = 0f;
            _onEnterBtn = false;
            EnterBtn.enabled = true;

            _closeBtnTime = 0f;
            _onCloseBtn = false;
            CloseBtn.enabled = true;


            IDataTable<TBStageBase> _stages = GameEntry.DataTable.GetDataTable<TBStageBase>();
            // Each key is a stage-table row ID and each value is that map's highest reachable
            // difficulty index; the list follows this dictionary's enumeration order.
            Dictionary<int, int> sceneDifficulities = Global.Instance.GetSceneDifficulities();
            // The direct cast throws InvalidCastException if the current procedure is not
            // ProcedureMain. The Game it returns is where LoadInfor later writes the choice.
            ProcedureMain procedureMain = (ProcedureMain)GameEntry.Procedure.CurrentProcedure;
            _game = procedureMain.GetGame();
            int index = 0;
            _mapID = 0;
            GoldText.text = Global.Instance.GetPlayerGold.ToString();
            foreach (KeyValuePair<int, int> mapInfo in sceneDifficulities)
            {                
                // Each clone is parented under Content. Its child paths must match the template,
                // or Find returns null and the following .gameObject or GetComponent call throws.
                GameObject ItemEntity = GameObject.Instantiate(Item, Content.transform);
                GameObject Bg1 = ItemEntity.transform.Find("bg1").gameObject;
                GameObject Bg2 = ItemEntity.transform.Find("bg2").gameObject;
                Image MapIcon = ItemEntity.transform.Find("HeadPhoto/RolPhoto").GetComponent<Image>();
                Text Name = ItemEntity.transform.Find("Describe").GetComponent<Text>();
                Text Desc = ItemEntity.transform.Find("Describe/Text").GetComponent<Text>();
                ItemEntity.SetActive(true);
                SelectMap map = new SelectMap();
                map.Idex = index;
                map.ItemEntity = ItemEntity;
                map.Bg1 = Bg1;              
                map.Bg2 = Bg2;
                map.MapIcon = MapIcon;
                map.MapName = Name;
                map.Decr = Desc;
                map.UnlockCount = mapInfo.Value;
                map.SceneID = mapInfo.Key;
                // map is declared inside the loop, so each closure captures its own entry rather
                // than the last one.
                map.ItemEntity.GetComponent<Button>().onClick.AddListener(delegate ()
                {
                    OnclickItemBtn(map);
                });
                _selectMaps.Add(map);
                index++;
            }
            //设置地图的图标和信息
            for (int i = 0; i < _selectMaps.Count; i++)
            {
                // Second pass: the stage row with the same ID as the entry supplies the icon name,
                // title and description. With icon "Forest", the path becomes "Public/Forest"
                // before AssetUtility turns it into an atlas asset name.
                TBStageBase tbStage = _stages.GetDataRow(_selectMaps[i].SceneID);
                string loadPath = "Public/" + tbStage.Icon;
                LoadImage(_selectMaps[i].MapIcon, loadPath, tbStage.Icon, new Vector3(1f,1f,1f));
                _selectMaps[i].MapName.text = tbStage.Name;
                _selectMaps[i].Decr.text = tbStage.Desc;
            }
            // Invoking the first entry's click runs the normal selection path without a sound.
            // This throws ArgumentOutOfRangeException when the table had no maps.
            isDefault = true;
            _selectMaps[0].ItemEntity.GetComponent<Button>().onClick.Invoke();         
        }

        protected override void OnUpdate(float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(elapseSeconds, realElapseSeconds);           
            if (_onEnterBtn)
            {
                // Time.deltaTime is scaled frame time: at 60 frames per second the 0.2-second
                // threshold is passed after about 13 frames, and with Time.timeScale at 0 the
                // timer does not advance.
                _enterBtnTime += Time.deltaTime;
                if (_enterBtnTime > 0.2f)
                {
                    _enterBtnTime = 0f;
                    _onEnterBtn = false;
                    EnterBtn.enabled = true;
                }
            }

            if (_onCloseBtn)
            {
                _closeBtnTime += Time.deltaTime;
                if (_closeBtnTime > 0.2f)
                {
                    _closeBtnTime = 0f;
                    _onCloseBtn = false;
                    CloseBtn.enabled = true;
                }
            }
        }

        protected override void OnClose(bool isShutdown, object userData)
        {
            base.OnClose(isShutdown, userData);
            // Destroying the clones here pairs with OnOpen creating them, so reopening the form
            // does not duplicate entries.
            CleanEntity();
        }

        private void OnLoadSuccess(string assetName, object asset, float duration, object userData)
        {
            // A direct cast: null passes through and is caught below, but any other user-data type
            // throws.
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
            // Uses UnityEngine.Object's bool conversion, which is true for a live, non-null
            // Texture2D. A texture is wrapped in a sprite covering the whole image with a centred
            // pivot, while a Sprite asset is used as it is.
            if (asset as Texture2D)
            {
                Texture2D tex = (Texture2D)asset;
                tempSprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                tempSprite.name = tex.name;
            }
            else if (asset as Sprite)
            {
                tempSprite = (Sprite)asset;
            }
            if (tempSprite != null)
            {
                // SetNativeSize runs before the stored scale is applied, so the scale multiplies
                // the sprite's pixel size.
                content.Node.sprite = tempSprite;
                content.Node.SetNativeSize();
                content.Node.transform.localScale = content.Double;
            }
            else
            {
                Debug.LogError("GetToolPanel tempSprite is null");
            }
        }

        private void OnLoadFailed(string assetName,
           LoadResourceStatus status, string errorMessage, object userData)
        {
            Debug.Log("加载失败+" + assetName);
        }

        /// <summary>
        /// Destroys each entry's GameObject and empties the list; entries whose object Unity
        /// already destroyed compare equal to null and are skipped.
        /// </summary>
        private void CleanEntity()
        {
            if (_selectMaps != null)
            {
                for (int i = 0; i < _selectMaps.Count; i++)
                {
                    if (_selectMaps[i].ItemEntity != null)
                    {
                        GameObject.Destroy(_selectMaps[i].ItemEntity);
                    }
                }
                _selectMaps.Clear();
            }
        }
       
        private void OnClickCloseBtn()
        {
            // Disabled until OnUpdate re-enables it, so repeated clicks within the 0.2-second
            // cooldown are ignored.
            _onCloseBtn = true;
            CloseBtn.enabled = false;
            Game.PlaySound("UI", Sound.Close, false);
            //返回开启界面
            GameEntry.UI.OpenUIForm(AssetUtility.GetUIFormAsset("OpenGamePanel"), Constant.UIGroupNames.DefaultGroup, true);
            Close(true);
        }

        private void OnClickEnterBtn()
        {
            _onEnterBtn = true;
            EnterBtn.enabled = false;
            Game.PlaySound("UI", 5, false);
            GameEntry.UI.OpenUIForm(AssetUtility.GetUIFormAsset("UILoading"), Constant.UIGroupNames.TopGroup, true);           
            // The loading form is opened first so it is up during the coroutine's wait; the
            // hand-off to the Game happens in LoadInfor.
            StartCoroutine(LoadInfor());
        }
        
        private void OnClickLeftBtn()
        {
            Game.PlaySound("UI", 5, false);
            // The index stays at or above 0 because this button is hidden whenever _diffID reaches
            // 0.
            _diffID--;
            NowDiff.sprite = Difficulities[_diffID].sprite;
            NowDiff.SetNativeSize();

            // Worked case with UnlockCount 1: selecting the map gives index 0 with only the right
            // arrow shown. Right moves to 1 and hides itself, and Left returns to 0 and hides
            // itself.
            if (_diffID == 0)
            {
                LeftBtn.gameObject.SetActive(false);
                RightBtn.gameObject.SetActive(true);
            }else
            {
                LeftBtn.gameObject.SetActive(true);
                RightBtn.gameObject.SetActive(true);
            }
        }

        private void OnClickRightBtn()
        {
            Game.PlaySound("UI", 5, false);
            // Reaching _unlockCount hides this arrow, so clicks never move the index past the
            // selected map's UnlockCount.
            _diffID++;
            NowDiff.sprite = Difficulities[_diffID].sprite;
            NowDiff.SetNativeSize();
            if (_unlockCount == _diffID)
            {
                LeftBtn.gameObject.SetActive(true);
                RightBtn.gameObject.SetActive(false);
            }
            else
            {
                LeftBtn.gameObject.SetActive(true);
                RightBtn.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// 加载界面
        /// </summary>
        /// <returns></returns>
        IEnumerator LoadInfor()
        {
            //显示加载界面           
            yield return new WaitForSeconds(0.2f);
            //开启获取道具面板
            GameEntry.UI.OpenUIForm(AssetUtility.GetUIFormAsset("GetToolPanel"), Constant.UIGroupNames.TipGroup, true);
            //游戏主界面           
            GameEntry.UI.OpenUIForm(AssetUtility.GetUIFormAsset("UIMain"), Constant.UIGroupNames.DefaultGroup, true);
            //数据传输
            _game.SceneId = _mapID;
            // Both values are written before EnterBattleScene is called. _mapID is a stage-table
            // ID and _diffID is a difficulty index starting at 0.
            _game.HardIndex = _diffID;
            //进入战斗场景
            _game.EnterBattleScene();
            //暂时暂停
            _game.Pause();
            // Closing the form runs OnClose, which destroys the list entries.
            Close(true);
        }

        /// <summary>
        /// 点击地图介绍
        /// </summary>
        /// <param name="_selectMap"></param>
        private void OnclickItemBtn(SelectMap _selectMap)
        {
            // The click sound plays only for user clicks; the flag is cleared even when the click
            // repeats the current map.
            if (!isDefault)
            {
                Game.PlaySound("UI", 5, false);
            }
            isDefault = false;
            // Re-clicking the already selected map keeps its current difficulty index instead of
            // resetting it to 0.
            if (_mapID == _selectMap.SceneID)
            {
                return;
            }
            //把当前选中的解除
            for (int i = 0; i < _selectMaps.Count; i++)
            {
                // Deselects the previous entry by scene ID. If none matches, for example when
                // _mapID still holds OnOpen's 0 and no map uses that ID, nothing changes.
                if (_selectMaps[i].SceneID == _mapID)
                {                  
                    _selectMaps[i].Bg1.SetActive(true);
                    _selectMaps[i].Bg2.SetActive(false);
                    break;
                }
            }
            //给选中的设置
            _selectMap.Bg1.SetActive(false);
            _selectMap.Bg2.SetActive(true);
            _mapID = _selectMap.SceneID;
            // Every new selection starts at difficulty 0, so the left arrow is hidden here; the
            // right arrow appears only when the map allows a higher index.
            _diffID = 0;
            _unlockCount = _selectMap.UnlockCount;
            NowDiff.sprite = Difficulities[_diffID].sprite;
            NowDiff.SetNativeSize();
            if (_selectMap.UnlockCount > 0)
            {
                //往右靠边
                LeftBtn.gameObject.SetActive(false);
                RightBtn.gameObject.SetActive(true);
            }else
            {
                LeftBtn.gameObject.SetActive(false);
                RightBtn.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Reuses a sprite from the shared Global cache keyed by resourceName when one is present,
        /// applying only the scale; the cached path keeps the Image's current size because
        /// SetNativeSize is not called. Otherwise it starts an asynchronous load whose LoadContent
        /// carries the target Image and scale to OnLoadSuccess.
        /// </summary>
        private void LoadImage(Image node, string loadPath, string resourceName, Vector3 iconScale, bool IsHave = true)
        {
            Dictionary<string, Sprite> loadedImages = Global.Instance.LoadedImage;
            if (loadedImages.ContainsKey(resourceName))
            {
                Sprite sprite;
                loadedImages.TryGetValue(resourceName, out sprite);
                node.sprite = sprite;
                node.transform.localScale = iconScale;
                return;
            }
            LoadContent content = new LoadContent();
            content.Node = node;
            content.Double = iconScale;
            //文件路径 目录资源              
            GameEntry.Resource.LoadAsset(AssetUtility.GetUIAtlas(loadPath), _loadAssetCallbacks, content);
        }

    }
}
