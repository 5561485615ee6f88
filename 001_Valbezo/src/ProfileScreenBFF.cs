/*
 * Adapts a profile menu to the features the user game service reports, and routes achievement and
 * leaderboard requests either to the service's own UI or to in-game panels.
 * HandleGameCenterButtons runs when the screen switch reaches its middle and again from the
 * sign-in callback in OnScoreloopSignIn, so it is built to be called more than once. It picks one
 * of three layouts. If either "multiple" feature is missing, it destroys objects and centres the
 * stats button. With unified leaderboards, it relabels the leaderboard entry and toggles sign-in
 * and leaderboard objects by plugin and sign-in state. Otherwise it shows or hides objects by
 * sign-in state alone.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class ProfileScreenBFF : MonoBehaviour{
	
	[SerializeField] GameObject				_statsButton;
	[SerializeField] List<GameObject>		_deactivateOnAndroid;			// Deactivated if NOT signed in
	/// <summary>
	/// Localisation keys read by the same index as _deactivateOnAndroid, so this list needs at
	/// least as many entries.
	/// </summary>
	[SerializeField] List<string>			_deactivateOnAndroidKeyLoc;

	[SerializeField] LeaderboardsScreen		_leaderboardsScreen;
	[SerializeField] AchievementsScreenBFF	_achievementsScreen;
	[SerializeField] List<GameObject>		_deactivateLeaderboards;
	
	[SerializeField] GameObject				_leaderboardLabel;	
	
	/// <summary>
	/// Stats button position used when the signed-in objects are gone or hidden; the sign-in button
	/// is also placed here.
	/// </summary>
	[SerializeField] Vector3				_statsPositionOnDisable					= Vector3.zero;
	[SerializeField] Vector3				_statsPositionOnEnable					= Vector3.zero;
	
	[SerializeField] GameObject 			_scoreloopButtonSignIn;
	[SerializeField] List<GameObject> 		_deactivateAchievementsLeaderboardScoreloop;
	
	/// <summary>
	/// Localisation key applied to the leaderboard label in the unified-leaderboards layout.
	/// </summary>
	string 	_newNameLeaderboard			= "ProfileMenu_Leaderboards";

	
	void onSwitchMiddle() 
	{
		// Handle GC buttons
		HandleGameCenterButtons();
	}
	
	//on sign in callback
	public void HandleGameCenterButtons()
	{
		// Taken when either the multiple-achievements or the multiple-leaderboards feature is
		// absent. The later branches run only when both are present.
		if (!Valbezo.UserGameCenter.Instance.HasFeature(Valbezo.EUserGameCenterFeatures.Multiple_Achievements) || !Valbezo.UserGameCenter.Instance.HasFeature(Valbezo.EUserGameCenterFeatures.Multiple_Leaderboards))
		{
			if( _scoreloopButtonSignIn != null )
			{
				_scoreloopButtonSignIn.SetActive( false );
			}

			// Deactivate GameObjects (Button & Placeholder)
			foreach( var gameobject in _deactivateOnAndroid )
			{
				// Destroy Orginal Objects to NOT able to enable them on the Editor
				Destroy(gameobject);
			}
			
			// Reposition Stats Button to the Middle
			_statsButton.transform.localPosition = _statsPositionOnDisable;

			// Reposition Stats Button Tween to the Middle
			TweenPosition tweenPos = _statsButton.GetComponent<TweenPosition>();
			// Setting both from and to to the same point keeps a running tween from moving the
			// button away from the centred position.
			if( tweenPos != null )
			{
				tweenPos.to		= _statsPositionOnDisable;
				tweenPos.from	= _statsPositionOnDisable;
			}
			else
			{
				ValbezoDebug.LogWarning("[ProfileScreen] Could not find TweenPosition component on stats button.");
			}
		}
		else if( Valbezo.UserGameCenter.Instance.HasFeature( Valbezo.EUserGameCenterFeatures.Unified_Leaderboards ) )
		{
			foreach( var gameobject in _deactivateLeaderboards )
			{
				// Destroy Orginal Objects to NOT able to enable them on the Editor
				Destroy(gameobject);
			}
			
			if( _leaderboardLabel != null )
			{
				UILabel leaderboardLabel = _leaderboardLabel.GetComponent<UILabel>();
				if( leaderboardLabel != null )
					leaderboardLabel.text = Valbezo.ValbezoLocManager.GetLocalisation( _newNameLeaderboard );
			}
			
			// With the plugin enabled, the sign-in button and the objects in the list are mutually
			// exclusive. Signed out shows only the button, and signed in shows only the objects.
			if( Valbezo.PlatformBridge.Instance.IsPluginEnabled( "com.valbezo.scoreloop" ) )
			{
				bool signedIn = Valbezo.UserGameCenter.Instance.IsSignedIn();
				
				if( _scoreloopButtonSignIn != null && _deactivateAchievementsLeaderboardScoreloop != null )
				{
					_scoreloopButtonSignIn.SetActive( !signedIn );
					
					_scoreloopButtonSignIn.transform.localPosition = _statsPositionOnDisable;
					
					for( int i=0; i<_deactivateAchievementsLeaderboardScoreloop.Count; i++ )
					{
						_deactivateAchievementsLeaderboardScoreloop[i].SetActive( signedIn );
					}
				}
			}
			else
			{
				// Without the plugin there is no sign-in path here, so the button and the
				// dependent objects are all hidden.
				if( _scoreloopButtonSignIn != null && _deactivateAchievementsLeaderboardScoreloop != null )
				{
					_scoreloopButtonSignIn.SetActive( false );
					
					for( int i=0; i<_deactivateAchievementsLeaderboardScoreloop.Count; i++ )
					{
						_deactivateAchievementsLeaderboardScoreloop[i].SetActive( false );
					}
				}
			}
		}
		else
		{
			if( !Valbezo.PlatformBridge.Instance.IsPluginEnabled( "com.valbezo.scoreloop" ) )
			{
				if( _scoreloopButtonSignIn != null )
				{
					_scoreloopButtonSignIn.SetActive( false );
				}
			}
			
			bool signedIn = Valbezo.UserGameCenter.Instance.IsSignedIn();
			
			// Each object's labels, including ones on inactive children, get the matching key's
			// text when signed in and are blanked otherwise.
			for( int i=0; i<_deactivateOnAndroid.Count; i++ )
			{
				GameObject gameObject = _deactivateOnAndroid[i];
				gameObject.SetActive(signedIn);
				
				var locLabels = gameObject.GetComponentsInChildren< UILabel >(true);
				foreach( var locLab in locLabels )
				{
					if( signedIn )
						locLab.text = Valbezo.ValbezoLocManager.GetLocalisation( _deactivateOnAndroidKeyLoc[i] );
					else
						locLab.text = string.Empty;
				}
			}
			
			// Signed in uses _statsPositionOnEnable; signed out moves the button to the same spot
			// as the other layouts.
			_statsButton.transform.localPosition = ( signedIn ? _statsPositionOnEnable : _statsPositionOnDisable );
		}
	}
	
	/// <summary>
	/// Shows both the bottom and top banners once the switch to this screen is done.
	/// </summary>
	void onSwitchFinished() 
	{
		NavigationManager.Instance.AskForBannerChangeState(NavigationManager.EBanner.BottomBanner, true);
		NavigationManager.Instance.AskForBannerChangeState(NavigationManager.EBanner.TopBanner	, true);
	}
	
	void OnOpenAchievements()
	{
		if( Valbezo.UserGameCenter.Instance.HasFeature( Valbezo.EUserGameCenterFeatures.Multiple_Achievements ) )
			Valbezo.UserGameCenter.Instance.ShowAchievementsUI();
		else
			NavigationManager.LaunchSwitchStatic(GetComponent<UIPanel>(), _achievementsScreen.GetComponent<UIPanel>(), ETransitionType.None );
	}
	
	void OpenCustomLeaderboard( Valbezo.ELeaderboardsBFF leaderboard )
	{
		// Leaderboards support multiple, so we show the requested leaderboard
		if( Valbezo.UserGameCenter.Instance.HasFeature(Valbezo.EUserGameCenterFeatures.Multiple_Leaderboards) )
		{
			// The leaderboard id is the enum member's name, for example "E_LEADERBOARD_SURVIVAL".
			Valbezo.UserGameCenter.Instance.ShowLeaderboardsUI( leaderboard.ToString() );
		}
		else
		{
			// Leaderboards doesnt support multiple then we use scoreloop and we do the existent leaderboardsScreen
			_leaderboardsScreen.setTitle( leaderboard );
			// Without the multiple-leaderboards feature, the in-game leaderboard panel is titled
			// first and then switched to with no transition.
			NavigationManager.LaunchSwitchStatic(GetComponent<UIPanel>(), _leaderboardsScreen.GetComponent<UIPanel>(), ETransitionType.None );
		}
	}

	void OnOpenLeaderboardCampaign()
	{
		OpenCustomLeaderboard( Valbezo.ELeaderboardsBFF.E_LEADERBOARD_CAMPAIGN_EASY );
	}
	
	void OnOpenLeaderboardElite()
	{
		OpenCustomLeaderboard( Valbezo.ELeaderboardsBFF.E_LEADERBOARD_CAMPAIGN_HARD );
	}
	
	void OnOpenLeaderboardSurvival()
	{
		OpenCustomLeaderboard( Valbezo.ELeaderboardsBFF.E_LEADERBOARD_SURVIVAL );
	}
	
	void OnScoreloopSignIn()
	{
		ValbezoDebug.Log( "[ProfileScreenBFF] OnScoreloopSignIn - Try Logging in" );

		// The callback reruns the layout whatever the result, so a success reveals the signed-in
		// objects and a failure leaves the signed-out layout in place.
		Valbezo.UserGameCenter.Instance.SignIn(
		delegate(Valbezo.EUserGameCenterResult result)
		{
			if( result == Valbezo.EUserGameCenterResult.OK )
				ValbezoDebug.Log( "[ProfileScreenBFF] OnScoreloopSignIn - Logging in SUCCESS" );
			else
				ValbezoDebug.Log( "[ProfileScreenBFF] OnScoreloopSignIn - Logging in FAILED" );
			
			HandleGameCenterButtons();
		});
	}
}
