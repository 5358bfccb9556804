/*
 * A persistent Unity component that passes ad requests, analytics events and error reports from C#
 * to methods on the current Android activity. Ad actions go to the activity's callJava with an
 * action name and a scene id, and readiness checks go to CallJavaDirect, which returns a boolean.
 * Event methods fill the shared _params dictionary, serialize it to JSON with LitJson and hand it
 * to the activity's SendAdEvent. Every bridge method creates the UnityPlayer class wrapper on
 * first use, and all of them except GameQuit skip the Java call when _closeAd is set. Results come
 * back through HandleShowReawrdResult and HandleFullScreenFinish, which run the callbacks stored
 * when an ad was shown. Awake sets the static Instance and hooks Unity log messages and unhandled
 * exceptions, so that warnings, errors and exceptions are formatted and sent as exception reports.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Text;
using LitJson;
using UnityEngine;

namespace MelneTec
{
    public class AdManager : MonoBehaviour
    {
        /// <summary>
        /// Set by Awake to the most recently awakened instance. The log and exception handlers
        /// report through it, so they depend on Awake having run.
        /// </summary>
        public static AdManager Instance;

        /// <summary>
        /// A wrapper for the UnityPlayer Java class, created on first use and shared by every
        /// bridge method. Each call reads its static currentActivity again.
        /// </summary>
        private AndroidJavaClass _androidBridge;

        private ADType _adType;

        /// <summary>
        /// Callback for the last rewarded ad that was shown. It is not cleared after use, so every
        /// later HandleShowReawrdResult call reaches it until another show replaces it.
        /// </summary>
        private Action<string> _rewardCallback;

        /// <summary>
        /// Close callback for the last full-screen ad that was shown. HandleFullScreenFinish runs
        /// it once and then clears it.
        /// </summary>
        private Action _fullScreenCloseCallback;

        private float interTime = 15f;
        private float curInterTime;
        /// <summary>
        /// Gate for ShowInsertAd. It starts false, and each insert that passes sets it back to
        /// false, so an insert is requested only after something has set it to true.
        /// </summary>
        private bool isInterTimeReady = false;

        private float checkBanner = 20f;
        private float checkBannerTime = 0f;
        
        #region 生命周期

        /// <summary>
        /// Scratch dictionary shared by every analytics event. Each Send method clears and refills
        /// it before serializing, so building one event overwrites the previous one.
        /// </summary>
        private Dictionary<string, string> _params; 
        
        private void Awake()
        {
            Instance = this;

            // Keeps this object, and with it Instance and the handlers hooked below, alive across
            // scene loads.
            DontDestroyOnLoad(gameObject);

            _params = new Dictionary<string, string>();

            // Every Unity log message reaches OnLogMessageReceived, which forwards all types
            // except plain Log.
            Application.logMessageReceived += OnLogMessageReceived;
            // Unhandled CLR exceptions are formatted by _HandleException before they are reported.
            AppDomain.CurrentDomain.UnhandledException += OnUncaughtExceptionHandler;
        }

        #endregion
        
        #region 广告

        public void ShowBanner()
        {
            // Uses a fixed default scene id for callers that have none of their own.
            ShowBannerAd("10001");
        }

        public void ShowBannerAd(string sceneId)
        {
            callAndroidPlayAd("showBanner", sceneId);
        }

        public void HideBannerAd()
        {
            callAndroidPlayAd("HideBanner", "0");
        }

        public void ShowInsertAd(string sceneId)
        {
            // Returns silently while the gate is closed, so the caller cannot tell whether an
            // insert was requested.
            if (!isInterTimeReady)
            {
                return;
            }
            // The gate is closed before the request, so only one request passes each time the gate
            // is opened.
            isInterTimeReady = false;
            callAndroidPlayAd("ShowInsert", sceneId);
        }

        public void ShowFullScreenAd(string sceneId, Action closeAction)
        {
            // When no full-screen ad is loaded, this only asks the activity to load one.
            // closeAction is neither stored nor called in that case, so the caller must try again
            // to get its callback.
            if (!IsFullScreenReady())
            {
                callAndroidPlayAd("LoadFullScreenAd", "0");
            }
            else
            {
                // Stored before the show request, so the finish notification from the activity can
                // find it.
                _fullScreenCloseCallback = closeAction;
                callAndroidPlayAd("ShowFullScreen", sceneId);
            }
        }
        
        public bool IsRewardADReady()
        {
            // Returns true without asking Android when _closeAd is set. The show methods then take
            // their show branch, whose bridge call returns early.
            return GetBoolMethod("IsAdRewardReady");
        }

        public bool IsFullScreenReady()
        {
            return GetBoolMethod("IsFullScreenReady");
        }

        public void ShowRewardedAd(string sceneId, ADType adType, Action<string> rewardAction)
        {
            // Same load-or-show split as ShowFullScreenAd: if nothing is ready, only a load is
            // requested and rewardAction is not kept.
            if (!IsRewardADReady())
            {
                callAndroidPlayAd("LoadRewardAd", "0");
            }
            else
            {
                // The ad type and callback are stored before the show call, so a result arriving
                // from the activity can reach the callback. The AdRequest event is sent after the
                // show request.
                _adType = adType;
                _rewardCallback = rewardAction;
                callAndroidPlayAd("ShowRewardVideoAd", sceneId);
                SendRewardAdRequestEvent(adType);
            }
        }

        /// <summary>
        /// Passes the result string unchanged to the stored callback. It does nothing if no
        /// rewarded ad has been shown yet.
        /// </summary>
        public void HandleShowReawrdResult(string result)
        {
            if (_rewardCallback != null)
            {
                _rewardCallback.Invoke(result);
            }
        }

        /// <summary>
        /// The message argument is not read. Only the stored close callback runs, once per show.
        /// </summary>
        public void HandleFullScreenFinish(string message)
        {
            if (_fullScreenCloseCallback != null)
            {
                _fullScreenCloseCallback();
                _fullScreenCloseCallback = null;
            }
        }
        #endregion

        #region 埋点

        public void GetCommonParameter()
        {
        }

        /// <summary>
        /// Adds eventId to whatever the caller put in _params and sends the whole dictionary as one
        /// JSON object. For example, SendGameStep(3) produces an object with step "3" and eventId
        /// "GameStep". Dictionary.Add throws if eventId is already present, so _params must be
        /// cleared first, as every Send method here does.
        /// </summary>
        public void SendAdEvent(string eventName)
        {
            _params.Add("eventId", eventName);
            
            string json = JsonMapper.ToJson(_params);
            
            callReportEvent(json);
        }

        /// <summary>
        /// Takes the step as text. Int32.Parse throws on null, empty or non-numeric input, so the
        /// string must be a plain integer.
        /// </summary>
        public void JavaCallGameStep(string step)
        {
            SendGameStep(Int32.Parse(step));
        }

        public void SendGameStep(int step)
        {
            _params.Clear();
            // Every value is stored as a string, so numbers appear quoted in the JSON.
            _params["step"] = step.ToString();
            
            SendAdEvent("GameStep");
        }
        
        public void SendEnterGameSceneEvent(int totalGold, int playerId, int sceneId, string talent, string attribute, int hardIndex)
        {
            // Each event method follows the same pattern: clear the shared dictionary, store each
            // argument as a string under its own name, then let SendAdEvent add the event id and
            // send it.
            _params.Clear();
            _params["totalGold"] = totalGold.ToString();
            _params["playerId"] = playerId.ToString();
            _params["sceneId"] = sceneId.ToString();
            _params["talent"] = talent;
            _params["attribute"] = attribute;
            _params["hardIndex"] = hardIndex.ToString();
            
            SendAdEvent("EnterGameScene");
        }
        
        public void SendGoldChangeEvent(int totalGold, int reason)
        {
            _params.Clear();
            _params["totalGold"] = totalGold.ToString();
            _params["reason"] = reason.ToString();
            
            SendAdEvent("GoldChanged");
        }
        
        public void SendPlayerReviveEvent(int totalGold, int playerId, int sceneId, int level, float duration, int killNum,
            string weapons, string equipment, int reason, int hardIndex)
        {
            // Same field set as PlayerDeath and Settlement except the ninth field, which is reason
            // here, monsterId there, and achievementId in Settlement.
            _params.Clear();
            _params["totalGold"] = totalGold.ToString();
            _params["playerId"] = playerId.ToString();
            _params["sceneId"] = sceneId.ToString();
            _params["duration"] = duration.ToString();
            _params["level"] = level.ToString();
            _params["killNum"] = killNum.ToString();
            _params["weapons"] = weapons;
            _params["equipment"] = equipment;
            _params["reason"] = reason.ToString();
            _params["hardIndex"] = hardIndex.ToString();
            
            SendAdEvent("PlayerRevive");
        }
        
        public void SendPlayerDeathEvent(int totalGold, int playerId, int sceneId, int level, float duration, int killNum,
            string weapons, string equipment, int monsterId, int hardIndex)
        {
            _params.Clear();
            _params["totalGold"] = totalGold.ToString();
            _params["playerId"] = playerId.ToString();
            _params["sceneId"] = sceneId.ToString();
            _params["duration"] = duration.ToString();
            _params["level"] = level.ToString();
            _params["killNum"] = killNum.ToString();
            _params["weapons"] = weapons;
            _params["equipment"] = equipment;
            _params["monsterId"] = monsterId.ToString();
            _params["hardIndex"] = hardIndex.ToString();
            
            SendAdEvent("PlayerDeath");
        }
        
        public void SendSettlementEvent(int totalGold, int playerId, int sceneId, int level, float duration, int killNum,
            string weapons, string equipment, int achievementId, int hardIndex)
        {
            _params.Clear();
            _params["totalGold"] = totalGold.ToString();
            _params["playerId"] = playerId.ToString();
            _params["sceneId"] = sceneId.ToString();
            _params["duration"] = duration.ToString();
            _params["level"] = level.ToString();
            _params["killNum"] = killNum.ToString();
            _params["weapons"] = weapons;
            _params["equipment"] = equipment;
            _params["achievementId"] = achievementId.ToString();
            _params["hardIndex"] = hardIndex.ToString();
            
            SendAdEvent("Settlement");
        }
        
        public void SendBuyPlayerEvent(int totalGold, int playerId)
        {
            _params.Clear();
            _params["totalGold"] = totalGold.ToString();
            _params["playerId"] = playerId.ToString();
            
            SendAdEvent("PurchasePlayer");
        }
        
        public void SendLevelUpEvent(int totalGold, int playerId, int sceneId, int level, float duration, int killNum,
            string weapons, string equipment, string attribute, int hardIndex)
        {
            _params.Clear();
            _params["totalGold"] = totalGold.ToString();
            _params["playerId"] = playerId.ToString();
            _params["sceneId"] = sceneId.ToString();
            _params["duration"] = duration.ToString();
            _params["level"] = level.ToString();
            _params["killNum"] = killNum.ToString();
            _params["weapons"] = weapons;
            _params["equipment"] = equipment;
            _params["attribute"] = attribute;
            _params["hardIndex"] = hardIndex.ToString();
            
            SendAdEvent("LevelUp");
        }
        
        public void SendSelectWeaponEvent(int totalGold, int playerId, int sceneId, int level, float duration, int killNum, int weaponNum,
            string weapons, string equipment, string optionIds, int choose, int hardIndex)
        {
            _params.Clear();
            _params["totalGold"] = totalGold.ToString();
            _params["playerId"] = playerId.ToString();
            _params["sceneId"] = sceneId.ToString();
            _params["duration"] = duration.ToString();
            _params["level"] = level.ToString();
            _params["killNum"] = killNum.ToString();
            _params["weaponNum"] = weaponNum.ToString();
            _params["choose"] =choose.ToString();
            _params["weapons"] = weapons;
            _params["equipment"] = equipment;
            _params["optionIds"] = optionIds;
            _params["hardIndex"] = hardIndex.ToString();
            
            SendAdEvent("SelectWeapon");
        }
        
        /// <summary>
        /// The argument order here puts duration before level, unlike the revive, death and
        /// level-up events, so callers must pass them in this order.
        /// </summary>
        public void SendGetBoxEvent(int totalGold, int playerId, int sceneId, float duration, int level, int killNum, int rewardNum, int hardIndex)
        {
            _params.Clear();
            _params["totalGold"] = totalGold.ToString();
            _params["playerId"] = playerId.ToString();
            _params["sceneId"] = sceneId.ToString();
            _params["duration"] = duration.ToString();
            _params["killNum"] = killNum.ToString();
            _params["level"] = level.ToString();
            _params["rewardNum"] = rewardNum.ToString();
            _params["hardIndex"] = hardIndex.ToString();
            
            SendAdEvent("GetBox");
        }
        
        public void SendOpenBoxEvent(int totalGold, int playerId, int sceneId, float duration, int level, int killNum, int openWay, int weaponNum,
            int isGetPacket, int pakcetGoldNum, int boxGoldNum, string weaponIds, int hardIndex)
        {
            _params.Clear();
            _params["totalGold"] = totalGold.ToString();
            _params["playerId"] = playerId.ToString();
            _params["sceneId"] = sceneId.ToString();
            _params["duration"] = duration.ToString();
            _params["killNum"] = killNum.ToString();
            _params["level"] = level.ToString();
            _params["openWay"] = openWay.ToString();
            _params["isGetPacket"] = isGetPacket.ToString();
            _params["pakcetGoldNum"] = pakcetGoldNum.ToString();
            _params["boxGoldNum"] = boxGoldNum.ToString();
            _params["weaponIds"] = weaponIds;
            _params["hardIndex"] = hardIndex.ToString();
            
            SendAdEvent("OpenBox");
        }
        
        public void SendEnhanceEvent(int totalGold, string atributeName, int oldLv, int newLv)
        {
            // Records an upgrade as the attribute name with its level before and after it, for
            // example oldLv 2 and newLv 3.
            _params.Clear();
            _params["totalGold"] = totalGold.ToString();
            _params["atributeName"] = atributeName;
            _params["oldLv"] = oldLv.ToString();
            _params["newLv"] = newLv.ToString();
            
            SendAdEvent("Enhance");
        }
        
        /// <summary>
        /// achievementId is a string here but an int in SendGetAchievement; both end up as the same
        /// string field.
        /// </summary>
        public void SendUnlockAchievementEvent(string achievementId, int totalGold, int level, float duration, int killNum, int playerId, int sceneId, string weaponIds, string equipment)
        {
            _params.Clear();
            _params["achievementId"] = achievementId;
            _params["duration"] = duration.ToString();
            _params["totalGold"] = totalGold.ToString();
            _params["level"] = level.ToString();
            _params["killNum"] = killNum.ToString();
            _params["playerId"] = playerId.ToString();
            _params["sceneId"] = sceneId.ToString();
            _params["weaponIds"] = weaponIds;
            _params["equipment"] = equipment;
            
            SendAdEvent("UnlockAchievement");
        }

        /// <summary>
        /// Carries the same two fields as PurchasePlayer and differs only in its event id.
        /// </summary>
        public void SendUnlockPlayerRole(int totalGold, int playerId)
        {
            _params.Clear();
            _params["totalGold"] = totalGold.ToString();
            _params["playerId"] = playerId.ToString();
            
            SendAdEvent("UnlockPlayerRole");
        }
        
        public void SendGetAchievement(int achievementId)
        {
            _params.Clear();
            _params["achievementId"] = achievementId.ToString();
            
            SendAdEvent("GetAchievement");
        }
        
        public void SendOpenAchievementPanel()
        {
            // Clearing is still needed even though no fields are added, so that SendAdEvent's Add
            // of eventId does not meet a leftover key.
            _params.Clear();
            
            SendAdEvent("OpenAchievementPanel");
        }

        public void SendOpenstrengPanel()
        {
            _params.Clear();

            SendAdEvent("OpenstrengPanel");
        }
        
        /// <summary>
        /// The ad-point events set eventId themselves with the indexer and call callReportEvent
        /// directly rather than going through SendAdEvent, so a leftover key cannot make them
        /// throw. adPoint is the ADType member name returned by ToString.
        /// </summary>
        public void SendRewardAdRequestEvent(ADType type)
        {
            _params.Clear();
            _params["adPoint"] = type.ToString();
            _params["eventId"] = "AdRequest";
            
            string json = JsonMapper.ToJson(_params);
            callReportEvent(json);
        }
        
        /// <summary>
        /// The five ad-point events differ only in their eventId value: AdRequest, AdClick, AdShow,
        /// AdSuccess and AdFail.
        /// </summary>
        public void SendRewardAdClickEvent(ADType type)
        {
            _params.Clear();
            _params["adPoint"] = type.ToString();
            _params["eventId"] = "AdClick";
            
            string json = JsonMapper.ToJson(_params);
            callReportEvent(json);
        }
        
        public void SendRewardAdShowEvent(ADType type)
        {
            _params.Clear();
            _params["adPoint"] = type.ToString();
            _params["eventId"] = "AdShow";
            
            string json = JsonMapper.ToJson(_params);
            callReportEvent(json);
        }
        
        public void SendRewardAdSuccessEvent(ADType type)
        {
            _params.Clear();
            _params["adPoint"] = type.ToString();
            _params["eventId"] = "AdSuccess";
            
            string json = JsonMapper.ToJson(_params);
            callReportEvent(json);
        }
        
        public void SendRewardAdFailEvent(ADType type)
        {
            _params.Clear();
            _params["adPoint"] = type.ToString();
            _params["eventId"] = "AdFail";
            
            string json = JsonMapper.ToJson(_params);
            callReportEvent(json);
        }
        #endregion
        
        #region Java交互

        /// <summary>
        /// When true, every bridge method except GameQuit returns before touching Java.
        /// </summary>
        private bool _closeAd = false;
        
        /// <summary>
        /// Sends a one-way action to the activity's callJava(String, String). The first call
        /// creates the UnityPlayer class wrapper and later calls reuse it.
        /// </summary>
        void callAndroidPlayAd(string message, string sceneId)
        {
            if (_closeAd)
            {
                return;
            }
            if (_androidBridge == null)
            {
                _androidBridge = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            }
            _androidBridge.GetStatic<AndroidJavaObject>("currentActivity").Call("callJava", message,sceneId);
        }

        /// <summary>
        /// Calls the activity's CallJavaDirect with the query name and returns its Java boolean, so
        /// the activity must return a boolean for each name used here.
        /// </summary>
        bool GetBoolMethod(string message)
        {
            if (_closeAd)
            {
                return true;
            }
            if (_androidBridge == null)
            {
                _androidBridge = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            }
            return _androidBridge.GetStatic<AndroidJavaObject>("currentActivity").Call<Boolean>("CallJavaDirect",message);
        }

        /// <summary>
        /// Returns an empty string when _closeAd is set; otherwise returns the activity's
        /// GetChannelId result.
        /// </summary>
        public string GetChannelId()
        {
            if (_closeAd)
            {
                return string.Empty;
            }
            if (_androidBridge == null)
            {
                _androidBridge = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            }
            return _androidBridge.GetStatic<AndroidJavaObject>("currentActivity").Call<string>("GetChannelId");
        }

        /// <summary>
        /// Writes a log line, then asks the activity to run its GameQuit method. Unlike the other
        /// bridge methods, it has no _closeAd check.
        /// </summary>
        private void GameQuit()
        {
            UnityEngine.Debug.Log("GameQuit");

            if (_androidBridge == null)
            {
                _androidBridge = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            }

            _androidBridge.GetStatic<AndroidJavaObject>("currentActivity").Call("GameQuit");
        }

        /// <summary>
        /// Single sender for analytics JSON, used by SendAdEvent and by the ad-point events.
        /// </summary>
        private void callReportEvent(string json)
        {
            if (_closeAd)
            {
                return;
            }
            if (_androidBridge == null)
            {
                _androidBridge = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            }

            _androidBridge.GetStatic<AndroidJavaObject>("currentActivity")
                .Call("SendAdEvent", json);
        }

        /// <summary>
        /// Passes the reason and the stack text as two separate strings to the activity's crash-log
        /// method.
        /// </summary>
        public void ReportLogToBugly(string reson, string stackTrack)
        {
            if (_closeAd)
            {
                return;
            }
            if (_androidBridge == null)
            {
                _androidBridge = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            }
            _androidBridge.GetStatic<AndroidJavaObject>("currentActivity")
                .Call("SendBuglyLog",reson,stackTrack);
        }

        /// <summary>
        /// Single-string report used by both the log handler and the exception handler.
        /// </summary>
        public void ReportExceptionToBugly(string message)
        {
            if (_closeAd)
            {
                return;
            }
            if (_androidBridge == null)
            {
                _androidBridge = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            }

            _androidBridge.GetStatic<AndroidJavaObject>("currentActivity")
                .Call("SendBuglyExceptionLog", message);
        }

        #endregion

        #region 错误日志处理

        /// <summary>
        /// Runs for every Unity log message. Plain Log entries are dropped, so Warning, Assert,
        /// Error and Exception are reported. A report reads like "[Error][120]condition", then a
        /// blank line and the stack trace, where 120 is the frame count at that moment.
        /// </summary>
        void OnLogMessageReceived(string condition, string stackTrace, LogType logType)
        {
            if (logType == LogType.Log)
            {
                return;
            }
            string message = string.Format("[{0}][{1}]{2}\n\n{3}", logType.ToString(), Time.frameCount, condition, stackTrace);
            if (message != null)
            {
                // Goes through the static Instance rather than this, so the report uses whichever
                // instance Awake set last.
                Instance.ReportExceptionToBugly(message);
            }
        }
        
        /// <summary>
        /// Builds a first line "ExceptionType: message", then one line per stack frame, e.g. "Foo.Bar (Int32 x, String y) (at
        /// /Assets/Scripts/Foo.cs:42)". A null exception reports nothing.
        /// </summary>
        static void _HandleException(Exception e, string message, bool uncaught)
        {
            if (e == null)
            {
                return;
            }
            string exceptionName = e.GetType().Name;
            string exception = e.Message;
            // When a message is given, it is added below the exception text after a "***" marker.
            if (!string.IsNullOrEmpty(message))
            {
                exception = string.Format("{0}{1}***{2}", exception, System.Environment.NewLine, message);
            }
            StringBuilder builder = new StringBuilder(string.Format("{0}: {1}{2}", exceptionName, exception, System.Environment.NewLine));
            // Passing true asks for file names and line numbers, which are present only when debug
            // symbols are available.
            StackTrace st = new StackTrace(e, true);
            int index = 0;
            int size = st.FrameCount;
            for (index = 0; index < size; index++)
            {
                StackFrame stackFrame = st.GetFrame(index);
                
                // Each frame line starts with the declaring type's short name and the method name,
                // without a namespace.
                builder.AppendFormat("{0}.{1}", stackFrame.GetMethod().DeclaringType.Name, stackFrame.GetMethod().Name);
                
                ParameterInfo[] paraminfos = stackFrame.GetMethod().GetParameters();
                // Parameterless methods get empty parentheses. Otherwise each parameter is written
                // as its type name followed by its parameter name, separated by commas.
                if (paraminfos == null || paraminfos.Length == 0)
                {
                    builder.Append(" () ");
                }
                else
                {
                    builder.Append(" (");
                    int length = paraminfos.Length;
                    ParameterInfo paraminfo = null;
                    for (int i = 0; i < length; i++)
                    {
                        paraminfo = paraminfos[i];
                        builder.AppendFormat("{0} {1}", paraminfo.ParameterType.Name, paraminfo.Name);
                        if (i != length - 1)
                        {
                            builder.Append(", ");
                        }
                    }
                    paraminfo = null;
                    builder.Append(") ");
                }
                
                string fileName = stackFrame.GetFileName();
                // Frames with no usable file name get no location, only the method text.
                if (!string.IsNullOrEmpty(fileName) && !fileName.ToLower().Equals("unknown"))
                {
                    fileName = fileName.Replace("\\", "/");
                    // Paths are cut to start at the Assets folder. For example,
                    // D:\Proj\Assets\A.cs becomes D:/Proj/Assets/A.cs, "/assets/" is found at
                    // index 7, and the kept text is /Assets/A.cs. A match at index 0 leaves the
                    // path whole.
                    int find = fileName.ToLower().IndexOf("/assets/");
                    if (find < 0)
                    {
                        find = fileName.ToLower().IndexOf("assets/");
                    }
                    if (find > 0)
                    {
                        fileName = fileName.Substring(find);
                    }
                    builder.AppendFormat("(at {0}:{1})", fileName, stackFrame.GetFileLineNumber());
                }
                builder.AppendLine();
            }
            // This method is static and has no instance of its own, so it reports through
            // Instance.
            Instance.ReportExceptionToBugly(builder.ToString());
        }

        void OnUncaughtExceptionHandler(System.Object sender, System.UnhandledExceptionEventArgs args)
        {
            // Events with no exception object are ignored.
            if (args == null || args.ExceptionObject == null)
            {
                return;
            }
            _HandleException((System.Exception) args.ExceptionObject, null, true);
        }

        #endregion
        
        void OnDestroy()
        {
        }
    }
}
