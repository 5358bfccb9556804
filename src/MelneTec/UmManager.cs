/*
 * Static helper that sends analytics JSON to the current Android activity's sendEvent method. It
 * takes either a ready-made JSON string or a dictionary plus an event id.
 */
using LitJson;
using System.Collections.Generic;
using UnityEngine;

namespace MelneTec
{
    public class UmManager
    {
        public static AndroidJavaClass _androidBridge;


        public static void ReportUMEvent(string jsoncontent)
        {
            callAndroidEvent(jsoncontent);
        }

        /// <summary>
        /// Adds eventId to the caller's own dictionary, so the caller sees the change, and a
        /// dictionary that already holds eventId makes Add throw.
        /// </summary>
        public static void sendUmEvent(string eventId, Dictionary<string, string> eventDict)
        {
            eventDict.Add("eventId", eventId);
            string eventStr = JsonMapper.ToJson(eventDict);
            callAndroidEvent(eventStr);
        }

        static void callAndroidEvent(string eventJson)
        {
            if (_androidBridge == null)
            {
                _androidBridge = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            }

            // The activity wrapper holds a native reference; it is released after each call.
            using (AndroidJavaObject activity = _androidBridge.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                activity.Call("sendEvent", eventJson);
            }
        }
    }
}
