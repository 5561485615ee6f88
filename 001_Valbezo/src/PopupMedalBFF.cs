/*
 * Shows a medal result popup with a localized title and description, the earned medal or its empty
 * background, and an OK button that appears only after a delay. ShowPopup expects 5 or 7
 * arguments: a title key, a description key, an EMedal name, an earned flag as "true" or "false",
 * and text that replaces @Objective@. The optional sixth and seventh arguments name a scene
 * GameObject and a method that OnClickOK calls through SendMessage after closing. UpdateSpecific
 * adds frame time and reveals OK once the total reaches _timeBeforeAllowOk; ShowPopup resets that
 * timer.
 */
using System;
using UnityEngine;

public class PopupMedalBFF : AbstractValbezoPopup
{
    [SerializeField]
    private UILabel titleLabel = null;
    [SerializeField]
    private UILabel descLabel = null;
    [SerializeField]
    private UISprite _serviceCross = null;
    [SerializeField]
    private UISprite _serviceCrossBackground = null;
    [SerializeField]
    private UISprite _serviceStar = null;
    [SerializeField]
    private UISprite _serviceStarBackground = null;
    [SerializeField]
    private UISprite _soldierMedal = null;
    [SerializeField]
    private UISprite _soldierMedalBackground = null;
    [SerializeField]
    private UISprite _victoryAura = null;
    [SerializeField]
    private GameObject _buttonOkGameObject = null;
    /// <summary>
    /// Delay in seconds before the OK button appears.
    /// </summary>
    [SerializeField]
    private float _timeBeforeAllowOk = 1f;

    private float _timeAccu = 0f;

    /// <summary>
    /// Found by name in ShowPopup when 7 arguments are given and set to null when 5 are given.
    /// </summary>
    private GameObject _target;
    private string _targetFunctionName = string.Empty;

    private void OnClickOK()
    {
        OnFinish();

        if (_target != null)
        {
            // DontRequireReceiver means a missing method raises no error; the popup's GameObject
            // is passed as the message argument.
            _target.gameObject.SendMessage(_targetFunctionName, gameObject, SendMessageOptions.DontRequireReceiver);
        }
    }

    public override void UpdateSpecific()
    {
        // Time.deltaTime accumulates seconds, so with the default 1 the button appears about one
        // second after the show.
        _timeAccu += Time.deltaTime;
        if (_timeAccu >= _timeBeforeAllowOk)
        {
            _buttonOkGameObject.SetActive(true);
        }
    }

    public override void ShowPopup(object[] args)
    {
        if (args == null)
        {
            return;
        }

        // A wrong count only logs. Labels and medals keep their previous state, but the OK delay
        // still restarts below.
        if (args.Length != 5 && args.Length != 7)
        {
            ValbezoDebug.Log("[PopupMedal] I need a title key loc, a description key loc, a medal, a medal status (earned or not) and a string to replace in the description. You can optionally pass a target and a function name.");
        }
        else
        {
            if (titleLabel != null)
            {
                titleLabel.text = Valbezo.ValbezoLocManager.GetLocalisation(args[0] as string);
            }

            if (descLabel != null)
            {
                string label = Valbezo.ValbezoLocManager.GetLocalisation(args[1] as string);
                // The fifth argument replaces the @Objective@ token in the localized description.
                label = label.Replace("@Objective@", args[4] as string);
                descLabel.text = label;
            }
            
            // bool.Parse accepts "true" or "false" in any letter case and throws on other text.
            HideAndDisplayMedals(args[2] as string, bool.Parse(args[3] as string));

            if (args.Length == 7)
            {
                // GameObject.Find returns null when no active object has that name, and OnClickOK
                // then sends nothing.
                _target = GameObject.Find(args[5] as string);
                _targetFunctionName = args[6] as string;
            }
            else
            {
                _target = null;
            }
        }

        if (_buttonOkGameObject != null)
        {
            // Hides OK and restarts the delay timer on every show.
            _buttonOkGameObject.SetActive(false);
            _timeAccu = 0f;
        }
    }

    private void HideAndDisplayMedals(string medal, bool won)
    {
        // Hide medals
        SetActiveIfNotNull(false, _serviceCross);
        SetActiveIfNotNull(false, _serviceCrossBackground);
        SetActiveIfNotNull(false, _serviceStar);
        SetActiveIfNotNull(false, _serviceStarBackground); 
        SetActiveIfNotNull(false, _soldierMedal);
        SetActiveIfNotNull(false, _soldierMedalBackground);     

        // The victory aura depends only on the earned flag, whatever the medal.
        SetActiveIfNotNull(won, _victoryAura);

        // Display medals according to popup arguments
        ScoreManager.EMedal mdl = (ScoreManager.EMedal)Enum.Parse(typeof(ScoreManager.EMedal), medal);
        switch (mdl)
        {
            // An earned medal shows its full sprite, and an unearned one shows only its
            // background.
            case ScoreManager.EMedal.E_MEDAL_SERVICE_CROSS:
                SetActiveIfNotNull(won, _serviceCross); 
                SetActiveIfNotNull(!won, _serviceCrossBackground);
                break;
            case ScoreManager.EMedal.E_MEDAL_SERVICE_STAR:
                SetActiveIfNotNull(won, _serviceStar);
                SetActiveIfNotNull(!won, _serviceStarBackground);
                break;
            case ScoreManager.EMedal.E_MEDAL_SOLDIER_MEDAL:
                SetActiveIfNotNull(won, _soldierMedal);
                SetActiveIfNotNull(!won, _soldierMedalBackground);
                break;
        }
    }

    /// <summary>
    /// Toggles the sprite's whole GameObject, not just the sprite component, and skips unassigned
    /// references.
    /// </summary>
    private void SetActiveIfNotNull(bool active, UISprite sprite)
    {
        if (sprite != null)
        {
            sprite.gameObject.SetActive(active);
        }
    }

    public override void OnBackActionCalled()
    {
        OnClickOK();
    }
}
