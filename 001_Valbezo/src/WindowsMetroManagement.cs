/*
 * Declares camera, pause-menu flag, camera-list, logo texture and pause text style fields, with no
 * methods.
 */
using UnityEngine;
using System.Collections.Generic;
using Valbezo;

public class WindowsMetroManagement : MonoBehaviour 
{
	Camera					_cam;
	Camera					_PauseCamera;

	bool					_bDisplayPauseMenu	= false;

	List<Camera>			_CamList;

	[SerializeField]
	Texture2D		_LogoText;
	
	[SerializeField]
	GUIStyle		_PauseTextStyle;

}
