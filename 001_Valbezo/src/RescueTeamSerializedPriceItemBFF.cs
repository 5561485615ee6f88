/*
 * A shop entry for the rescue-team consumable. It hides itself when a rescue finishes, and on
 * purchase it uses the item and resumes the waves. It listens for the rescue-finished event only
 * while enabled. Two flags track this listener and the scene-exit listener, so disabling, leaving
 * the scene and destruction each unsubscribe only what is still registered.
 */
using System.Linq;

using UnityEngine;

public class RescueTeamSerializedPriceItemBFF : SerializedPriceEntry
{
	private bool _listeningEvent	 		= false;
	private bool _registeredOnExitScene		= false;

	#region Unity's methods
	private void OnDestroy()
	{
		// Reuses the scene-exit cleanup so a destroyed entry leaves no handlers on the static
		// events.
		if ( _registeredOnExitScene )
		{
			this.OnStartExitScene();
		}
	}

	private void Awake()
	{
		InGameScene.StartExitInGameSceneEvent += OnStartExitScene;
		_registeredOnExitScene = true;
	}

	private void OnEnable()
	{
		if ( !_listeningEvent )
		{
			WaveManager.RescueTeamHasFinishedEvent += HandleRescueTeamHasFinishedEvent;
		}
		else
		{
			// A second enable without a disable in between is logged, and the handler is not added
			// twice.
			ValbezoDebug.LogError( "[RescueTeamSerializedPriceItem] already listening event! This should not happen!" );
		}
		_listeningEvent = true;
	}

	private void OnDisable()
	{
		if ( _listeningEvent )
		{
			WaveManager.RescueTeamHasFinishedEvent -= HandleRescueTeamHasFinishedEvent;
		}
		_listeningEvent = false;
	}

	private void OnStartExitScene()
	{
		if ( _listeningEvent )
		{
			WaveManager.RescueTeamHasFinishedEvent -= HandleRescueTeamHasFinishedEvent;
		}
		_listeningEvent = false;
		InGameScene.StartExitInGameSceneEvent -= OnStartExitScene;
		_registeredOnExitScene = false;
	}
	#endregion

	#region - Overriding methods
	protected override void ExtraBuyButtonClick()
	{
		this.CallRescueTeam();
	}

	void OnTryToBuyRescueTeam()
	{
		if ( !NotificationsManager.DisplayingPopup )
		{
			// The buy click is forwarded only while no popup is displayed.
			base.SendMessage( "OnBuyButtonClick" );
		}
	}
	#endregion

	#region - Event handlers
	void HandleRescueTeamHasFinishedEvent (bool bVictory, WaveManager.MissionDescription missionDescription)
	{
		if ( HUDInGameBFFControl.Instance != null )
		{
			HUDInGameBFFControl.Instance.EndRescueTeam();
		}
		this.gameObject.SetActive( false );
	}
	#endregion

	#region - Custom - Rescue team
	void CallRescueTeam()
	{
		// Detached here before deactivating; the OnDisable that follows also removes it, which C#
		// treats as a no-op.
		WaveManager.RescueTeamHasFinishedEvent -= HandleRescueTeamHasFinishedEvent;

		HUDInGameBFFControl.Instance.EndRescueTeam();
		this.gameObject.SetActive( false );
		Valbezo.GameItem gameItem = base.ShopEntry.GameItems.First();
		if ( gameItem != null && gameItem.Use() )
		{
			ValbezoDebug.Log( "[RescueTeam] Calling rescue team." );
			// The waves are continued in both branches, even when the item could not be used.
			WaveManager.Instance.Continue();
		}
		else
		{
			ValbezoDebug.LogError( "[RescueTeam] Not able to use rescue team consumable! Calling rescue team anyway! Is shop item null? " + (gameItem==null) );
			WaveManager.Instance.Continue();
		}
	}
	#endregion
}
