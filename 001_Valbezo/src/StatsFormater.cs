/*
 * Writes one saved static value into the UILabel on the same object, formatted by _format. Init is
 * not a Unity message, so another component has to call it. A missing value shows "0$", "0", "1",
 * empty text or "0:00".
 */
using UnityEngine;
using Valbezo;

public class StatsFormater : MonoBehaviour
{
	enum EFormat
	{
		E_MONEY,
		E_INT,
		E_TIME,
		E_TEXT,
		E_PLUSONE
	}
	
	[SerializeField] private string _saveEntry;
	[SerializeField] private EFormat _format = EFormat.E_TEXT;
	
	public void Init()
	{
		int i = 0;
		string str = string.Empty;
		float f = 0;
		
		switch (_format)
		{
			case EFormat.E_MONEY:			
				i = 0;
				if (!UserSettingsSystem.CurrentSave.GetStoredValue(EEnvDict.Static, _saveEntry, out i))
				{
					GetComponent<UILabel>().text = "0$";
				}
				else
				{
					GetComponent<UILabel>().text = i + "$";
				}
				break;
			case EFormat.E_INT:
				i = 0;
				if (!UserSettingsSystem.CurrentSave.GetStoredValue(EEnvDict.Static, _saveEntry, out i))
				{
					GetComponent<UILabel>().text = "0";
				}
				else
				{
					GetComponent<UILabel>().text = i+"";
				}
				break;
			case EFormat.E_PLUSONE:
				i = 0;
				if (!UserSettingsSystem.CurrentSave.GetStoredValue(EEnvDict.Static, _saveEntry, out i))
				{
					GetComponent<UILabel>().text = "1";
				}
				else
				{
					// Shows the stored count plus one, e.g. a stored 4 shows "5".
					GetComponent<UILabel>().text = (i+1) + "";
				}
				break;
			case EFormat.E_TEXT:
				str = string.Empty;
				if (!UserSettingsSystem.CurrentSave.GetStoredValue(EEnvDict.Static, _saveEntry, out str))
				{
					GetComponent<UILabel>().text = string.Empty;
				}
				else
				{
					GetComponent<UILabel>().text = str;
				}
				break;
			case EFormat.E_TIME:
				f = 0;
				if (!UserSettingsSystem.CurrentSave.GetStoredValue(EEnvDict.Static, _saveEntry, out f))
				{
					GetComponent<UILabel>().text = "0:00";
				}
				else
				{
					// Seconds shown as minutes and seconds: 125.7 gives Floor(2.095) = 2 and 125 %
					// 60 = 5, so "02:05".
					GetComponent<UILabel>().text = string.Format("{0:00}:{1:00}", Mathf.Floor(f/60), Mathf.Floor(f)%60);
				}
				break;
		default:
			break;
		}
	}
}
