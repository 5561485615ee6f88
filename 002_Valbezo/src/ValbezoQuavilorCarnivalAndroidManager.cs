/*
 * Receives the rewards Java plugin's messages (UnitySendMessage to the GameObject of this name) and
 * hands each to its QuavilorCarnivalAndroidDriver.
 */
using UnityEngine;

/// <summary>
/// Logs each plugin message with its raw argument, then hands the string unchanged to the driver
/// method of the same name; nothing is parsed or checked here, so the driver alone reads the JSON
/// or result text.
/// </summary>
public class ValbezoQuavilorCarnivalAndroidManager : MonoBehaviour
{
	/// <summary>
	/// Set by the driver that created this receiver.
	/// </summary>
	internal Valbezo.QuavilorCarnivalAndroidDriver _driver = null;

	/// <summary>
	/// UnitySendMessage finds these methods by name, so renaming one silently stops its message
	/// from arriving.
	/// </summary>
	public void OnAddPrize(string jsonPrizeData)
	{
		ValbezoDebug.Log("[ValbezoQuavilorCarnivalAndroidManager] OnAddPrize(" + jsonPrizeData + ")");
		// A message that arrives before the creating driver sets _driver is only logged and then
		// lost, since nothing queues it.
		if (_driver != null)
		{
			_driver.OnAddPrize(jsonPrizeData);
		}
	}

	public void OnConnectComplete(string result)
	{
		ValbezoDebug.Log("[ValbezoQuavilorCarnivalAndroidManager] OnConnectComplete(" + result + ")");
		if (_driver != null)
		{
			_driver.OnConnectComplete(result);
		}
	}

	public void OnPrizesMarkDelivered(string result)
	{
		ValbezoDebug.Log("[ValbezoQuavilorCarnivalAndroidManager] OnPrizesMarkDelivered(" + result + ")");
		if (_driver != null)
		{
			_driver.OnPrizesMarkDelivered(result);
		}
	}

	public void OnRequestCurrentActivityComplete(string jsonResult)
	{
		ValbezoDebug.Log("[ValbezoQuavilorCarnivalAndroidManager] OnRequestCurrentActivityComplete(" + jsonResult + ")");
		if (_driver != null)
		{
			_driver.OnRequestCurrentActivityComplete(jsonResult);
		}
	}

	public void OnRequestCurrentActivityCompletionComplete(string jsonResult)
	{
		ValbezoDebug.Log("[ValbezoQuavilorCarnivalAndroidManager] OnRequestCurrentActivityCompletionComplete(" + jsonResult + ")");
		if (_driver != null)
		{
			_driver.OnRequestCurrentActivityCompletionComplete(jsonResult);
		}
	}
}
