/*
 * Lists every character row from the character table as a selectable entry and shows whether the
 * player owns and has unlocked each one. The player can buy an owned-but-locked character or
 * continue with an unlocked one to map selection. OnOpen builds the entries in two passes: first
 * it instantiates and wires each clone, then it tints, masks and fills each one by ownership
 * state. OnClickBtn tracks the selection in RoleID and switches between the Enter and Buy buttons,
 * rebinding Buy to the clicked character's price, and OnClickBuyBtn spends gold and unlocks the
 * character. OnClickEnter writes RoleID into the running Game and opens SelectMapPanel, and
 * OnClose destroys the entries.
 */
using DG.Tweening;
using GameFramework.DataTable;
using GameFramework.Resource;
using MelneTec;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TelroDor
{
    /// <summary>
    /// 选择角色界面
    /// </summary>
    public class SelectRolePanel: UGuiForm
    {
        public GameObject Item;
        public GameObject ItemsContent;
        public Button EnterBtn;
        public Button CloseBtn;
        public Button BuyBtn;
        public Text BuyText;
        public Text GoldText;
        /// <summary>
        /// ID of the selected character. It is 0 after OnOpen resets it, until the first entry's
        /// click sets it, and it is the value OnClickEnter stores as the Game's PlayerId.
        /// </summary>
        public int RoleID;
        /// <summary>
        /// True only from OnOpen up to its programmatic click on the first entry, which then skips
        /// the click sound and the deselect loop.
        /// </summary>
        private bool isDefault = false;

        private LoadAssetCallbacks _loadAssetCallbacks;

        /// <summary>
        /// One character entry. Ishave is true when Global reports the character as owned, whether
        /// or not it is unlocked. Mask and UnlockDec show the locked and not-owned states.
        /// </summary>
        class SelectRole {
            public GameObject ItemEntity;
            public Button ItemBtn;
            public int RoleID;
            public Image RolePhoto;
            public Image WeaponPhoto;
            public Text Name;
            public Text Describe;
            public GameObject ChooseEntity;
            public GameObject Bg1;
            public GameObject Bg2;
            public GameObject Mask;
            public bool Ishave;
            public GameObject UnlockDec;
        }
        private List<SelectRole> _roles;

        protected override void OnInit(object userData)
        {
            base.OnInit(userData);
            _loadAssetCallbacks = new LoadAssetCallbacks(OnLoadSuccess, OnLoadFailed);
            CloseBtn.onClick.AddListener(OnclickClose);
            EnterBtn.onClick.AddListener(OnClickEnter);
            _roles = new List<SelectRole>();
        }

        /// <summary>
        /// Each button has a flag and a timer: a click disables the button, and OnUpdate re-enables
        /// it once more than 0.2 seconds have accumulated.
        /// </summary>
        private float _enterBtnTime = 0f;
        private bool _onEnterBtn = false;

        private float _closeBtnTime = 0f;
        private bool _onCloseBtn = false;

        private float _buyBtnTime = 0f;
        private bool _onBuyBtn = false;
        protected override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            // Reset because Enter and Close disable their buttons and close the form in the same
            // handler, so the buttons would otherwise stay disabled on the next opening.
            _enterBtnTime = 0f;
            _closeBtnTime = 0f;
            _buyBtnTime = 0f;
            _onEnterBtn = false;
            _onCloseBtn = false;
            _onBuyBtn = false;

            EnterBtn.enabled = true;
            CloseBtn.enabled = true;
            BuyBtn.enabled = true;
            IDataTable<TBCharacterBase> _chracters = GameEntry.DataTable.GetDataTable<TBCharacterBase>();
            IDataTable<TBWeaponBase> tBWeaponBases = GameEntry.DataTable.GetDataTable<TBWeaponBase>();
            Global.Instance.GetPlayerRole();
            GoldText.text = Global.Instance.GetPlayerGold.ToString();
            RoleID = 0;
            isDefault = true;
            // One entry per data-table row, in the order GetAllDataRows returns them.
            TBCharacterBase[] _allCharcaters = _chracters.GetAllDataRows();
            for (int i = 0; i < _allCharcaters.Length; i++)
            {
                // The clone's child paths must match the template; a missing child makes Find
                // return null and the next member access throw.
                GameObject ItemEntity = GameObject.Instantiate(Item, ItemsContent.transform);
                GameObject Bg1 = ItemEntity.transform.Find("Bg1").gameObject;
                GameObject Bg2 = ItemEntity.transform.Find("Bg2").gameObject;
                Image RolePhoto = ItemEntity.transform.Find("HeadPhoto/RolPhoto").GetComponent<Image>();
                Image WeaponPhoto = ItemEntity.transform.Find("HeadPhoto/Weapon").GetComponent<Image>();
                Text Name = ItemEntity.transform.Find("Describe").GetComponent<Text>();
                Text Describe = ItemEntity.transform.Find("Describe/Text").GetComponent<Text>();
                GameObject Mask = ItemEntity.transform.Find("Image").gameObject;
                Button Itembtn = ItemEntity.GetComponent<Button>();
                GameObject UnlockDec = ItemEntity.transform.Find("Image/Text").gameObject;
                ItemEntity.SetActive(true);
                Bg1.SetActive(true);
                Bg2.SetActive(false);
                SelectRole sr = new SelectRole();
                sr.ItemEntity = ItemEntity;
                sr.RoleID = _allCharcaters[i].Id;
                sr.RolePhoto = RolePhoto;
                sr.WeaponPhoto = WeaponPhoto;
                sr.Name = Name;
                sr.Describe = Describe;
                sr.ItemBtn = Itembtn;
                sr.Bg1 = Bg1;
                sr.Bg2 = Bg2;
                sr.Mask = Mask;
                sr.UnlockDec = UnlockDec;
                // sr is declared inside the loop, so each listener captures its own entry rather
                // than the last one.
                sr.ItemBtn.onClick.AddListener(delegate () {
                    OnClickBtn(sr);
                });
                _roles.Add(sr);
            }
          
            for (int i = 0; i < _roles.Count; i++)
            {
                // Three states follow. Owned and unlocked: white tint, no mask, description shown.
                // Owned but locked: black tint and mask, buyable on selection. Not owned: black
                // tint, mask, description hidden and unlock hint shown.
                TBCharacterBase charaseter = _chracters.GetDataRow(_roles[i].RoleID);
                if (Global.Instance.HasRole(charaseter.Id))
                {                 
                    if (Global.Instance.HasRoleUnlock(_roles[i].RoleID))
                    {
                        string  playChraseterLoadPath = "Public/"+ charaseter.Icon;                     
                        _roles[i].RolePhoto.color = Color.white;
                        LoadImage(_roles[i].RolePhoto,playChraseterLoadPath, charaseter.Icon, new Vector3(1f, 1f, 1f));                     
                        TBWeaponBase weapon = tBWeaponBases.GetDataRow(charaseter.InitialWeapon);
                        string weaponLoadPath = "Public/" + weapon.Icon;
                       
                        _roles[i].WeaponPhoto.color = Color.white;
                        // Weapon icons use half scale applied after SetNativeSize, so a 128-pixel
                        // icon shows at 64 pixels.
                        LoadImage(_roles[i].WeaponPhoto, weaponLoadPath, weapon.Icon, new Vector3(0.5f, 0.5f, 0.5f));
                       
                        _roles[i].Mask.SetActive(false);
                        _roles[i].Name.text = charaseter.Name;
                        _roles[i].Describe.text = charaseter.Desc;
                        _roles[i].Ishave = true;
                        _roles[i].UnlockDec.SetActive(false);

                    }
                    else
                    {
                        string playChraseterLoadPath = "Public/" + charaseter.Icon;
                        _roles[i].RolePhoto.color = Color.black;
                        LoadImage(_roles[i].RolePhoto, playChraseterLoadPath, charaseter.Icon, new Vector3(1f, 1f, 1f), false);

                        TBWeaponBase weapon = tBWeaponBases.GetDataRow(charaseter.InitialWeapon);
                        string weaponLoadPath = "Public/" + weapon.Icon;

                        _roles[i].WeaponPhoto.color = Color.black;
                        LoadImage(_roles[i].WeaponPhoto, weaponLoadPath, weapon.Icon, new Vector3(0.5f, 0.5f, 0.5f), false);
                        _roles[i].Mask.SetActive(true);
                        _roles[i].Name.text = charaseter.Name;
                        _roles[i].Describe.text = charaseter.Desc;
                        _roles[i].Ishave = true;
                        _roles[i].UnlockDec.SetActive(false);
                        // The mask takes Bg1's size so it covers the unselected entry; OnClickBtn
                        // enlarges it to 443 by 115 while the entry is selected.
                        _roles[i].Mask.GetComponent<RectTransform>().sizeDelta = _roles[i].Bg1.GetComponent<RectTransform>().sizeDelta;
                    }
                }
                else
                {
                    string playChraseterLoadPath = "Public/" + charaseter.Icon;
                    _roles[i].RolePhoto.color = Color.black;
                    LoadImage(_roles[i].RolePhoto, playChraseterLoadPath, charaseter.Icon, new Vector3(1f, 1f, 1f), false);
                    TBWeaponBase weapon = tBWeaponBases.GetDataRow(charaseter.InitialWeapon);
                    string weaponLoadPath = "Public/" + weapon.Icon;

                    _roles[i].WeaponPhoto.color = Color.black;
                    LoadImage(_roles[i].WeaponPhoto, weaponLoadPath, weapon.Icon, new Vector3(0.5f, 0.5f, 0.5f), false);
                    _roles[i].Mask.SetActive(true);
                    _roles[i].Mask.GetComponent<RectTransform>().sizeDelta = _roles[i].Bg1.GetComponent<RectTransform>().sizeDelta;

                    _roles[i].Name.text = charaseter.Name;
                    // Only this state hides the description object; the other states leave it as
                    // the template had it.
                    _roles[i].Describe.gameObject.SetActive(false);
                    _roles[i].Ishave = false;
                    _roles[i].UnlockDec.SetActive(true);
                }
            }
            // Selects the first entry without a sound; this throws ArgumentOutOfRangeException if
            // the table has no rows.
            _roles[0].ItemBtn.onClick.Invoke();
            
        }

        protected override void OnUpdate(float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(elapseSeconds, realElapseSeconds);

            if (_onEnterBtn)
            {
                // At 60 frames per second the threshold is passed after about 13 frames; with
                // Time.timeScale at 0 the timer does not advance.
                _enterBtnTime += Time.deltaTime;
                if (_enterBtnTime> 0.2f)
                {
                    _enterBtnTime = 0f;
                    EnterBtn.enabled = true;
                    _onEnterBtn = false;
                }

            }

            if (_onCloseBtn)
            {
                _closeBtnTime += Time.deltaTime;
                if (_closeBtnTime > 0.2f)
                {
                    CloseBtn.enabled = true;
                    _onCloseBtn = false;
                    _closeBtnTime = 0f;
                }

            }

            if (_onBuyBtn)
            {
                _buyBtnTime += Time.deltaTime;
                if (_buyBtnTime > 0.2f)
                {
                    _buyBtnTime = 0f;
                    _onBuyBtn = false;
                    BuyBtn.enabled = true;
                }
            }
        }

        protected override void OnClose(bool isShutdown, object userData)
        {
            base.OnClose(isShutdown, userData);
            // Pairs with OnOpen's instantiation, so reopening rebuilds the list instead of adding
            // to it.
            CleanEntity();
        }

        private void OnLoadSuccess(string assetName, object asset, float duration, object userData)
        {
            // A direct cast: null is caught below, but any other user-data type throws.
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
            // UnityEngine.Object's bool conversion is true for a live, non-null Texture2D, which
            // gets a full-size sprite with a centred pivot; a Sprite asset is used directly.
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
                content.Node.sprite = tempSprite;
                // Native size comes first and then the stored scale, the same order as the cached
                // path in LoadImage.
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
        /// 进入事件
        /// </summary>
        private void OnClickEnter()
        {
            EnterBtn.enabled = false;
            _onEnterBtn = true;
            Game.PlaySound("UI", 5, false);
            // The cast throws if the current procedure is not ProcedureMain. SelectMapPanel reads
            // the same Game in its OnOpen and later adds the scene and difficulty to it.
            ProcedureMain procedureMain = (ProcedureMain)GameEntry.Procedure.CurrentProcedure;
            Game _game = procedureMain.GetGame();
            _game.PlayerId = RoleID;
            //选择地图与难度
            GameEntry.UI.OpenUIForm(AssetUtility.GetUIFormAsset("SelectMapPanel"), Constant.UIGroupNames.TipGroup, true);
            Close(true);
        }

        private void OnclickClose()
        {
            CloseBtn.enabled = false;
            _onCloseBtn = true;
            Game.PlaySound("UI", Sound.Close, false);
            //返回开启界面
            GameEntry.UI.OpenUIForm(AssetUtility.GetUIFormAsset("OpenGamePanel"), Constant.UIGroupNames.DefaultGroup, true);
            Close(true);
        }

        private void CleanEntity()
        {
            if (_roles != null)
            {
                for (int i = 0; i < _roles.Count; i++)
                {
                    // Destroys every clone and empties the list.
                    GameObject.Destroy(_roles[i].ItemEntity);
                }
                _roles.Clear();
            }
        }

        private void OnClickBuyBtn( SelectRole role, int cost)
        {
            BuyBtn.enabled = false;
            _onBuyBtn = true;
            // The tween runs from the current gold to the reduced amount before the subtraction is
            // stored. With 800 gold and a cost of 500, the text counts from 800 to 300 over 0.3
            // seconds and the stored gold becomes 300.
            TextEffect(GoldText , Global.Instance.GetPlayerGold, Global.Instance.GetPlayerGold - cost, 0.3f);
            Global.Instance.GetPlayerGold -= cost;
            // Registers the role in Global with the second argument true, and RoleID then follows
            // the bought character.
            Global.Instance.AddRole(role.RoleID, true);
            RoleID = role.RoleID;
            role.Mask.SetActive(false);
            BuyBtn.gameObject.SetActive(false);
            EnterBtn.gameObject.SetActive(true);
            role.RolePhoto.color = Color.white;
            role.WeaponPhoto.color = Color.white;
            //刷新一次开始界面
            GameEntry.Event.Fire(this, RefreshOpenGameEventArgs.Create());
            AdManager.Instance.SendBuyPlayerEvent(Global.Instance.GetPlayerGold, RoleID);
        }

        private void OnClickBtn(SelectRole role)
        {
            // Repeated clicks on the selected entry return early; the check compares against
            // RoleID, which OnOpen sets to 0.
            if (RoleID == role.RoleID)
            {
                return;
            }
            if (!isDefault)
            {
                Game.PlaySound("UI", 5, false);
                // Restores the previously selected entry: its background goes back to Bg1 and its
                // mask back to Bg1's size.
                for (int i = 0; i < _roles.Count; i++)
                {
                    if (_roles[i].RoleID == RoleID)
                    {
                        _roles[i].Bg1.SetActive(true);
                        _roles[i].Bg2.SetActive(false);
                        _roles[i].Mask.GetComponent<RectTransform>().sizeDelta = _roles[i].Bg1.GetComponent<RectTransform>().sizeDelta;
                        break;
                    }
                }                
            }
            role.Bg1.SetActive(false);
            role.Bg2.SetActive(true);          
            isDefault = false;
            RoleID = role.RoleID;
            // Not owned: neither Enter nor Buy is offered.
            if (!role.Ishave)
            {
                BuyBtn.gameObject.SetActive(false);
                EnterBtn.gameObject.SetActive(false);               
                // A selected entry uses a fixed 443 by 115 mask, and the deselect step resets it
                // to Bg1's size.
                role.Mask.GetComponent<RectTransform>().sizeDelta = new Vector2(443, 115);
            }
            else
            {
                // Owned and unlocked: Enter is offered, and the method returns before the Buy
                // setup.
                if (Global.Instance.HasRoleUnlock(role.RoleID))
                {
                    role.Mask.SetActive(false);
                    BuyBtn.gameObject.SetActive(false);
                    EnterBtn.gameObject.SetActive(true);
                    return;
                }
                role.Mask.SetActive(true);
                BuyBtn.gameObject.SetActive(true);
                EnterBtn.gameObject.SetActive(false);
                role.Mask.GetComponent<RectTransform>().sizeDelta = new Vector2(443, 115);
                TBCharacterBase charater = GameEntry.DataTable.GetDataTable<TBCharacterBase>().GetDataRow(role.RoleID);
                int cost = charater.Price;
                // Clearing old listeners first keeps only the current character's purchase bound.
                // Because AddListener accumulates, one Buy click would otherwise run the purchase
                // for every earlier locked selection too.
                BuyBtn.onClick.RemoveAllListeners();
                
                // Example: a price of 500 with 300 gold leaves Buy disabled with red text, while
                // 600 gold enables it with white text, bound to this role.
                if (Global.Instance.GetPlayerGold >= cost)
                {
                    BuyBtn.enabled = true;
                    BuyText.text = cost.ToString();
                    BuyText.color = Color.white;
                    BuyBtn.onClick.AddListener(delegate () {
                        OnClickBuyBtn(role , cost);
                    });
                }
                else
                {
                    // Disabling the Button component blocks clicks, and no listener is bound in
                    // this branch.
                    BuyBtn.enabled = false;
                    BuyText.text = cost.ToString();
                    BuyText.color = Color.red;
                }
            }
           
        }

        private void TextEffect(Text coinText, int startValue, int endValue,
           float spaceTime )
        {
            // DOTween interpolates a float from startValue to endValue over spaceTime seconds, and
            // each step floors the value, so 512.7 shows as 512.
            DOTween.To((float value) =>
            {
                coinText.text = Mathf.Floor((value)).ToString();
            }, startValue, endValue, spaceTime);
        }

        /// <summary>
        /// On a cache hit, the sprite comes from Global's shared dictionary keyed by resourceName
        /// and native size and scale are applied at once. On a miss, the UI atlas asset loads
        /// asynchronously and OnLoadSuccess applies the same steps to the Image in LoadContent.
        /// </summary>
        private void LoadImage(Image node, string loadPath, string resourceName, Vector3 iconScale, bool IsHave = true) {

            Dictionary<string, Sprite> loadedImages = Global.Instance.LoadedImage;
            if (loadedImages.ContainsKey(resourceName))
            {
                Sprite sprite;
                loadedImages.TryGetValue(resourceName, out sprite);               
                node.sprite = sprite;
                node.SetNativeSize();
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
