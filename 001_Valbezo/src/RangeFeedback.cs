/*
 * Draws a ring of dot markers on the terrain at one configured range distance around the bunker
 * start point, and can flash them with a colour pulse. Awake registers the component with the
 * in-game scene under its range kind, so GetInstance can find it. Start computes each dot's
 * terrain-following position and tilt, creates the dots under a new container and gives them one
 * shared material. BlinkFeedback restarts a timer that Update advances along an animation curve,
 * tinting every dot at once through that material. RangeData is the plain value pairing a range
 * kind with its distance.
 */
using UnityEngine;
using System.Collections.Generic;

public class RangeFeedback : MonoBehaviour
{
    /// <summary>
    /// Selects both the ring radius from StaticGameData.ranges and the slot this instance registers
    /// under.
    /// </summary>
    [SerializeField] private RangeData.ERange _eRange;
    [SerializeField] private GameObject _dotPrefab;
    [SerializeField] private float _dotSpacing = 10;
    /// <summary>
    /// Offset from a dot to each height sample; Start replaces it with half the x scale of the
    /// prefab's first child.
    /// </summary>
    private float _dotOrientationSampleDistance = 1;
    [SerializeField] private AnimationCurve _blinkingCurve = new AnimationCurve();
    [SerializeField] private Color _unblinkingColor = new Color(1,1,1,0.23f);
    [SerializeField] private Color _maxblinkingColor = new Color(1,0.5f,0,1);

    private Material _sharedMaterial;
    private bool _blinking;
    private float _blinkingTime;
    private float _blinkingDuration;
    private float _blinkingInverseDuration;
    private GameObject _container;

    /// <summary>
    /// Shared by every instance: the first Awake acquires it, and any instance's OnDestroy releases
    /// and clears it.
    /// </summary>
    private static InGameScene.InGameSceneAccessor _accessor = null;

    /// <summary>
    /// The container exists only after Start, so the getter fails before then. The setter is
    /// null-guarded and calls SetActive only on an actual change.
    /// </summary>
    public bool Activated
    {
        get
        {
            return _container.activeSelf;
        }
        set
        {
            if(_container != null && _container.activeSelf && !value)
            {
                _container.SetActive(false);
            }
            else if(_container != null && !_container.activeSelf && value)
            {
                _container.SetActive(true);
            }
        }
    }

    public static RangeFeedback GetInstance(RangeData.ERange eRange)
    {
        if (_accessor == null)
        {
            return null;
        }
        return _accessor.InGameSceneInstance.GetRange(eRange);
    }

    void OnDestroy()
    {
        if (_accessor != null )
        {
            _accessor.DismissAccessor();
        }
        _accessor = null;
    }

    void Awake()
    {
        if (_accessor == null)
        {
            _accessor = InGameScene.GetInGameSceneAccessor();
        }
        _accessor.InGameSceneInstance.RegisterRange(_eRange, this);
    }

    /// <summary>
    /// Computed placement for one dot, gathered before any dot is instantiated.
    /// </summary>
    private class RangeDot
    {
        public Vector3 position;
        public Quaternion rotation;
    }

    // Use this for initialization
    void Start()
    {
        // The blink lasts until the time of the curve's last key.
        _blinkingDuration = _blinkingCurve[_blinkingCurve.length - 1].time;
        _blinkingInverseDuration = 1 / _blinkingDuration;

        float range = StaticGameData.ranges[(int)_eRange].RangeDistance;
        _container = new GameObject("RangeBorder" + _eRange);
        _container.transform.parent = transform.parent;
        if(_dotPrefab == null)
        {
            ValbezoDebug.LogError("Range feedback has no prefab!!!");
            return;
        }
        _dotOrientationSampleDistance = _dotPrefab.transform.GetChild(0).transform.localScale.x / 2;
        // The dot count fills the circumference at the requested spacing, rounded up. Range 100
        // and spacing 10 give 628.3 / 10, so 63 dots about 5.7 degrees apart.
        int nbDots = Mathf.CeilToInt(range * 2 * Mathf.PI / _dotSpacing);
        float deltaAngle = 2 * Mathf.PI / nbDots;
        Vector3 bunkerCenter = Bunker.Instance.GetStartPoint();
        Vector3 topRightBorder = TerrainManager.Instance.RightTopBorder;
        Vector3 bottomLeftBorder = TerrainManager.Instance.LeftBottomBorder;
        //first we determine the dot reals positions
        List<RangeDot> dotTransformations = new List<RangeDot>();
        for(int i = 0; i < nbDots; ++i)
        {
            float angle = i * deltaAngle;
            Vector3 dotPosition = bunkerCenter + new Vector3(range * Mathf.Cos(angle), 0, range * Mathf.Sin(angle));
            // Dots are kept only strictly inside the terrain rectangle, so a ring that crosses the
            // edge is drawn partially.
            if (dotPosition.x > bottomLeftBorder.x && dotPosition.z > bottomLeftBorder.z && dotPosition.x < topRightBorder.x && dotPosition.z < topRightBorder.z)
            {
                Vector3 middle = dotPosition;
                Vector3 right = dotPosition + Vector3.left * _dotOrientationSampleDistance;
                Vector3 left = dotPosition - Vector3.left * _dotOrientationSampleDistance;
                Vector3 up = dotPosition + Vector3.forward * _dotOrientationSampleDistance;
                Vector3 down = dotPosition - Vector3.forward * _dotOrientationSampleDistance;
                // Heights at the centre and one sample distance either side along x and z give the
                // slopes used to tilt the dot.
                middle.y = TerrainManager.Instance.SampleHeight(dotPosition);
                right.y = TerrainManager.Instance.SampleHeight(right);
                left.y = TerrainManager.Instance.SampleHeight(left);
                up.y = TerrainManager.Instance.SampleHeight(up);
                down.y = TerrainManager.Instance.SampleHeight(down);
                float slopeRight = right.y - left.y;
                float slopeUp = up.y - down.y;
                float slopeRightMiddle = (left.y + right.y) / 2;
                float slopeDownMiddle = (down.y + up.y) / 2;

                RangeDot rangeDot = new RangeDot();
                rangeDot.position = middle;
                // Taking the highest of the centre height and the two opposite-pair averages keeps
                // the dot from sinking into the terrain on uneven ground.
                rangeDot.position.y = Mathf.Max(new float[] {slopeRightMiddle, slopeDownMiddle, middle.y });
                rangeDot.rotation = Quaternion.identity;
                // Tilts by the slope angle over a baseline of twice the sample distance, around z
                // and then x. It then yaws by 90° minus the ring angle, so each dot lies along the
                // ring's tangent.
                rangeDot.rotation *= Quaternion.AngleAxis(-Mathf.Atan2(slopeRight, _dotOrientationSampleDistance * 2) * Mathf.Rad2Deg, Vector3.forward);
                rangeDot.rotation *= Quaternion.AngleAxis(Mathf.Atan2(slopeUp, _dotOrientationSampleDistance * 2) * Mathf.Rad2Deg, Vector3.left);
                rangeDot.rotation *= Quaternion.AngleAxis((-angle + Mathf.PI / 2) * Mathf.Rad2Deg, Vector3.up);
                dotTransformations.Add(rangeDot);
            }
        }

        //We use a prefab Dot, since the terrain may change the slope of a dot we create a new dot to sample it's shape
        GameObject dotSample = (GameObject)Object.Instantiate(_dotPrefab);
        // The copied material is assigned to every dot, so one SetColor call retints the whole
        // ring.
        _sharedMaterial = new Material(dotSample.GetComponentInChildren<Renderer>().material);
        Destroy(dotSample);

        //now we create the real dots
        foreach (RangeDot dotTransformation in dotTransformations)
        {
            GameObject dot = (GameObject)Object.Instantiate(_dotPrefab);
            dot.transform.parent = _container.transform;
            // Lifted 0.3 units above the computed height and marked static; the dots are not moved
            // after this.
            dot.transform.position = dotTransformation.position + Vector3.up * 0.3f;
            dot.transform.rotation = dotTransformation.rotation;
            dot.isStatic = true;
            dot.GetComponentInChildren<Renderer>().material = _sharedMaterial;
        }

        SetColor(0);
    }

    // Update is called once per frame
    void Update()
    {
        // The blink advances only while the game is unpaused. It stops at the curve's end,
        // evaluating the last key once so the final colour is applied.
        if(_blinking && !InGameScene.Paused)
        {
            _blinkingTime += Time.deltaTime;
            if(_blinkingTime >= _blinkingDuration)
            {
                _blinkingTime = _blinkingDuration;
                _blinking = false;
            }
            float blinkingRatio = _blinkingCurve.Evaluate(_blinkingTime);
            SetColor(blinkingRatio);
        }
    }

    /// <summary>
    /// Ratio 0 gives the faint resting colour and 1 the full blink colour, written to the shader's
    /// _TintColor property.
    /// </summary>
    void SetColor(float ratio)
    {
        _sharedMaterial.SetColor("_TintColor", Color.Lerp(_unblinkingColor, _maxblinkingColor, ratio));
    }

    /// <summary>
    /// Restarts from the beginning even mid-blink. It refuses when there is no prefab, because
    /// Start returned before the shared material was created.
    /// </summary>
    public void BlinkFeedback()
    {
        if(_dotPrefab == null)
        {
            ValbezoDebug.LogError("No Dot, Unable to blink!");
            return;
        }
        _blinking = true;
        _blinkingTime = 0;
    }
}

/// <summary>
/// Plain holder; _rangeDistance defaults to 100, but the constructor always overwrites it.
/// </summary>
public class RangeData
{
    /// <summary>
    /// The values are used as indices into StaticGameData.ranges.
    /// </summary>
    public enum ERange
    {
        E_RANGE_SHORT = 0,
        E_RANGE_LONG,
        E_RANGE_INFINITY
    }

    private ERange _eRange;
    private float _rangeDistance = 100;

    public RangeData(float distance, ERange eRange)
    {
        _rangeDistance = distance;
        _eRange = eRange;
    }

    public float RangeDistance
    {
        get
        {
            return _rangeDistance;
        }
    }

    public ERange Range
    {
        get
        {
            return _eRange;
        }
    }
}
