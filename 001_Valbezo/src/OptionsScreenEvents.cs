#define ANDROID_NOTIFICATION

using Valbezo;
using UnityEngine;
using Valbezo.TaskMonad;

/// <summary>
/// Manage options menu events.
/// </summary>
public class OptionsScreenEvents : MonoBehaviour
{
    [SerializeField]
    private UISlider MusicSlide = null;
    [SerializeField]
    private UISlider SoundSlide = null;
    [SerializeField]
    private UILabel HUDOrientControlText = null;
    [SerializeField]
    private UILabel _androidNotificationLabel = null;
    [SerializeField]
    private UILabel _supportAndAboutButtonLabel = null;
    [SerializeField]
    private UIPanel _aboutMenu = null;
    [SerializeField]
    private UISlider _qualitySlide = null;
    [SerializeField]
    private UILabelValbezo _qualityLabel = null;

    [SerializeField]
    private float _plusMinusDelta = 0.05f;
    private bool _androidNotificationState = true;

    private static OptionsScreenEvents _instance = null;

    private static readonly string[] _qualityLocKeys = new string[] {
        "OptionsMenu_Quality_1",
        "OptionsMenu_Quality_2",
        "OptionsMenu_Quality_3",
        "OptionsMenu_Quality_4",
        "OptionsMenu_Quality_5",
        "OptionsMenu_Quality_6",
        "OptionsMenu_Quality_7"
    };

    private void Awake()
    {
    }

    private float QualitySetting
    {
        get
        {
            float value = (int)QualityConfigSystem.Instance.CurrentConfig * (1f / (QualityConfigCount - 1));
            return value;
        }
        set
        {
            float clamped = Mathf.Clamp01(value);
            QualityConfig config = (QualityConfig)Mathf.RoundToInt(clamped * (QualityConfigCount - 1));
            QualityConfigSystem.Instance.CurrentConfig = config;
            config = QualityConfigSystem.Instance.CurrentConfig;

            if (_qualitySlide != null)
            {
                float slideValue = (int)config * (1f / (QualityConfigCount - 1));
                _qualitySlide.value = slideValue;
            }

            if (_qualityLabel != null)
            {
                _qualityLabel.KeyLoc = _qualityLocKeys[(int)config];
            }
        }
    }

    private bool DisplayQuality
    {
        get
        {
            return BuildConfigVariables.Instance.GetVariableAsBool("valbezo.quality.enabled");
        }
    }

    private void OnQualityMinusClick()
    {
        QualitySetting -= 0.2f;
    }

    private void OnQualityPlusClick()
    {
        QualitySetting += 0.2f;
    }

    public void OnQualitySliderClick()
    {
        QualitySetting = _qualitySlide.value;
    }

    private int QualityConfigCount
    {
        get
        {
            return System.Enum.GetValues(typeof(QualityConfig)).Length;
        }
    }

    private void ToggleSound(UISlider slider)
    {
        if (slider.value.Equals(0f))
        {
            slider.value = 0.5f;
        }
        else
        {
            slider.value = 0f;
        }
        Refresh();
    }

    private void OnMusicOffClick()
    {
        ToggleSound(MusicSlide);
    }

    private void OnMusicMinusClick()
    {
        MusicSlide.value -= _plusMinusDelta;

        if (!NavigationManager.IsSwitching)
        {
            MusicManager.SetVolume(MusicSlide.value);
            Refresh();
        }
    }

    private void OnMusicPlusClick()
    {
        MusicSlide.value += _plusMinusDelta;

        if (!NavigationManager.IsSwitching)
        {
            MusicManager.SetVolume(MusicSlide.value);
            Refresh();
        }
    }

    private void OnSoundOffClick()
    {
        ToggleSound(SoundSlide);
    }

    private void OnSoundPlusClick()
    {
        SoundSlide.value += _plusMinusDelta;

        if (!NavigationManager.IsSwitching)
        {
            AudioManager.SetVolume(SoundSlide.value);
            Refresh();
        }
    }

    private void OnSoundMinusClick()
    {
        SoundSlide.value -= _plusMinusDelta;

        if (!NavigationManager.IsSwitching)
        {
            AudioManager.SetVolume(SoundSlide.value);
            Refresh();
        }
    }

    public void OnSliderSoundChange()
    {
        if (!NavigationManager.IsSwitching)
        {
            AudioManager.SetVolume(SoundSlide.value);
        }
        Refresh();
    }

    public void OnSliderMusicChange()
    {
        if (!NavigationManager.IsSwitching)
        {
            MusicManager.SetVolume(MusicSlide.value);
        }
        Refresh();
    }

    private void onSwitchMiddle()
    {
        NavigationManager.Instance.AskForBannerChangeState(NavigationManager.EBanner.TopBanner, false);
        
        if (_supportAndAboutButtonLabel != null)
        {
            _supportAndAboutButtonLabel.GetComponent<UILabelValbezo>().KeyLoc = "OptionMenu_About";
        }
        Refresh();
    }

    public static void RefreshIfOpened()
    {
        if (_instance != null)
        {
            _instance.Refresh();
        }
    }

    private void Refresh()
    {
        float f = 0.0f;
        bool success = UserSettingsSystem.CurrentSave.GetStoredValue(EEnvDict.Storage, "SoundVolume", out f);
        if (!success)
        {
            f = 0.5f;
        }
        if (SoundSlide.value != f)
        {
            SoundSlide.value = f;
        }

        success = UserSettingsSystem.CurrentSave.GetStoredValue(EEnvDict.Storage, "MusicVolume", out f);
        if (!success)
        {
            f = 0.5f;
        }
        if (MusicSlide.value != f)
        {
            MusicSlide.value = f;
        }

        string screenControls = string.Empty;

        success = UserSettingsSystem.CurrentSave.GetStoredValue(EEnvDict.Storage, "ScreenControl", out screenControls);
        if (!success)
        {
            screenControls = "Left";
            UserSettingsSystem.CurrentSave.SetStoredValue(EEnvDict.Storage, "ScreenControl", screenControls);
        }
        UpdateScreenControlsprite(screenControls);

        if (QualityConfigSystem.Instance.IsEnabled)
        {
            _qualitySlide.numberOfSteps = QualityConfigCount;
            QualitySetting = QualitySetting;
        }

#if ANDROID_NOTIFICATION
        success = UserSettingsSystem.CurrentSave.GetStoredValue(EEnvDict.Storage, "AndroidNotification", out _androidNotificationState);
        if (!success)
        {
            _androidNotificationState = true;
        }
        UpdateNotificationButton();
#endif
    }

    private void onSwitchFinished()
    {
        UpdateNotificationButton();
        NavigationManager.Instance.AskForBannerChangeState(NavigationManager.EBanner.BottomBanner, false);
    }

    private void OnEnable()
    {
        _instance = this;
    }

    private void OnDisable()
    {
		UserSettingsSystem.Instance.Save();
		_instance = null;
    }

    private void onClickHudControl()
    {
        string screenControlValue;
        bool success = UserSettingsSystem.CurrentSave.GetStoredValue(EEnvDict.Storage, "ScreenControl", out screenControlValue);
        if (!success)
        {
            UserSettingsSystem.CurrentSave.SetStoredValue(EEnvDict.Storage, "ScreenControl", "Left");
            UpdateScreenControlsprite("Left");
            return;
        }

        if (screenControlValue == "Left")
        {
            UserSettingsSystem.CurrentSave.SetStoredValue(EEnvDict.Storage, "ScreenControl", "Right");
            UpdateScreenControlsprite("Right");
        }
        else
        {
            UserSettingsSystem.CurrentSave.SetStoredValue(EEnvDict.Storage, "ScreenControl", "Left");
            UpdateScreenControlsprite("Left");
        }
    }

    private void UpdateScreenControlsprite(string newvalue)
    {
        if (newvalue == "Right")
            HUDOrientControlText.text = Valbezo.ValbezoLocManager.GetLocalisation("OptionsMenu_InterfacePosition_Right");
        else
            HUDOrientControlText.text = Valbezo.ValbezoLocManager.GetLocalisation("OptionsMenu_InterfacePosition_Left");
    }

    private void OnSupportAMAClick()
    {
        NavigationManager.Instance.LaunchSwitch(this.GetComponent<UIPanel>(), _aboutMenu, ETransitionType.FromLeft);
    }

    private void OnNotificationClick()
    {
        _androidNotificationState = !_androidNotificationState;
        UpdateNotificationButton();
        OnNotificationChanged();
    }

    private void UpdateNotificationButton()
    {
#if ANDROID_NOTIFICATION
        UserSettingsSystem.CurrentSave.SetStoredValue(EEnvDict.Storage, "AndroidNotification", _androidNotificationState);
        if (_androidNotificationState)
        {
            _androidNotificationLabel.text = Valbezo.ValbezoLocManager.GetLocalisation("OptionsMenu_On");
        }
        else
        {
            _androidNotificationLabel.text = Valbezo.ValbezoLocManager.GetLocalisation("OptionsMenu_Off");
        }
#endif
    }

    private void OnNotificationChanged()
    {
    }
}
