using UnityEngine;
using System.Collections.Generic;

/////////////NATIVE NOTIFICATIONS
/// This instance will listen to native notifications fired in the plugin when they pop up while the notification screen is present and open.
/// When the notifications get pressed while the notification screen is open, you will get the data from the notification here in the OnNotificationClicked method.
/// This was made to keep the Native Notification Handler simple.

#if UNITY_EDITOR || UNITY_ANDROID || UNITY_WP8
public class NativeNotificationListener : MonoBehaviour
{
    public bool debug = true;
    
	private static bool _instanceFound = false; 
	void Awake()
	{
        // Retain game object so that when scenes change we can still listen to the native notification handler on the Android instance
		NativeNotificationAgent.RetainGameObject(ref _instanceFound, gameObject, null);
	}    

    void OnEnable()
    {
        NativeNotificationAgent.OnNotificationClicked += OnNotificationClicked;
    }
    
    void OnDisable()
    {
        NativeNotificationAgent.OnNotificationClicked -= OnNotificationClicked;
    }

    void OnNotificationClicked(Dictionary<string, string> notification)
    {
        if(debug)
        {
            Debug.Log(this.GetType().ToString() + "::OnNotificationClicked fired. notification.fields -> " + notification.Count);
            List<string> keys = new List<string>(notification.Keys);
            int len = keys.Count;
            for (int i = 0; i < len; i++)
            {
                string key = keys[i];                   
                if (key != null)
                {
                    string value = notification[key];
                    if (value != null)
                    {
                        Debug.Log("notification[\"" + key + "\"] -> " + value);
                    }                       
                }
            }   
        }
    }
}
#else
public class NativeNotificationListener : MonoBehaviour
{
    
}
#endif
