// Stand-in for UnityEngine's AndroidJavaObject / AndroidJavaClass (Unity engine) and the Android activity behind them, written for this project. Not the real engine.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        internal readonly string ClassName;

        internal AndroidJavaObject(string className)
        {
            ClassName = className;
        }

        public void Call(string methodName, params object[] args)
        {
            // Any object but the activity ignores the call here, where Unity's
            // AndroidJavaObject.Call runs the named Java method on that object through JNI.
            if (this == AndroidActivity.Activity)
            {
                AndroidActivity.Receive(methodName, args);
            }
        }

        // Only the activity answers; any other Java object is not there, so the answer is default.
        public ReturnType Call<ReturnType>(string methodName, params object[] args)
        {
            if (this == AndroidActivity.Activity)
            {
                object answer = AndroidActivity.Receive(methodName, args);
                if (answer is ReturnType typed)
                {
                    return typed;
                }
            }
            return default(ReturnType);
        }

        // No native reference stands behind a wrapper here, so there is nothing to release.
        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }

        public FieldType GetStatic<FieldType>(string fieldName)
        {
            // Any other class or static field gives default here, where Unity's GetStatic reads
            // the Java static field. Here currentActivity is always the one shared activity
            // object.
            if (ClassName == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity" && AndroidActivity.Activity is FieldType activity)
            {
                return activity;
            }
            return default(FieldType);
        }
    }

    // The one Android activity: records every call and plays the ad service.
    internal static class AndroidActivity
    {
        internal static readonly AndroidJavaObject Activity = new AndroidJavaObject("com.unity3d.player.UnityPlayerActivity");
        internal static readonly List<string> Calls = new List<string>();
        internal static bool RewardReady;
        internal static string ChannelId = "dev";

        static AndroidActivity()
        {
            Engine.Resetting += Reset;
        }

        internal static void Reset()
        {
            Calls.Clear();
            RewardReady = false;
            ChannelId = "dev";
        }

        internal static object Receive(string method, object[] args)
        {
            args = args ?? new object[0];
            string[] texts = new string[args.Length];
            for (int i = 0; i < args.Length; i++)
            {
                texts[i] = args[i] == null ? "null" : Convert.ToString(args[i], CultureInfo.InvariantCulture);
            }
            string entry = method + "(" + string.Join(", ", texts) + ")";
            Calls.Add(entry);
            Console.WriteLine("[Activity] " + entry);

            switch (method)
            {
                case "CallJavaDirect":
                    return args.Length > 0 && (args[0] as string) == "IsAdRewardReady" && RewardReady;
                case "GetChannelId":
                    return ChannelId;
                case "callJava":
                    // Only this method, and only when RewardReady is set, answers the game; the
                    // answer arrives on a later frame.
                    if (args.Length > 0 && (args[0] as string) == "ShowRewardVideoAd" && RewardReady)
                    {
                        SendToUnityNextFrame("AdManager", "HandleShowReawrdResult", "AdSuccess");
                    }
                    return null;
                default:
                    return null;
            }
        }

        // Like the native UnitySendMessage: delivered on the main loop, to the active object of that name.
        private static void SendToUnityNextFrame(string objectName, string method, string message)
        {
            Action<float> handler = null;
            handler = dt =>
            {
                Engine.Updaters -= handler;
                GameObject target = GameObject.Find(objectName);
                if (target == null)
                {
                    Console.WriteLine("[Activity] SendMessage: object " + objectName + " not found");
                    return;
                }
                Engine.SendMessage(target, method, message);
            };
            Engine.Updaters += handler;
        }
    }
}
