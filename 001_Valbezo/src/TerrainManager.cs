/*
 * Lazily created singleton giving the bounds and ground height of the current level. It reads them
 * from the active Unity terrain when there is one, otherwise from the collider of the object
 * tagged GroundCol. A scene exit marks it uninitialized, so the next Instance access reads the new
 * level's terrain.
 */
using UnityEngine;


public class TerrainManager
{
    // Variables
    int _terrainLayerMask;

    bool _initialized = false;
    bool _useUnityTerrain = true;
    Vector3 _terrainPosition = Vector3.zero;
    Vector3 _terrainOffset = Vector3.zero;
    Vector3 _terrainRightTopBorder = Vector3.zero;
    Vector3 _terrainLeftBottomBorder = Vector3.zero;

    TerrainManager()
    {
        // Stores the layer index; SampleHeight shifts it into a bit mask.
        _terrainLayerMask = LayerMask.NameToLayer("Terrain");

        InGameScene.StartExitInGameSceneEvent += Clear;
    }


    public static TerrainManager _instance = null;
    public static TerrainManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new TerrainManager();
            }

            // Runs again after Clear, which gives a new scene fresh borders.
            if (!_instance._initialized)
            {
                _instance.Initialize();
            }

            return _instance;
        }
    }

    public bool UseUnityTerrain
    {
        // bool is readonly
        get { return _useUnityTerrain; }
    }

    public Vector3 LeftBottomBorder
    {
        get { return _terrainLeftBottomBorder; }
    }

    public Vector3 RightTopBorder
    {
        get { return _terrainRightTopBorder; }
    }

    // functions
    public void Initialize()
    {
        _useUnityTerrain = Terrain.activeTerrain != null;

        if (_useUnityTerrain)
        {
            // fill private

            _terrainPosition = Terrain.activeTerrain.transform.position;

            Vector3 terrainSize = Terrain.activeTerrain.terrainData.size;

            _terrainRightTopBorder = _terrainPosition + terrainSize;
            _terrainLeftBottomBorder = _terrainPosition;
        }
        else
        {
            GameObject terrainGao = GameObject.FindWithTag("GroundCol");
            _terrainRightTopBorder = terrainGao.collider.bounds.max;
            _terrainLeftBottomBorder = terrainGao.collider.bounds.min;
            // Both borders end up at the top of the collider's bounds.
            _terrainLeftBottomBorder.y = _terrainRightTopBorder.y;
        }

        _initialized = true;
    }

    void Clear()
    {
        _initialized = false;
    }

    public float SampleHeight(Vector3 worldPosition)
    {
        // Terrain.SampleHeight is relative to the terrain, so the terrain's y position is added.
        if (_useUnityTerrain)
        {
            // Unity function
            float terrainHeight = Terrain.activeTerrain.SampleHeight(worldPosition) + _terrainPosition.y;

            return terrainHeight;
        }
        else
        {
            RaycastHit hit;

            // Casts down from 10 units above the point over 100 units; for y = 5 that covers 15
            // down to -85.
            if (Physics.Raycast(new Ray(worldPosition + new Vector3(0f, 10f, 0f), -Vector3.up), out hit, 100.0f, 1 << _terrainLayerMask))
            {
                return hit.point.y;
            }
        }

        // Also returned when the ray misses, so 0 cannot be told apart from a real height of zero.
        return 0;

    }

}
