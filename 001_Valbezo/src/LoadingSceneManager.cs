/*
 * Shows a persistent loading screen while Unity loads a scene in the background, then hides it and
 * tunes graphics for the new scene. StartLoadingLevel starts the load, shows the screen, starts
 * the HandleLoading coroutine and subscribes OnSceneIsReady to the ready event of the destination,
 * either gameplay or main menu. Update feeds progress to the slider, HandleLoading clears the
 * loading flag, and OnSceneIsReady hides the screen and, for gameplay scenes, runs TreatLowConfig.
 * All of this state is static, so one instance must have run Awake before any load starts.
 */
using UnityEngine;
using System.Collections;
using System;
using ValbezoFramework;

using System.Diagnostics;
using Debug = UnityEngine.Debug;


public class LoadingSceneManager : MonoBehaviour
{
	/// <summary>
	/// Shared by the static entry points, Update and the coroutine; it holds the operation of the
	/// most recent load.
	/// </summary>
	private static AsyncOperation _loadingLevel;
	
	public UILabel _loadingText;
	public UIRoot _root;
	public UISlider _slider;
    [SerializeField] private Camera _loadingCam;
    public GameObject _TreeModelPrefab;
	
	//for water when palid
	[SerializeField] private RenderTexture _RenderTextForCam;
	[SerializeField] private GameObject _PrefabPlaneAndCam;
	
	private static string[] ATLASTODISABLEINGAME = { "Atlas_Map", "Atlas_ProfileMenuBFF" };
	private static LoadingSceneManager _instance = null;
	/// <summary>
	/// Set when a load starts and cleared only by HandleLoading after the operation completes, so
	/// any new load in between is refused.
	/// </summary>
	private static bool _bloadingLevel = false;
	/// <summary>
	/// Starts as "MainMenu", so the first load skips the in-game exit notification.
	/// </summary>
	private static string _sCurLevelName = "MainMenu";
	private static bool _hasLoadedAScene = false;
	
	public static LoadingSceneManager Instance
	{
		get { return _instance; }
	}
	
	public static string CurrentLevelName
	{
		get { return _sCurLevelName; }
        private set { _sCurLevelName = value; }
	}

    public Camera LoadingCam
    {
        get { return _loadingCam; }
    }
	
	/// <summary>
	/// Loads a scene by name in the background, and a call made while a load is running is logged
	/// and ignored. Instance must already exist, since the coroutine runs on it.
	/// </summary>
	public static void StartLoadingLevel(string level)
	{
		if(_bloadingLevel)
		{
			ValbezoDebug.LogError("[Loading] attempting to load a level during a loading.");
			return;
		}
		
		if(CurrentLevelName != "MainMenu")
		{
            ValbezoDebug.Log("[Loading] before WillExitInGameScene");
			InGameScene.WillExitInGameScene();
            ValbezoDebug.Log("[Loading] after WillExitInGameScene");
		}
		
		CurrentLevelName = level;
		
		_hasLoadedAScene = true;

		// Application.LoadLevelAsync return and AsyncOperation that we can use to check for loading progress
		_loadingLevel = Application.LoadLevelAsync(level);
		_bloadingLevel = true;
		
		LoadingSceneManager loadingManager = (LoadingSceneManager)FindObjectOfType(typeof(LoadingSceneManager));
		if(loadingManager)
		{
			NavigationManager.SetActiveState(loadingManager._root.transform, true);
		}
		else
		{
			ValbezoDebug.LogError("[Loading] loading screen not present ! ");
		}
		
		// trigger a co-routine to manage the end of the loading
		Instance.StartCoroutine(HandleLoading());
		
		// Wait for part of the scene to be loaded and then get activated
        if (CurrentLevelName != "MainMenu")
        {
            // Gameplay scenes report readiness through WaveManager and the main menu through
            // MapMenuScreenBFF; OnSceneIsReady removes the same subscription it was added with.
            WaveManager.SceneIsReadyEvent += OnSceneIsReady; 
        }
        else
		{
			MapMenuScreenBFF.SceneIsReady += OnSceneIsReady;
		}
	}
	
	static void UnloadAtlasesInGame()
	{
		Texture[] allLoadedObjects = (Texture[])Resources.FindObjectsOfTypeAll(typeof(Texture));
		
		for(int i=0; i<allLoadedObjects.Length; i++)
		{

			if(allLoadedObjects[i].name == string.Empty)
			{
				continue;
			}
			
			foreach(string s in ATLASTODISABLEINGAME)
			{
				if(s == allLoadedObjects[i].name)
				{
					ValbezoDebug.Log("[Loading] Atlas removed : " + allLoadedObjects[i].name);
					Resources.UnloadAsset(allLoadedObjects[i]);
				}
			}
		}
	}
	
	static void ReloadAtlases()
	{
		// reload atlas
		foreach(string s in ATLASTODISABLEINGAME)
		{	
			ValbezoDebug.Log("[Loading] Atlas reloaded : " + s);
			UnityEngine.Object prefab = Resources.Load(s, typeof(Texture2D)) as UnityEngine.Object;
			if(prefab == null)
			{
				ValbezoDebug.LogError("[Loading] error when loading");
			}
		}
	}
	
	/// <summary>
	/// The object survives scene loads, so the loading screen stays up across the change it covers;
	/// its root starts hidden until StartLoadingLevel shows it.
	/// </summary>
	void Awake ()
	{
		if(_instance != null)
		{
			ValbezoDebug.LogError("[LoadingSceneManager] LoadingSceneManager obj Should be unique.");
		}
		
		_instance = this;
		DontDestroyOnLoad(this.gameObject);
		
		// Turn off this object, it will be activated when needed
		_root.gameObject.SetActive(false);
	}
	
	void Update()
	{
		if(_bloadingLevel)
		{
			if(_slider)
			{
				_slider.value = Mathf.Clamp01(_loadingLevel.progress);
			}
			
			// When leaving a gameplay scene, the screen is hidden here once the load ends;
			// otherwise hiding waits for OnSceneIsReady.
			if(_loadingLevel.isDone && _loadingLevel.progress >= 1)
			{
				if(InGameScene.IsExitingInGame)
				{
					ValbezoDebug.Log("[Loading] disable loading prefab in menu");
					NavigationManager.SetActiveState(_root.transform, false);
					WaveManager.SceneIsReadyEvent -= OnSceneIsReady;
				}
                else
                {
                    ValbezoDebug.Log("[Loading] loading finished, waiting for event");
                }
			}
		}
	}
	
	/// <summary>
	/// Hides the screen whether or not the load has finished, logs an error if called early, then
	/// unsubscribes so it runs once per load.
	/// </summary>
	private static void OnSceneIsReady()
	{
		// then only turn it off
		if(_loadingLevel.isDone && _loadingLevel.progress >= 1)
		{
			NavigationManager.SetActiveState(_instance._root.transform, false);
			ValbezoDebug.Log("[Loading] disable loading prefab in game");
		}
		else
		{
			NavigationManager.SetActiveState(_instance._root.transform, false);
			ValbezoDebug.LogError("[Loading] OnSceneIsReady is called too early !!");
		}
			
		// the scene is loaded for gameplay, we can remove the release event
        if (CurrentLevelName != "MainMenu")
		{
			WaveManager.SceneIsReadyEvent -= OnSceneIsReady;
            // Graphics reduction runs only for gameplay scenes, after the screen is hidden, and
            // the game is unpaused afterwards.
            TreatLowConfig();
            InGameScene.Paused = false;
		}
		else
		{
            MapMenuScreenBFF.SceneIsReady -= OnSceneIsReady;
            ValbezoGame.CheckMusicVolume();
		}
	}
	
	/// <summary>
	/// Objects are matched by a substring of their name, so a renamed scene object is left alone.
	/// Destroy takes effect at the end of the frame, so later searches in this method still find
	/// destroyed objects.
	/// </summary>
	private static void TreatLowConfig()
	{
		// Performances Tweek
        
        Stopwatch watch = Stopwatch.StartNew();
        	
	    Shader shader = Shader.Find("Transparent/Refractive");		
		if (!GraphConfigManagementBFF.WaterActivated)
		{		
            // Without water, the refractive shader's maximum LOD drops to 100 and foam meshes are
            // removed; with water it is set back to 5000.
            shader.maximumLOD = 100;

            UnityEngine.Object[] foams = FindObjectsOfType(typeof(MeshRenderer));
            foreach (MeshRenderer m in foams)
            {
                if (m.name.Contains("_Foam"))
                {
                    ValbezoDebug.Log("[Optim] Removed" + m.name);
                    Destroy(m.gameObject);
                }
            }
		}
        else
        {
            shader.maximumLOD = 5000;
        }
        
		if (!GraphConfigManagementBFF.GrassActivated)
		{
			UnityEngine.Object[] sprites = FindObjectsOfType(typeof(MeshRenderer));
			foreach(MeshRenderer m in sprites)
			{
				if(m.name.Contains("GrassLong"))
				{
					Destroy(m.gameObject);
				}
			}
		}

		if (!GraphConfigManagementBFF.SpriteShadowActivated)
		{
			UnityEngine.Object[] shadows = FindObjectsOfType(typeof(MeshRenderer));
			foreach(MeshRenderer m in shadows)
			{
				if(m.name.Contains("ShadowPoint"))
				{
					Destroy(m.gameObject);
				}
			}			
		}
		
		UnityEngine.Object[] lights = FindObjectsOfType(typeof(Light));
        foreach (Light l in lights)
        {
			// In low-light mode every light without a MainLight component is destroyed, main
			// lights lose their shadows, and all lights keep only the listed layers.
			if (!GraphConfigManagementBFF.LightHighDef)
			{
                if (l.GetComponent<MainLight>() == null)
                {
                    Destroy(l.gameObject);
                }
                else
                {
                    l.shadows = LightShadows.None;
                }

				// Shift binds tighter than |, so each term sets one layer bit. A missing layer
				// name gives -1, and 1 << -1 sets bit 31 because C# masks int shift counts to five
				// bits.
				l.cullingMask = 1 << LayerMask.NameToLayer("Default") | 
								1 << LayerMask.NameToLayer("Hittable") | 
								1 << LayerMask.NameToLayer("Collectible") | 
								1 << LayerMask.NameToLayer("StaticGameplayObject") | 
								1 << LayerMask.NameToLayer("Terrain") |
								1 << LayerMask.NameToLayer("Building") |
								1 << LayerMask.NameToLayer("Cover");
			}
		}
		
		UnityEngine.Object[] MainLights = FindObjectsOfType(typeof(MainLight));
		if(MainLights.Length != 1)
		{
			ValbezoDebug.LogError("[Scene] MainLight are not properly set !!");
		}
		
		if (!GraphConfigManagementBFF.TerrainHighDef)
		{
            if (TerrainManager.Instance.UseUnityTerrain)
            {
                // Pushes terrain toward coarser detail: a pixel error of 5 becomes 50 and a
                // basemap distance of 1000 becomes 100, while values already past these limits are
                // kept.
                Terrain.activeTerrain.heightmapPixelError = Mathf.Max(50, Terrain.activeTerrain.heightmapPixelError);
                Terrain.activeTerrain.basemapDistance = Mathf.Min(100, Terrain.activeTerrain.basemapDistance);
            }
			QualitySettings.softVegetation = false;
			UnityEngine.Object[] visuals = FindObjectsOfType(typeof(ParticleSystem));
			foreach(ParticleSystem m in visuals)
			{
				if(m.name.Contains("BCK_Smoke"))
				{
					Destroy(m.gameObject);
				}
			}
		}
		else
		{
			QualitySettings.softVegetation = true;
		}
		
		if (!GraphConfigManagementBFF.FogActivated)
		{
			RenderSettings.fog = false;
		}

		if(!GraphConfigManagementBFF.NativeCamera)
		{
			ValbezoDebug.Log("[GraphConfig] Set Native Camera");
			ConfigureCameraRenderTexture();
		}
		
		QualitySettings.blendWeights = BlendWeights.OneBone;
		
		if (!GraphConfigManagementBFF.NativeTextureRes)
		{
			// Each step of masterTextureLimit halves texture size, so 2 gives quarter resolution
			// and 1 half resolution.
			QualitySettings.masterTextureLimit = 2;
			ValbezoDebug.Log("[Optim] Texture Reduced : " + QualitySettings.masterTextureLimit);
		}
		else
		{
			QualitySettings.masterTextureLimit = 1;
		}

		ValbezoDebug.Log("[GraphConfig] masterTextureLimit " + QualitySettings.masterTextureLimit);
		
        if (TerrainManager.Instance.UseUnityTerrain)
        {
		    ValbezoDebug.Log("[Tree] Trees Count : " + Terrain.activeTerrain.terrainData.treeInstances.Length);
        }

        watch.Stop();
        ValbezoDebug.Log("[GraphConfig] TreatLowConfig total time : " + watch.ElapsedMilliseconds);

	}
	
	/// <summary>
	/// Draws the CameraController camera into the serialized render texture and spawns the prefab
	/// that shows it. The plane's x scale takes the UI camera aspect, so 16:9 gives (1.78, 1, 1).
	/// </summary>
	private static void ConfigureCameraRenderTexture()
	{
		CameraController camController = (CameraController)FindObjectOfType(typeof(CameraController));
		
		if(camController)
		{
			UIRoot uiRoot = (UIRoot)FindObjectOfType(typeof(UIRoot));
			
			Camera uiCam = uiRoot.GetComponentInChildren<Camera>();
	
			float aspect = uiCam.aspect;
			
			Camera worldCam = camController.GetComponent<Camera>();
		
			worldCam.targetTexture = Instance._RenderTextForCam;
			
			GameObject planeTmp = (GameObject)Instantiate(Instance._PrefabPlaneAndCam);
	
			MeshRenderer render = planeTmp.GetComponentInChildren<MeshRenderer>();
			render.transform.localScale = new Vector3(aspect,1,1);
		}
	}
	
	/// <summary>
	/// Resumes once the AsyncOperation completes and survives the scene change on the persistent
	/// instance. Returning to the main menu notifies the exit and menu managers before the flag is
	/// cleared.
	/// </summary>
	private static  IEnumerator HandleLoading()
	{
		yield return _loadingLevel;
		
		if(CurrentLevelName == "MainMenu")
		{
			ValbezoDebug.Log("[Loading] Has exited in-game scene to \"MainMenu\"");
			InGameScene.HasExitedInGameScene();
			InterstitialManager.Instance.BackFromInGame();
            GiftItemManager.Instance.BackFromInGame();
            Valbezo.WinRTLiveTilesManagerBFF.Instance.UpdateTiles();
		}
		
		_bloadingLevel = false;
	}
}
