/*
 * Offers a piece of equipment in exchange for watching a rewarded ad. On open it takes the running
 * Game from the current ProcedureMain and subscribes to AddPlayerEvent, whose handler pauses the
 * player; OnClose unsubscribes and resumes the game. An "AdSuccess" result adds equipment 50009 to
 * NowGameData, fires GetWeaponAndEquipEventArgs with one message and closes, while the no-video
 * button just closes. Both buttons use a 0.2-second click lock that OnOpen resets and OnUpdate
 * releases. An image helper draws on the shared Global.Instance.LoadedImage cache and loads
 * missing sprites asynchronously.
 */
using DG.Tweening;
using GameFramework;
using GameFramework.Event;
using UnityEngine;
using UnityEngine.UI;
using GameFramework.Resource;
using System.Collections.Generic;

namespace TelroDor
{
    public class GetToolPanel : UGuiForm
    {
        public Button VideoBtn;
        public Button NoVideoBtn;
        public Image ToolImage;
        
        GameFramework.Resource.LoadAssetCallbacks _loadAssetCallbacks;

        private Game _game;
        
        /// <summary>
        /// Seconds since the matching button was disabled, counted only while its flag is set.
        /// </summary>
        private float _videoBtnTime=0;
        private bool _onVideoBtn=false;
        private float _noVideoBtnTime=0;
        private bool _onNoVideoBtn=false;

        protected override void OnInit(object userData)
        {
            base.OnInit(userData);
            _loadAssetCallbacks = new GameFramework.Resource.LoadAssetCallbacks(OnLoadSuccess, OnLoadFailed);
            VideoBtn.onClick.AddListener(Video);
            NoVideoBtn.onClick.AddListener(GiveUp);
        }

        protected override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            // Subscribed on each open and removed in OnClose, so repeated opens do not stack
            // handlers.
            GameEntry.Event.Subscribe(AddPlayerEvent.EventId, AddPlayerOk);
            // The cast throws InvalidCastException if the current procedure is not ProcedureMain.
            ProcedureMain tempProcedure = (ProcedureMain) GameEntry.Procedure.CurrentProcedure;
            _game = tempProcedure.GetGame();
            _videoBtnTime = 0;
            _onVideoBtn = false;
            VideoBtn.enabled = true;
            
            _noVideoBtnTime = 0;
            _onNoVideoBtn = false;
            NoVideoBtn.enabled = true;
        }

        protected override void OnUpdate(float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(elapseSeconds, realElapseSeconds);

            if (_onVideoBtn)
            {
                // Released once the accumulated Time.deltaTime passes 0.2 seconds.
                _videoBtnTime += Time.deltaTime;
                if (_videoBtnTime > 0.2f)
                {
                    _videoBtnTime = 0;
                    _onVideoBtn = false;
                    VideoBtn.enabled = true;
                }
            }

            if (_onNoVideoBtn)
            {
                _noVideoBtnTime += Time.deltaTime;
                if (_noVideoBtnTime > 0.2f)
                {
                    _noVideoBtnTime = 0;
                    _onNoVideoBtn = false;
                    NoVideoBtn.enabled = true;
                }
            }
        }

        protected override void OnClose(bool isShutdown, object userData)
        {
            base.OnClose(isShutdown, userData);
            GameEntry.Event.Unsubscribe(AddPlayerEvent.EventId, AddPlayerOk);

            _game.Resume();
        }

        
        //图片加载成功
        private void OnLoadSuccess(string assetName, object asset, float duration, object userData)
        {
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
            // which is wrapped in a full-size sprite with a centred pivot.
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

                // The result is always applied to the requesting Image, with native size and the
                // scale from LoadContent.
                data.Node.sprite = tempSprite;
                data.Node.SetNativeSize();
                data.Node.transform.localScale = data.Double;

                // The first sprite stored under a name stays; later loads of that name are shown
                // but not cached.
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
            // A failed load is only logged, so the Image keeps its previous sprite.
            Debug.Log("加载失败+"+assetName);
        }
        
        


        //视频
        private void Video()
        {
            VideoBtn.enabled = false;
            _onVideoBtn = true;
            
            Game.PlaySound("UI",5);
            // Every result string from the ad goes to Reward.
            MelneTec.AdManager.Instance.ShowRewardedAd("10011",MelneTec.ADType.Enhance,(s)=>{Reward(s);});            
        }

        private void Reward(string result)
        {
            switch (result)
            {
                case "AdShow":
                    MelneTec.AdManager.Instance.SendRewardAdShowEvent(MelneTec.ADType.Enhance);
                    break;
                case "AdClick":
                    MelneTec.AdManager.Instance.SendRewardAdClickEvent(MelneTec.ADType.Enhance);
                    break;
                case "AdSuccess":
                    // The equipment is added to NowGameData before the event announcing it is
                    // fired.
                    NowGameData.Instance.AddPlayerEquip(50009,1);

                    // The event takes a list, here holding one message for id 50009 with ToolClass
                    // 2.
                    List<ToolSendMessage> messages = new List<ToolSendMessage>();
                    ToolSendMessage message = new ToolSendMessage();
                    message.Tid = 50009;
                    message.ToolClass = 2;
                    messages.Add(message);


                    GameEntry.Event.Fire(this, GetWeaponAndEquipEventArgs.Create(messages,true));
                    MelneTec.AdManager.Instance.SendRewardAdSuccessEvent(MelneTec.ADType.Enhance);
                    // Closing runs OnClose, which unsubscribes AddPlayerEvent and resumes the
                    // game.
                    Close(true);
                    break;
                case "AdFail":
                    MelneTec.AdManager.Instance.SendRewardAdFailEvent(MelneTec.ADType.Enhance);
                    break;
            }
        }

        private void GiveUp()
        {
            NoVideoBtn.enabled = false;
            _onNoVideoBtn = true;
            
            Game.PlaySound("UI",5);
            // Closes with no reward; the lock set above is cleared on the next OnOpen.
            Close(true);
        }


        private void RollLoad(string[] tools)
        {
            // An empty array makes Random.Range(0, 0) return 0, and the indexing below then
            // throws.
            int length =tools.Length;

            // The index runs over the whole array, from 0 to length - 1.
            int selectPic = Random.Range(0 ,length);//这里随机拿的图片的目录是01开头

            // The chosen name serves both as the cache key and as the last part of the load path.
            string resourceName = tools[selectPic];

            string loadPath = "Public/" + resourceName;

            LoadImage(ToolImage, loadPath ,resourceName);
        }

        private void LoadImage(Image node, string loadPath,string resourceName)
        {
            var dict = Global.Instance.LoadedImage;

            // A cache hit only swaps the sprite and keeps the Image's current size and scale; a
            // miss goes through OnLoadSuccess, which applies native size and LoadContent's default
            // scale of 1.
            if (dict.ContainsKey(resourceName))
            {

                dict.TryGetValue(resourceName, out var sprite);
                node.sprite = sprite;
            }
            else
            {

                LoadContent data = new LoadContent
                {
                    Node = node,
                    Name = resourceName
                };
                // Several misses for one name each start a load, and only the first result is
                // cached.
                GameEntry.Resource.LoadAsset(AssetUtility.GetUIAtlas(loadPath), _loadAssetCallbacks, data);
            }

        }
        
        
        void AddPlayerOk(object sender, GameEventArgs e)
        {
            // Pauses the player whenever AddPlayerEvent fires while this panel is open.
            _game.GetScene().GetPlayer().SetPause(true);
        }
        
        
        
        
    }
}
