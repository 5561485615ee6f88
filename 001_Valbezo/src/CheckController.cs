/*
 * Checks whether a controller is plugged when the object wakes and again each time the application
 * returns from pause, through a static callback shared by all instances; OnDestroy removes the
 * check.
 */
using UnityEngine;

public class CheckController : MonoBehaviour
{
    public static System.Action BackFromPauseApplication = null;

	void OnApplicationPause (bool pauseStatus)
	{
        // The UI selection is cleared on both pause and resume.
        UICamera.selectedObject = null;
        if ((null != BackFromPauseApplication) && (pauseStatus == false))
        {
             BackFromPauseApplication();
        }
    }

    void Awake()
    {
        Valbezo.ControllerPlugged.CheckControllerPlugged();
        BackFromPauseApplication += Valbezo.ControllerPlugged.CheckControllerPlugged;
    }

    void OnDestroy()
    {
        BackFromPauseApplication -= Valbezo.ControllerPlugged.CheckControllerPlugged;
    }
}
