/*
 * Pause screen for a run. Opening takes the Game from the current ProcedureMain, fires
 * CanOpenPanelEventArgs with false, clones one icon-and-level entry per player weapon, fills
 * fifteen attribute texts and sets the two sliders from the global music and effect flags. Closing
 * resumes that Game, fires CanOpenPanelEventArgs with true and destroys the cloned entries. Icons
 * come from the Global.Instance.LoadedImage sprite cache or from an asynchronous load whose
 * OnLoadSuccess fills both the image and the cache. Quit fires PlayerRaisedEventArgs before
 * closing; continue only closes.
 */
using GameFramework.Event;
using GameFramework.Resource;
using GameFramework.DataTable;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TelroDor
{
    public class PausePanel : UGuiForm
    {
        public GameObject Content1;
        public GameObject Content2;
        public GameObject Content3;
        public GameObject Content4;
        public GameObject SkillContent;
        public GameObject SkillEntity;
        private List<string> _itemName;
        /// <summary>
        /// Holds fifteen Text references in RefreshAttribute's fieldName order: Item1 to Item4 of
        /// Content1, Content2 and Content3, then Item1 to Item3 of Content4.
        /// </summary>
        private List<Text> _valueText;
        public Slider MusicSlider;
        public Slider EffectSlider;
        public Button MusicBtn;
        public Button EffectBtn;
        public Button QuitBtn;
        public Button ContinueBtn;
        /// <summary>
        /// Built once in OnInit and shared by every LoadAsset call; each request's target Image
        /// travels in its LoadContent userData.
        /// </summary>
        private LoadAssetCallbacks _loadAssetCallbacks;
        private Game _game;
        /// <summary>
        /// Tracks the entries cloned in OnOpen so OnClose can destroy them; without it each
        /// reopening would stack another set.
        /// </summary>
        private List<SkillShow> _skills;
        private float quitBtnTime = 0.0f;
        private bool _onQuitBtn;
        private float continueBtnTime = 0.0f;
        private bool _onContinueBtn;

        protected override void OnInit(object userData)
        {
            base.OnInit(userData);
            _loadAssetCallbacks = new LoadAssetCallbacks(OnLoadSuccess, OnLoadFailed);
            _valueText = new List<Text>();
            _skills = new List<SkillShow>();
            _itemName = new List<string>() {"Item1", "Item2", "Item3", "Item4"};
            for (int i = 0; i < _itemName.Count; ++i)
            {
                Text text = Content1.transform.Find(_itemName[i] + "/Value").GetComponent<Text>();
                _valueText.Add(text);
            }

            for (int i = 0; i < _itemName.Count; ++i)
            {
                Text text = Content2.transform.Find(_itemName[i] + "/Value").GetComponent<Text>();
                _valueText.Add(text);
            }

            for (int i = 0; i < _itemName.Count; ++i)
            {
                Text text = Content3.transform.Find(_itemName[i] + "/Value").GetComponent<Text>();
                _valueText.Add(text);
            }

            // Content4 has one row fewer: 4 + 4 + 4 + 3 gives the 15 texts that match the 15
            // attribute names.
            for (int i = 0; i < _itemName.Count - 1; ++i)
            {
                Text text = Content4.transform.Find(_itemName[i] + "/Value").GetComponent<Text>();
                _valueText.Add(text);
            }

            QuitBtn.onClick.AddListener(OnClickQuit);
            ContinueBtn.onClick.AddListener(OnClickContinue);
            MusicBtn.onClick.AddListener(OnClickMusic);
            EffectBtn.onClick.AddListener(OnClickEffect);
        }

        protected override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            // OnOpen runs on each opening, so a lockout begun by the click that closed the form is
            // cleared here.
            quitBtnTime = 0.0f;
            _onQuitBtn = false;
            QuitBtn.enabled = true;
            continueBtnTime = 0.0f;
            _onContinueBtn = false;
            ContinueBtn.enabled = true;

            // The cast throws InvalidCastException unless the current procedure is a
            // ProcedureMain.
            ProcedureMain procedureMain = (ProcedureMain)GameEntry.Procedure.CurrentProcedure;
            _game = procedureMain.GetGame();

            // Paired with the CanOpenPanelEventArgs carrying true that OnClose fires.
            GameEntry.Event.Fire(this, CanOpenPanelEventArgs.Create(false));
            Dictionary<int, int> playerWeapons = NowGameData.Instance.GetPlayerWeapon();
            IDataTable<TBWeaponBase> dataTableWeapon = GameEntry.DataTable.GetDataTable<TBWeaponBase>();
            // Each entry maps a weapon id to its level: the id selects the TBWeaponBase row whose
            // Icon names the sprite, and the level becomes the entry's text.
            foreach (KeyValuePair<int, int> item in playerWeapons)
            {
                GameObject skillEntity = Instantiate(SkillEntity, SkillContent.transform);
                Text level = skillEntity.transform.Find("Text").GetComponent<Text>();
                Image image = skillEntity.transform.Find("Icon").GetComponent<Image>();
                string icon = dataTableWeapon.GetDataRow(item.Key).Icon;
                // The cache key is the bare icon name while the load uses "Public/" plus that
                // name, e.g. icon "A" loads "Public/A" but is cached as "A".
                string path = "Public/" + icon;
                LoadImage(image, path, icon);
                level.text = item.Value.ToString();
                // Instantiate copies the template's active state, so each clone is switched on
                // here.
                skillEntity.SetActive(true);
                SkillShow show = new SkillShow();
                show.SKillEntity = skillEntity;
                show.SkillImage = image;
                show.Level = level;
                _skills.Add(show);
            }

            RefreshAttribute();
            // Slider clamps assigned values to its range, so 100 lands on the maximum; the toggle
            // handlers treat anything at or above 0.5 as on.
            if (Global.Instance.GetMusic)
            {
                MusicSlider.value = 100;
            }
            else
            {
                MusicSlider.value = 0;
            }

            if (Global.Instance.GetSoundEffect)
            {
                EffectSlider.value = 100;
            }
            else
            {
                EffectSlider.value = 0;
            }
        }

        protected override void OnUpdate(float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(elapseSeconds, realElapseSeconds);
            if (_onQuitBtn)
            {
                quitBtnTime += Time.deltaTime;
                if (quitBtnTime > 0.2f)
                {
                    quitBtnTime = 0.0f;
                    _onQuitBtn = false;
                    QuitBtn.enabled = true;
                }
            }

            if (_onContinueBtn)
            {
                continueBtnTime += Time.deltaTime;
                if (continueBtnTime > 0.2f)
                {
                    continueBtnTime = 0.0f;
                    _onContinueBtn = false;
                    ContinueBtn.enabled = true;
                }
            }
        }

        protected override void OnClose(bool isShutdown, object userData)
        {
            base.OnClose(isShutdown, userData);
            // Runs on every close, so quit and continue both resume the Game before panels are
            // allowed again.
            _game.Resume();
            GameEntry.Event.Fire(this, CanOpenPanelEventArgs.Create(true));
            if (_skills != null)
            {
                for (int i = 0; i < _skills.Count; ++i)
                {
                    if (_skills[i] != null)
                    {
                        // Only the cloned GameObjects are destroyed; the list is then cleared so
                        // the next OnOpen starts empty.
                        Destroy(_skills[i].SKillEntity);
                    }
                }

                _skills.Clear();
            }
        }

        private void OnLoadSuccess(string assetName, object asset, float duration, object userData)
        {
            // userData is the LoadContent built in LoadImage, carrying the target Image and the
            // cache name.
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
            // The as-cast combined with Unity's Object-to-bool conversion is false for null or
            // another type. A Texture2D is wrapped in a new Sprite covering the whole texture with
            // a centred pivot, while a Sprite is used as is.
            if (asset as Texture2D)
            {
                Texture2D texture2 = (Texture2D)asset;
                tempSprite = Sprite.Create(texture2, new Rect(0, 0, texture2.width, texture2.height),
                    new Vector2(0.5f, 0.5f));
                tempSprite.name = texture2.name;
            }
            else if (asset as Sprite)
            {
                tempSprite = (Sprite)asset;
            }

            if (tempSprite != null)
            {
                data.Node.sprite = tempSprite;
                // SetNativeSize sizes the Image to the sprite's pixels before the scale from
                // data.Double is applied.
                data.Node.SetNativeSize();
                data.Node.transform.localScale = data.Double;
                // The first sprite cached under a name stays; a later load for the same name still
                // fills its own Image but leaves the cache alone.
                if (!Global.Instance.LoadedImage.ContainsKey(data.Name))
                {
                    Global.Instance.LoadedImage.Add(data.Name, tempSprite);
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

        private void OnClickQuit()
        {
            _onQuitBtn = true;
            QuitBtn.enabled = false;
            Game.PlaySound("UI", 5);
            // Unlike continue, quit fires PlayerRaisedEventArgs with both flags false before
            // closing; the Game is still resumed by OnClose.
            GameEntry.Event.Fire(this, PlayerRaisedEventArgs.Create(false, false));
            Close(true);
        }

        private void OnClickContinue()
        {
            _onContinueBtn = true;
            ContinueBtn.enabled = false;
            Game.PlaySound("UI", 5);
            Close(true);
        }

        /// <summary>
        /// The button reads the slider against the current flag. With music on, a slider below 0.5
        /// turns it off and stops MusicBgID, else the slider snaps back to 1. With music off, a
        /// slider at 0.5 or above turns it on and stores the new sound id, else it snaps to 0; e.g.
        /// music on and the slider dragged to 0.3 stops the music.
        /// </summary>
        public void OnClickMusic()
        {
            Game.PlaySound("UI", 5);
            if (Global.Instance.GetMusic)
            {
                if (MusicSlider.value < 0.5)
                {
                    Global.Instance.GetMusic = !Global.Instance.GetMusic;
                    MusicSlider.value = 0;
                    GameEntry.Sound.StopSound(Global.Instance.MusicBgID);
                }
                else
                {
                    MusicSlider.value = 1;
                }
            }
            else
            {
                if (MusicSlider.value < 0.5)
                {
                    MusicSlider.value = 0;
                }
                else
                {
                    Global.Instance.GetMusic = !Global.Instance.GetMusic;
                    MusicSlider.value = 1;
                    // The new id in Global.Instance.MusicBgID no longer matches the main menu's
                    // MusicID, so that form restarts its own background sound on its next opening.
                    Global.Instance.MusicBgID = Game.PlaySound("Bg", 2, true);
                }
            }
        }

        /// <summary>
        /// Same slider-against-flag rule as OnClickMusic, but only the global effect flag changes;
        /// no sound is stopped or started beyond the click.
        /// </summary>
        public void OnClickEffect()
        {
            Game.PlaySound("UI", 5);
            if (Global.Instance.GetSoundEffect)
            {
                if (EffectSlider.value < 0.5)
                {
                    Global.Instance.GetSoundEffect = !Global.Instance.GetSoundEffect;
                    EffectSlider.value = 0;
                }
                else
                {
                    EffectSlider.value = 1;
                }
            }
            else
            {
                if (EffectSlider.value < 0.5)
                {
                    EffectSlider.value = 0;
                }
                else
                {
                    Global.Instance.GetSoundEffect = !Global.Instance.GetSoundEffect;
                    EffectSlider.value = 1;
                }
            }
        }

        public void DragSlider()
        {
            Debug.Log("拖拽");
        }

        private void RefreshAttribute()
        {
            // Reads the scene from the current procedure's Game; with no scene the texts keep
            // their previous values, and a missing player logs an error.
            Scene scene = ((ProcedureMain)GameEntry.Procedure.CurrentProcedure).GetGame().GetScene();
            if (scene == null)
            {
                return;
            }
            Player player = scene.GetPlayer();
            if (player == null)
            {
                Debug.LogError("Player is null");
                return;
            }

            // Order matters: index i here also indexes _valueText, so a name added or moved shifts
            // every text after it.
            List<string> fieldName = new List<string>()
            {
                "MaxHp",
                "Armor",
                "Recovery",
                "MoveSpeed",
                "Power",
                "Cooldown",
                "Amount",
                "Area",
                "Duration",
                "BulletSpeed",
                "Luck",
                "Magnitue",
                "Greed",
                "Curse",
                "Growth"
            };

            for (int i = 0; i < fieldName.Count; ++i)
            {
                float fieldValue = player.GetAttributeFieldValue(fieldName[i]);
                if (fieldName[i] == "MaxHp")
                {
                    // MaxHp is floored and shown bare, e.g. 123.7 gives "123".
                    fieldValue = Mathf.FloorToInt(fieldValue);
                    _valueText[i].text = fieldValue.ToString();
                }
                else if (fieldName[i] == "Recovery")
                {
                    // Recovery is rounded to two decimals, e.g. 0.456 gives 0.46; exactly zero
                    // shows the placeholder.
                    fieldValue = Mathf.Round(fieldValue * 100) / 100;
                    if (fieldValue != 0.0f)
                    {
                        _valueText[i].text = fieldValue.ToString();
                    }
                    else
                    {
                        _valueText[i].text = "一";
                    }
                }
                else if (fieldName[i] == "Armor" || fieldName[i] == "Amount")
                {
                    // Armor and Amount are floored and shown with a plus sign, e.g. 2.9 gives
                    // "+2".
                    fieldValue = Mathf.FloorToInt(fieldValue);
                    if (fieldValue != 0.0f)
                    {
                        _valueText[i].text = "+" + fieldValue.ToString();
                    }
                    else
                    {
                        _valueText[i].text = "一";
                    }
                }
                else if (fieldName[i] == "Cooldown")
                {
                    // Cooldown is measured from 1 and shown as a percentage without a plus, e.g.
                    // 0.9 gives -10 and "-10%".
                    fieldValue -= 1;
                    fieldValue = (int)Mathf.Round(fieldValue * 100);
                    if (fieldValue != 0.0f)
                    {
                        _valueText[i].text = fieldValue.ToString() + "%";
                    }
                    else
                    {
                        _valueText[i].text = "一";
                    }
                }
                else if (fieldName[i] == "MoveSpeed")
                {
                    // MoveSpeed is measured from 0.6, e.g. 0.66 gives 6 and "+6%".
                    fieldValue -= 0.6f;
                    fieldValue = (int)Mathf.Round(fieldValue * 100);
                    if (fieldValue != 0.0f)
                    {
                        _valueText[i].text = "+" + fieldValue.ToString() + "%";
                    }
                    else
                    {
                        _valueText[i].text = "一";
                    }
                }
                else
                {
                    // The remaining attributes are measured from 1, e.g. Power 1.25 gives "+25%".
                    fieldValue -= 1;
                    fieldValue = (int)Mathf.Round(fieldValue * 100);
                    if (fieldValue != 0.0f)
                    {
                        _valueText[i].text = "+" + fieldValue.ToString() + "%";
                    }
                    else
                    {
                        _valueText[i].text = "一";
                    }
                }
            }
        }

        /// <summary>
        /// A cached sprite is assigned at once, without the SetNativeSize and scale steps that
        /// OnLoadSuccess applies; otherwise the load is started and the callback fills the Image
        /// later.
        /// </summary>
        private void LoadImage(Image node, string loadPath, string resourceName)
        {
            var dict = Global.Instance.LoadedImage;
            if (dict.ContainsKey(resourceName))
            {
                dict.TryGetValue(resourceName, out var sprite);
                node.sprite = sprite;
            }
            else
            {
                LoadContent content = new LoadContent();
                content.Node = node;
                content.Name = resourceName;
                GameEntry.Resource.LoadAsset(AssetUtility.GetUIAtlas(loadPath), _loadAssetCallbacks, content);
            }
        }
    }

    /// <summary>
    /// Ties one cloned weapon entry to its icon Image and level Text; OnClose reads SKillEntity to
    /// destroy the clone.
    /// </summary>
    public class SkillShow
    {
        public Image SkillImage;
        public GameObject SKillEntity;
        public Text Level;
    }
}
