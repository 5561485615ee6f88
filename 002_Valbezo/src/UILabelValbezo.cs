/*
 * A localised label: the UILabel on the same object shows the text of KeyLoc in the current
 * language, and is written again when the language changes. An empty key leaves the text to
 * whoever sets it (screens that compose their own text clear the key first).
 */
using UnityEngine;
using Valbezo;

public class UILabelValbezo : MonoBehaviour
{
	[SerializeField]
	private string _keyLoc = string.Empty;

	public string KeyLoc
	{
		get { return _keyLoc; }
		set
		{
			_keyLoc = value ?? string.Empty;
			Localise();
		}
	}

	void OnEnable()
	{
		ValbezoLocManager.EventLanguageHasChangedForGUI += Localise;
		Localise();
	}

	void OnDisable()
	{
		ValbezoLocManager.EventLanguageHasChangedForGUI -= Localise;
	}

	private void Localise()
	{
		UILabel label = GetComponent<UILabel>();
		if (label != null && _keyLoc.Length > 0)
		{
			label.text = ValbezoLocManager.GetLocalisation(_keyLoc);
		}
	}
}
