using System.Collections;
using UnityEngine;

public class SCUtil
{
    public static void OnAndroidClassCallStatic(string className, System.Action<AndroidJavaClass, AndroidJavaObject> doing)
    {
        if (Application.platform != RuntimePlatform.Android)
        {
            return;
        }
        AndroidJavaClass player = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject activity = player.GetStatic<AndroidJavaObject>("currentActivity");
        doing(new AndroidJavaClass(className), activity);
    }

    public class ScheduleOnce
    {
        public static void CreateActive(MonoBehaviour mono, float delay, System.Action doing)
        {
            mono.StartCoroutine(WaitAndDo(delay, doing));
        }

        static IEnumerator WaitAndDo(float delay, System.Action doing)
        {
            yield return new WaitForSeconds(delay);
            doing();
        }
    }
}
