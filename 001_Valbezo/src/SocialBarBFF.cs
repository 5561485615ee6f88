/*
 * The social bar of the title screen and the map: a button per social network the build enables
 * (Facebook, Odnoklassniki), each with a mark shown while the player is logged in. Refreshed when
 * a screen shows it and whenever a login or logout completes.
 */
using UnityEngine;
using Valbezo;

public class SocialBarBFF : MonoBehaviour
{
	[SerializeField]
	private GameObject _facebookButton;
	[SerializeField]
	private GameObject _facebookConnectedMark;
	[SerializeField]
	private GameObject _odnoklassnikiButton;
	[SerializeField]
	private GameObject _odnoklassnikiConnectedMark;

	void OnEnable()
	{
		FacebookSystem.Instance.loginCompletedEvent += OnLoginCompleted;
		FacebookSystem.Instance.loggedOutEvent += UpdateSocialBar;
		OdnoklassnikiSystem.Instance.loginCompletedEvent += OnLoginCompleted;
		OdnoklassnikiSystem.Instance.loggedOutEvent += UpdateSocialBar;
	}

	void OnDisable()
	{
		FacebookSystem.Instance.loginCompletedEvent -= OnLoginCompleted;
		FacebookSystem.Instance.loggedOutEvent -= UpdateSocialBar;
		OdnoklassnikiSystem.Instance.loginCompletedEvent -= OnLoginCompleted;
		OdnoklassnikiSystem.Instance.loggedOutEvent -= UpdateSocialBar;
	}

	private void OnLoginCompleted(bool success)
	{
		UpdateSocialBar();
	}

	public void UpdateSocialBar()
	{
		SetButton(_facebookButton, _facebookConnectedMark, FacebookSystem.Instance.IsEnabled, FacebookSystem.Instance.IsLoggedIn);
		SetButton(_odnoklassnikiButton, _odnoklassnikiConnectedMark, OdnoklassnikiSystem.Instance.IsEnabled, OdnoklassnikiSystem.Instance.IsLoggedIn);
	}

	private void SetButton(GameObject button, GameObject connectedMark, bool enabled, bool loggedIn)
	{
		if (button != null)
		{
			button.SetActive(enabled);
		}
		if (connectedMark != null)
		{
			connectedMark.SetActive(enabled && loggedIn);
		}
	}
}
