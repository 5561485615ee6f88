/*
 * Places a trooper at a set position, puts it into a shooting controller tied to the nearest shoot
 * zone and keeps it from taking damage. After a delay the trooper and its cover zones are
 * highlighted, the camera pans to it, and a popup and narrative text follow. The highlight is then
 * removed, and after another delay completion is stored, logged and saved before the next wave or
 * tutorial starts. Each step starts the next through Wait or completion callbacks, so the order is
 * fixed.
 */
using UnityEngine;
using System.Collections.Generic;


public class TutoCover : TutoManager
{
	Character _theCharacter;

	[SerializeField]
    PopupTutoBFF _popupTutoCover;

	[SerializeField]
	Vector3 _characterPosition = new Vector3(76.0f, 0.3f, -14.5f);

	[SerializeField]
	Vector3 _moveToRelativeToCharacter = new Vector3(.0f, .0f, .0f);

    [SerializeField]
    private float _timeBeforeCoverPopup = 5f;

    [SerializeField]
    NarrativeTextInfo _narrativeTextCover = new NarrativeTextInfo();

    [SerializeField]
    private float _highlightedZoneSize = 20;

    [SerializeField]
    private float _timeBeforeRemovingHighlight = 3;

    [SerializeField]
    private float _timeBeforeLaunchingFirstWave = 3;

    override public bool MissionIsNotLoosable
    {
        get { return false; }
    }

    override public bool MissionIsATuto
    {
        get { return false; }
    }   
    
    override protected void ExtraStart()
    {
        if (WaveManager.Instance != null && WaveManager.Instance.SceneIsReady)
            SceneIsReady();
        else
            WaveManager.SceneIsReadyEvent += SceneIsReady;

		// The downlight added here is later fetched by MoveToCharacter and RemoveHighlight, which
		// expect it to exist.
		CameraController.Instance.gameObject.AddComponent<SceneDownlight>();
    }

    void SceneIsReady()
	{
		WaveManager.SceneIsReadyEvent -= SceneIsReady;

		if (this == null)
			return;

		_theCharacter = WaveManager.Instance.GetACharacter(Character.ECharacterType.E_CHAR_TYPE_TROOPER).GetComponent<Character>();

		_theCharacter.transform.position = _characterPosition;

		// The controller is bound to the shoot zone closest to the configured position before it
		// is made the next active controller.
		_theCharacter.controller.GetController<CharacterControllerShooting>().InitForTuto(CoverFeedback.FindClosestShootZone(_characterPosition));
		_theCharacter.controller.SetNextController<CharacterControllerShooting>();

		// Kept invulnerable until the cover popup is shown.
		_theCharacter.takesDamage = false;

        Wait(_timeBeforeCoverPopup, MoveToCharacter);
	}

	void MoveToCharacter()
	{
        var sceneDownLight = CameraController.Instance.GetComponent<SceneDownlight>();
        sceneDownLight.Enable = true;
        sceneDownLight.AddHighlighted(_theCharacter.gameObject);
        var pastille = sceneDownLight.AddPastille();
        // The pastille follows the character's transform, scaled by _highlightedZoneSize, e.g. 20
        // by default, on every axis.
        pastille.transform = _theCharacter.transform.localToWorldMatrix * Matrix4x4.Scale(_highlightedZoneSize * Vector3.one);

        // Every cover zone of the character's destination shoot zone is highlighted, while its
        // outline object is excluded from the downlight.
        foreach (var coverZone in (_theCharacter.shootProperties.shootZoneDestination as ShootZone).CoverFeedbacks)
        {
            sceneDownLight.AddHighlighted(coverZone.gameObject);
            sceneDownLight.AddIgnored(coverZone.LocalOutlineObject);
        }

        // DisplayCoverPopup runs when the half-second camera move to the character plus the offset
        // ends.
        CameraController.Instance.MoveTo(_characterPosition + _moveToRelativeToCharacter, 0.5f, DisplayCoverPopup);
	}

    void DisplayCoverPopup()
	{
		
		DisplayPopup(_popupTutoCover, DisplayNarrativeCover);

		// Damage is turned back on as soon as the popup is requested, not when its callback runs.
		_theCharacter.takesDamage = true;
	
	}

    void DisplayNarrativeCover()
    {
        DisplayNarrativeText(_narrativeTextCover, "_narrativeTextCover");
        Wait(_timeBeforeRemovingHighlight, RemoveHighlight);
    }

    void RemoveHighlight()
    {
        // Only turns the downlight off; the highlighted objects are not removed from it.
        CameraController.Instance.GetComponent<SceneDownlight>().Enable = false;

        Wait(_timeBeforeLaunchingFirstWave, FinishTuto);
    }

    void FinishTuto()
    {
        // The flag is stored before Save so that the save writes it.
        Valbezo.UserSettingsSystem.CurrentSave.SetStoredValue(Valbezo.EEnvDict.CURRENT_ENV, "hasFinishTutoCover", true);

        Valbezo.Analytics.instance.LogEvent("tutorialCoverComplete", new Dictionary<string, string>());

        Valbezo.UserSettingsSystem.Instance.Save();

        TutoInstantiator.Instance.LaunchWaveOrNextTuto(true);
    }
}
