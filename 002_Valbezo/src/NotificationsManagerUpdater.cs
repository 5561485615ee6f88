/*
 * Frame hook of the static NotificationsManager: created by it, kept across scene loads.
 */
using UnityEngine;

public class NotificationsManagerUpdater : MonoBehaviour
{
	void Update()
	{
		NotificationsManager.Update();
	}

	void LateUpdate()
	{
		NotificationsManager.LateUpdate();
	}
}
