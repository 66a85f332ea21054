using UnityEngine;
using System.Collections.Generic;

#if UNITY_EDITOR || UNITY_ANDROID || UNITY_IOS
public class TwitterSNSListener : MonoBehaviour
{	
	public bool debug = true;
	private static bool _instanceFound = false; 
	void Awake()
	{
		TwitterSNSAgent.RetainGameObject(ref _instanceFound, gameObject, null);
		TwitterSNS.Instance();
	}
	
	void OnEnable()
	{
		TwitterSNSAgent.OnUserLoggedIn += OnUserLoggedIn;
		TwitterSNSAgent.OnUserFailedToLogIn += OnUserFailedToLogIn;
		TwitterSNSAgent.OnUserLoggedOut += OnUserLoggedOut;
		TwitterSNSAgent.OnScreenShotPosted += OnScreenShotPosted;
		TwitterSNSAgent.OnFailedToPostScreenShot += OnFailedToPostScreenShot;
		TwitterSNSAgent.OnMessagePosted += OnMessagePosted;
		TwitterSNSAgent.OnFailedToPostMessage += OnFailedToPostMessage;
		TwitterSNSAgent.OnUserInfoArrived += OnUserInfoArrived;
		TwitterSNSAgent.OnFailedToGetUserInfo += OnFailedToGetUserInfo;
		TwitterSNSAgent.OnUserTimelineDataArrived += OnUserTimelineDataArrived;
		TwitterSNSAgent.OnFailedToGetUserTimelineData += OnFailedToGetUserTimelineData;
		TwitterSNSAgent.OnImagePosted += OnImagePosted;
		TwitterSNSAgent.OnFailedToPostImage += OnFailedToPostImage;
		TwitterSNSAgent.OnUserFollowed += OnUserFollowed;
		TwitterSNSAgent.OnFailedToFollowUser += OnFailedToFollowUser;
	}
	
	void OnDisable()
	{
		TwitterSNSAgent.OnUserLoggedIn -= OnUserLoggedIn;
		TwitterSNSAgent.OnUserFailedToLogIn -= OnUserFailedToLogIn;
		TwitterSNSAgent.OnUserLoggedOut -= OnUserLoggedOut;
		TwitterSNSAgent.OnScreenShotPosted -= OnScreenShotPosted;
		TwitterSNSAgent.OnFailedToPostScreenShot -= OnFailedToPostScreenShot;
		TwitterSNSAgent.OnMessagePosted -= OnMessagePosted;
		TwitterSNSAgent.OnFailedToPostMessage -= OnFailedToPostMessage;
		TwitterSNSAgent.OnUserInfoArrived -= OnUserInfoArrived;
		TwitterSNSAgent.OnFailedToGetUserInfo -= OnFailedToGetUserInfo;
		TwitterSNSAgent.OnUserTimelineDataArrived -= OnUserTimelineDataArrived;
		TwitterSNSAgent.OnFailedToGetUserTimelineData -= OnFailedToGetUserTimelineData;	
		TwitterSNSAgent.OnImagePosted -= OnImagePosted;
		TwitterSNSAgent.OnFailedToPostImage -= OnFailedToPostImage;
		TwitterSNSAgent.OnUserFollowed -= OnUserFollowed;
		TwitterSNSAgent.OnFailedToFollowUser -= OnFailedToFollowUser;
	}	
	
	void OnUserLoggedIn()
	{
		if(debug)
		{
			Debug.Log(this.GetType().ToString() + " - OnUserLoggedIn() Fired.");
		}
	}
	
	void OnUserFailedToLogIn(string err)
	{
		if(debug)
		{
			Debug.Log(this.GetType().ToString() + " - OnUserFailedToLogIn() Fired. Error: " + err);			
		}
	}
	
	void OnUserLoggedOut()
	{
		if(debug)
		{
			Debug.Log(this.GetType().ToString() + " - OnUserLoggedOut() Fired.");		
		}
	}	
	
  	void OnScreenShotPosted()
	{
		if(debug)
		{
			Debug.Log(this.GetType().ToString() + " - OnScreenShotPosted() Fired.");
		}
	}
	
	void OnFailedToPostScreenShot(string err)
	{
		if(debug)
		{
			Debug.Log(this.GetType().ToString() + " - OnFailedToPostScreenShot() Fired. Error: " + err);			
		}
	}
	
  	void OnImagePosted()
	{
		if(debug)
		{
			Debug.Log(this.GetType().ToString() + " - OnImagePosted() Fired.");
		}
	}
	
	void OnFailedToPostImage(string err)
	{
		if(debug)
		{
			Debug.Log(this.GetType().ToString() + " - OnFailedToPostImage() Fired. Error: " + err);			
		}
	}	
	
	void OnMessagePosted()
	{
		if(debug)
		{
			Debug.Log(this.GetType().ToString() + " - OnMessagePosted() Fired.");
		}
	}
	
	void OnFailedToPostMessage(string err)
	{
		if(debug)
		{
			Debug.Log(this.GetType().ToString() + " - OnFailedToPostMessage() Fired. Error: " + err);			
		}
	}	
	
	void OnUserTimelineDataArrived(List<TwitterTimelineStatus> statuses)
	{
		if(debug)
		{
			Debug.Log(this.GetType().ToString() + " - OnUserTimelineDataArrived() Fired.");	
			
			if(statuses != null)
			{				
				for(int i = 0; i < statuses.Count; i ++)
				{
					Debug.Log("StatusInfo[" + i + "]: id -> " + statuses[i].id + ", dateCreated -> " + statuses[i].dateCreated + ", text -> " + statuses[i].text);	
				}
			}		
		}
	}
	
	void OnFailedToGetUserTimelineData(string err)
	{
		if(debug)
		{
			Debug.Log(this.GetType().ToString() + " - OnFailedToGetUserTimelineData() Fired. Error: " + err);			
		}
	}
	
	void OnUserInfoArrived(TwitterUserInfo userInfo)
	{
		if(debug)
		{
			Debug.Log(this.GetType().ToString() + " - OnUserInfoArrived Fired. id -> " + userInfo.id + ", screenName -> " + userInfo.screenName);	
		}
	}
	
	void OnFailedToGetUserInfo(string err)
	{
		if(debug)
		{
			Debug.Log(this.GetType().ToString() + " - OnFailedToGetUserInfo() Fired. Error: " + err);			
		}
	}	
	
	void OnUserFollowed(string userScreenName)
	{
		if(debug)
		{
			Debug.Log(this.GetType().ToString() + " - OnUserFollowed() Fired. userScreenName: " + userScreenName);	
		}
	}
	
	void OnFailedToFollowUser(string userScreenName, string err)
	{
		if(debug)
		{
			Debug.Log(this.GetType().ToString() + " - OnFailedToFollowUser() Fired. userScreenName -> " + userScreenName + ", Error -> " + err);			
		}
	}
}

#else
public class TwitterSNSListener : MonoBehaviour
{	
}
#endif
