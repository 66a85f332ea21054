using UnityEngine;
using System.Collections;

/// <summary>
/// Twitter sharing test screen, drawn as a three-column grid of buttons.
/// </summary>
public class TwitterSNSTest : MonoBehaviour 
{
	/// <summary>
	/// Three columns plus four 10-pixel gaps fit the shorter screen side. For example, 640 gives
	/// (640 - 40) / 3 = 200. This is computed once, when the component wakes (Unity does not let a
	/// constructor read the screen).
	/// </summary>
	private float _buttonWidth;
	private float _buttonHeight = 60;

	void Awake()
	{
		_buttonWidth = (Mathf.Min(Screen.height, Screen.width) - 40.0f) / 3.0f;
	}
	
	void OnGUI()
	{
		if(GUI.Button(new Rect(10, 10, _buttonWidth, _buttonHeight), "Post Message\n(Without Link)"))
		{
			// Random.value makes repeated test posts differ from each other.
			TwitterSNS.Instance().PostMessage("This is a test message. (TEST MSGID: " + Random.value + ")");
		}
		
		if(GUI.Button(new Rect(20 + _buttonWidth, 10, _buttonWidth, _buttonHeight), "Post Message\n(With Link)"))
		{
			TwitterSNS.Instance().PostMessage("Cool unity3d plugins here. (TEST MSGID: " + Random.value + ")", "http://www.neatplug.com");
		}
		
		if(GUI.Button(new Rect(30 + 2 * _buttonWidth, 10, _buttonWidth, _buttonHeight), "Post ScreenShot"))
		{
			TwitterSNS.Instance().PostScreenShot("ScreenShot Description");
		}
		
		if(GUI.Button(new Rect(10, 80, _buttonWidth, _buttonHeight), "Post Image"))
		{
			StartCoroutine(LoadImageFromWeb("http://www.neatplug.com/img/neatplug-app-icon.png"));
		}
		
		if(GUI.Button(new Rect(20 + _buttonWidth, 80, _buttonWidth, _buttonHeight), "Follow User"))
		{
			TwitterSNS.Instance().FollowUser("neatplug");
		}
		
		if(GUI.Button(new Rect(30 + 2 * _buttonWidth, 80, _buttonWidth, _buttonHeight), "Login"))
		{
			TwitterSNS.Instance().Login();
		}
		
		if(GUI.Button(new Rect(10, 150, _buttonWidth, _buttonHeight), "Logout"))
		{
			TwitterSNS.Instance().Logout();
		}
		
		if(GUI.Button(new Rect(20 + _buttonWidth, 150, _buttonWidth, _buttonHeight), "Is User Logged In?"))
		{
			Debug.Log("TwitterSNS.Instance().IsUserLoggedIn(): " + TwitterSNS.Instance().IsUserLoggedIn());
		}
	}
	
	void Update()
	{
		// Close application when ESC key is pressed on desktop platform
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			Application.Quit();
		}
	}
	
	private IEnumerator LoadImageFromWeb(string url)
	{
		WWW www = new WWW(url);	
		// The image is posted only after the download has finished, and only when it succeeded.
		yield return www;
		if (www.error != null)
		{
			Debug.Log("Image download failed: " + www.error);
			yield break;
		}
		
		byte[] imgBytes = www.bytes;
		TwitterSNS.Instance().PostImage(imgBytes, "Image description");
	}
}
