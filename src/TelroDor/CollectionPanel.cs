/*
 * Shows a collection catalogue built from the TBCollect data table. Rows are read once at init,
 * grouped by Type 1, 2 then 3, and on every open turned into cloned list entries under Content. An
 * entry counts as owned when any id in its '|'-separated RequireTarget passes
 * Global.Instance.HasDropsID. Owned entries show their icon and the rest show a placeholder, and
 * the owned and total counts fill HaveCountText. Clicking an entry moves the highlight and fills
 * the detail area (Icon, Dec1, Dec2), and opening the panel selects the first entry. Icons come
 * from the shared Global.Instance.LoadedImage cache or load asynchronously, and closing destroys
 * the clones so the next open rebuilds them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using GameFramework;
using GameFramework.Event;
using UnityEngine.Serialization;
using DG.Tweening;
using UnityEngine;
using GameFramework.Resource;
using UnityEngine.UI;

namespace TelroDor
{
    public class CollectionPanel : UGuiForm
    {
        /// <summary>
        /// Per-entry state built by Refresh: the clone's parts, the table texts, the required ids
        /// and whether any of them is owned.
        /// </summary>
        private class CollectionData
        {
            /// <summary>
            /// Holds the entry's position in _collects; the default 1000 only matters for the
            /// placeholder made in OnOpen, which OnClickItemBtn compares with the first real index
            /// 0.
            /// </summary>
            public int Idex = 1000;   
            public GameObject ItemEntity;
            public Button ItemBtn; 
            public Image Icon;
            /// <summary>
            /// Ids parsed from RequireTarget; one owned id is enough to mark the entry owned.
            /// </summary>
            public List<int> Tid = new List<int>();
            public string Dec1;
            public string Dec2;
            public string IconName;
            public GameObject NoHaveEntity;
            public GameObject ChooseEntity;
            public bool IsHave;
            
        }

        //加载图片
        GameFramework.Resource.LoadAssetCallbacks _loadAssetCallbacks;
        /// <summary>
        /// Template cloned once per kept table row; each clone is explicitly activated in Refresh.
        /// </summary>
        public GameObject Item;
        public GameObject Content; 
        /// <summary>
        /// Detail-area image; OnLoadSuccess writes to it only when the loaded name matches the
        /// current selection.
        /// </summary>
        public Image Icon;
        public Text Dec1;
        public Text Dec2;
        public Button CloseBtn; 
        public GameObject MessageNohave;
        /// <summary>
        /// Shows owned over total, for example "5/12" when 5 of 12 kept rows are owned.
        /// </summary>
        public Text HaveCountText;
        
        
        
        
        //图像集合
        private List<CollectionData> _collections;
        //选中
        private CollectionData _chooseData;
        //图鉴表
        private List<TBCollect> _collects;
        
        /// <summary>
        /// Number of rows kept by RefreshList (types 1 to 3 only); it does not change after OnInit.
        /// </summary>
        private int AllCount = 0;
        /// <summary>
        /// Owned entries counted by the latest Refresh, which resets it to zero first.
        /// </summary>
        private int NowCount = 0;
        
        
        protected override void OnInit(object userData)
        {
            base.OnInit(userData);
            
            _loadAssetCallbacks = new GameFramework.Resource.LoadAssetCallbacks(OnLoadSuccess,OnLoadFailed);
            _collections=new List<CollectionData>();
            _collects=new List<TBCollect>();
            CloseBtn.onClick.AddListener(OnClickCloseBtn);
            
            // RefreshList runs only here, so _collects is built once per form instance and later
            // opens reuse it without rereading the table.
            RefreshList();
            
        }

        protected override void OnOpen(object userData)
        {
           base.OnOpen(userData);
           // Placeholder selection with no ChooseEntity and Idex 1000, so the first real click is
           // never treated as a repeat and has no previous highlight to clear.
           _chooseData=new CollectionData();
           Refresh();
           
           // Written after Refresh because NowCount is only known once every entry has been
           // checked.
           HaveCountText.text = NowCount.ToString()+"/"+AllCount.ToString();
        }

        protected override void OnUpdate(float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(elapseSeconds, realElapseSeconds);
            
        }

        protected override void OnClose(bool isShutdown, object userData)
        {
            base.OnClose(isShutdown, userData);
            // Destroys this open's clones so the next OnOpen does not append a second set.
            CleanEntity();
            
        }
        
        //图片加载成功
        private void OnLoadSuccess(string assetName, object asset, float duration, object userData)
        {
            // The direct cast throws InvalidCastException for any other userData type; LoadImage,
            // the only caller of LoadAsset here, always passes a LoadContent.
            LoadContent data = (LoadContent)userData;

            if (data == null)
            {
                Debug.LogError("GetToolPanel LoadContent is null ");
                return;
            }

            if (data.Node == null)
            {
                Debug.LogError("GetToolPanel LoadContent Node is null");
                return;
            }


            Sprite tempSprite = null;


            // UnityEngine.Object's bool conversion makes this true only for a live Texture2D,
            // which is wrapped in a sprite covering its full size with a centred pivot.
            if (asset as Texture2D)
            {
                var texture = (Texture2D)asset;
                tempSprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                tempSprite.name = texture.name;
            }
            else if (asset as Sprite)
            {
                tempSprite = (Sprite)asset;
            }


            if (tempSprite != null)
            {
                // A detail icon that arrives after another entry was chosen is only cached.
                if (data.Node != Icon || data.Name == _chooseData.IconName)
                {
                    // SetNativeSize sizes the Image to the sprite's pixels, then the LoadContent
                    // scale is applied (0.8 for list icons, 1 for the detail icon).
                    data.Node.sprite = tempSprite;
                    data.Node.SetNativeSize();
                    data.Node.transform.localScale = data.Double;
                }

                // The first sprite stored under a name stays; a later load of the same name is
                // still shown but not cached.
                if (!Global.Instance.LoadedImage.ContainsKey(data.Name))
                {
                    Global.Instance.LoadedImage.Add(data.Name, tempSprite);
                }
            }else
            {
                Debug.LogError("GetToolPanel tempSprite is null");
            }
        }

        //图片加载失败
        private void OnLoadFailed(string assetName, LoadResourceStatus status, string errorMessage, object userData)
        {
            // A failed load is only logged, so the Image keeps whatever sprite it had.
            Debug.Log("加载失败+"+assetName);
        }
        
        
        //清理物体
        private void CleanEntity()
        {
            if (_collections != null)
            {
                for (int i = 0; i < _collections.Count; i++)
                {
                    if (_collections[i].ItemEntity != null)
                    {
                        Destroy(_collections[i].ItemEntity);
                    }
                }
                // Clearing also drops the entries that the destroyed buttons' listeners captured.
                _collections.Clear();
            }
        }
        //刷新页面
        private void Refresh()
        {
            NowCount = 0;
            //生成物体
            for (int i = 0; i < _collects.Count; i++)
            {
                // One clone per row of _collects, in the type order set by RefreshList.
                GameObject entity = Instantiate(Item, Content.transform);
                
                Button btn=entity.GetComponent<Button>();
                // Transform.Find looks for direct children named Icon, Image and Choose; if one is
                // missing, Find returns null and the following access throws.
                Image tempIcon=entity.transform.Find("Icon").GetComponent<Image>();
                GameObject noHaveEntity = entity.transform.Find("Image").gameObject;
                GameObject chooseEntity = entity.transform.Find("Choose").gameObject;
                entity.SetActive(true);
                
                
                CollectionData collectionData=new CollectionData();
                collectionData.ItemEntity=entity;
                collectionData.ItemBtn=btn;
                collectionData.Icon=tempIcon;
                collectionData.NoHaveEntity = noHaveEntity;
                collectionData.ChooseEntity = chooseEntity;
                // RequireTarget is split on '|', so "3001|3002" gives Tid [3001, 3002]; a piece
                // that is not an integer makes int.Parse throw.
                string[] TID = _collects[i].RequireTarget.Split('|');
                for (int j = 0; j < TID.Length; j++)
                {
                    collectionData.Tid.Add(int.Parse(TID[j]));
                }
                collectionData.Dec1 = _collects[i].Name;
                collectionData.Dec2 = _collects[i].Describe;
                collectionData.IconName = _collects[i].Icon;
                collectionData.Idex = i;
                // Every highlight starts off; the first-entry click after the loop turns one on.
                collectionData.ChooseEntity.SetActive(false);
                bool isHave = false;
                // Stops at the first owned id.
                for (int j = 0; j < collectionData.Tid.Count; j++)
                {
                    if (Global.Instance.HasDropsID(collectionData.Tid[j]))
                    {
                        isHave = true;
                        break;
                    }
                }
                collectionData.IsHave = isHave;
                if (isHave)
                {
                    NowCount++;
                    collectionData.Icon.gameObject.SetActive(true);
                    collectionData.NoHaveEntity.SetActive(false);
                    string iconName = collectionData.IconName;
                    string loadPath = "Public/" + iconName;
                    // The icon name serves both as the cache key and, after "Public/", as the load
                    // path.
                    LoadImage(collectionData.Icon, loadPath ,iconName, new Vector3(0.8f,0.8f,0.8f));
                }
                else
                {
                    // Unowned entries start no load and show the placeholder child instead.
                    collectionData.Icon.gameObject.SetActive(false);
                    collectionData.NoHaveEntity.SetActive(true);
                }
                
                
                
                // collectionData is declared inside the loop, so each listener captures its own
                // entry.
                collectionData.ItemBtn.onClick.AddListener(()=>
                {
                    OnClickItemBtn(collectionData);     
                });
                
                
                
                
                
                
                
                
                _collections.Add(collectionData);
            }
            // Simulates a click on the first entry to select it and fill the detail area, which
            // needs _collects to hold at least one row.
            _collections[0].ItemBtn.onClick.Invoke();
        }

        //刷新列表
        private void RefreshList()
        {
            TBCollect[] collects = GameEntry.DataTable.GetDataTable<TBCollect>().GetAllDataRows();

            List<TBCollect> collects1 = new List<TBCollect>();
            List<TBCollect> collects2 = new List<TBCollect>();
            List<TBCollect> collects3 = new List<TBCollect>();
            // Rows are split by Type with table order kept inside each type; rows of any other
            // Type are dropped.
            for (int i = 0; i < collects.Length; i++)
            {
                if (collects[i].Type == 1)
                {
                    collects1.Add(collects[i]);
                }else if (collects[i].Type == 2)
                {
                    collects2.Add(collects[i]);
                }else if (collects[i].Type == 3)
                {
                    collects3.Add(collects[i]);
                }
            }

            // Appending the three lists gives the display order, e.g. types [2, 1, 3, 1, 4] become
            // [1, 1, 2, 3].
            for (int i = 0; i < collects1.Count; i++)
            {
                _collects.Add(collects1[i]);
            }
            for (int i = 0; i < collects2.Count; i++)
            {
                _collects.Add(collects2[i]);
            }
            for (int i = 0; i < collects3.Count; i++)
            {
                _collects.Add(collects3[i]);
            }
            // AllCount counts only the kept rows, 4 in that example.
            AllCount = _collects.Count;
        }


        private void OnClickCloseBtn()
        {
            Game.PlaySound("UI",Sound.Close);
            // Opens OpenGamePanel in the default UI group before this form closes itself.
            GameEntry.UI.OpenUIForm(AssetUtility.GetUIFormAsset("OpenGamePanel"),
                Constant.UIGroupNames.DefaultGroup, true);
            Close(true);
        }

        private void OnClickItemBtn(CollectionData _collection)
        {
            // The click sound plays even when the early return below follows.
            Game.PlaySound("UI",5);
            // Clicking the already selected entry changes nothing and starts no new load.
            if (_chooseData.Idex == _collection.Idex) return;
            // Null only for the placeholder made in OnOpen.
            if (_chooseData.ChooseEntity!=null)
            {
                _chooseData.ChooseEntity.SetActive(false);
            }
            _collection.ChooseEntity.SetActive(true);
            _chooseData = _collection;
            RefreshMessage(_chooseData);
            
        }

        //刷新信息
        private void RefreshMessage(CollectionData _collection)
        {
            // Owned entries get the real icon at scale 1 and the table texts; unowned ones get the
            // MessageNohave block and fixed placeholder texts.
            if (_collection.IsHave)
            {
                MessageNohave.SetActive(false);
                Icon.gameObject.SetActive(true);
                string ICON = _collection.IconName;
                string loadPath = "Public/" + ICON;
                // Passing ICON as the resource name lets OnLoadSuccess compare a late result with
                // _chooseData.IconName.
                LoadImage(Icon, loadPath, ICON, new Vector3(1f,1f,1f));
                Dec1.text = _collection.Dec1;
                // Turns each literal backslash-n pair from the table into a line break, so a\nb
                // shows on two lines.
                Dec2.text = _collection.Dec2.Replace("\\n","\n");
            }
            else
            {
                MessageNohave.SetActive(true);
                Icon.gameObject.SetActive(false);
                Dec1.text = "尚未发现";
                Dec2.text = "？？？";
            }
        }


        
        
        /// <summary>
        /// 加载图片到  node   中
        /// </summary>
        /// <param name="node">加载点</param>
        /// <param name="loadPath">Assert路径</param>
        /// <param name="resourceName">名字</param>
        private void LoadImage(Image node, string loadPath,string resourceName,Vector3 iconScale)
        {
            var dict = Global.Instance.LoadedImage;

            // A cached sprite is applied at once with native size and the given scale; otherwise
            // the same values travel in LoadContent so OnLoadSuccess can do this later.
            if (dict.ContainsKey(resourceName))
            {

                dict.TryGetValue(resourceName, out var sprite);
                node.sprite = sprite;
                node.SetNativeSize();
                node.transform.localScale = iconScale;
            }
            else
            {

                LoadContent data = new LoadContent
                {
                    Node = node,
                    Name = resourceName,
                    Double = iconScale,
                    
                };
                // Two requests for one name before either finishes each start a load, and only the
                // first result is cached.
                GameEntry.Resource.LoadAsset(AssetUtility.GetUIAtlas(loadPath), _loadAssetCallbacks, data);
            }

        }


    }

}
