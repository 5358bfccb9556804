/*
 * Sends a vibration request to the Android activity: iphoneVibrate turns the duration into text
 * and passes it to callAndroidEvent, which invokes a Java method called callJava on the current
 * activity.
 */
using UnityEngine;


/*
 * 主要用于实现Android震动。
 */
namespace Assets.MelneTec
{
    public class GarvaTor : MonoBehaviour
    {

     public static  AndroidJavaClass _androidBridge = null;

        void Start()
        {

        }
        void Update()
        {

        }

        public static void iphoneVibrate(long milliseconds)
        {
            Debug.Log("iphoneVibrate");
            string eventArg = milliseconds.ToString();
            callAndroidEvent("iphoneVibrate", eventArg);

        }

        public static void callAndroidEvent(string eventString, string eventArg)
        {

            if (_androidBridge == null)
            {
                // Built once and kept in the static field for later calls.
                _androidBridge = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            }

            _androidBridge.GetStatic<AndroidJavaObject>("currentActivity").Call("callJava", eventString, eventArg);

        }
    }
}
