/*
 * Marks a rectangle on the local XZ plane where air support drops can land, with a type that
 * selects crates or bombs. On Awake, a zone longer than 15 units on either side replaces itself
 * with equal strips that are each at most 15 by 15, and then destroys the original. Each zone that
 * survives registers with AirSupportManager in Start. PickARandomPosition then returns uniform
 * world points inside the zone. Gizmos show the zone's icon and, when it is selected, its outline
 * in the type's colour.
 */
using UnityEngine;
using Valbezo;

public class AirSupportDropZone : MonoBehaviour
{
    private static float _maxDropZoneSize = 15.0f;

	public EDropZoneType dropZoneType;
    public Vector2 size = Vector2.one;
    [HideInInspector]
	public float calculatedWeightedSurface;

    /// <summary>
    /// Area of the zone, taken as an absolute value so that a negative size still gives a positive
    /// surface.
    /// </summary>
    public float surface{ get{ return Mathf.Abs(size.x * size.y); } }

	void Awake()
	{
		Init ();
	}

	/// <summary>
	/// Width is split first; each strip calls Init again, so a strip that is still too deep is then
	/// split along y. For example, a 40 by 20 zone becomes three 13.33 by 20 strips, and each of
	/// those becomes two 13.33 by 10 zones.
	/// </summary>
	void Init()
	{
		if (size.x > _maxDropZoneSize)
		{
			int divider = Mathf.CeilToInt (size.x / _maxDropZoneSize);

			for (int i = 0; i < divider; ++i)
			{
				GameObject go = new GameObject(gameObject.name + "_DividedForBetterProbabilityAccuracy");
				// The offset (i - divider/2 + 0.5) centres the strips on the original: with
				// divider 3, the offsets are -1, 0 and 1 strip widths.
				go.transform.position = transform.position + (transform.right * (i - divider * 0.5f + 0.5f) * size.x / divider);
				go.transform.rotation = transform.rotation;
				go.transform.parent = transform.parent;
				go.AddComponent<AirSupportDropZone>();
				AirSupportDropZone script = go.GetComponent<AirSupportDropZone>();
				script.size = new Vector2 (size.x / divider, size.y);
				script.dropZoneType = dropZoneType;
				// AddComponent already ran the new component's Awake while its size was still the
				// default one by one, so Init must run again now that size and type are set.
				script.Init ();
			}

			// The original is destroyed during its own Awake, so its Start never runs and only the
			// pieces register with the manager.
			GameObject.DestroyImmediate (gameObject);
		}
		else if (size.y > _maxDropZoneSize)
		{
			int divider = Mathf.CeilToInt (size.y / _maxDropZoneSize);

			for (int i = 0; i < divider; ++i)
			{
				GameObject go = new GameObject(gameObject.name + "_DividedForBetterProbabilityAccuracy");
				go.transform.position = transform.position + (transform.forward * (i - divider * 0.5f + 0.5f) * size.y / divider);
				go.transform.rotation = transform.rotation;
				go.transform.parent = transform.parent;
				go.AddComponent<AirSupportDropZone>();
				AirSupportDropZone script = go.GetComponent<AirSupportDropZone>();
				script.size = new Vector2 (size.x, size.y / divider);
				script.dropZoneType = dropZoneType;
				script.Init ();
			}

			GameObject.DestroyImmediate (gameObject);
		}
	}

    void Start()
    {
        AirSupportManager airSupportManager = AirSupportManager.Instance;
        if (airSupportManager != null)
        {
            airSupportManager.RegisterDropZone(this);
        }
		else
		{
			ValbezoDebug.LogError("There is no air support manager in the scene!");
		}
    }

    public Vector3 PickARandomPosition()
    {
        Vector3 randomLocalPos = new Vector3(Random.Range(-size.x * 0.5f, size.x * 0.5f), 0.0f, Random.Range(-size.y * 0.5f, size.y * 0.5f));
        // Rotation and position are applied but scale is not, which matches the unit-scale matrix
        // used to draw the outline.
        return transform.rotation * randomLocalPos + transform.position;
    }

	public enum EDropZoneType
	{
		E_DROP_ZONE_TYPE_CRATES = 0,
		E_DROP_ZONE_TYPE_BOMBS
	}

    void OnDrawGizmos()
	{
        switch (dropZoneType)
        {
            case EDropZoneType.E_DROP_ZONE_TYPE_CRATES: Gizmos.DrawIcon(transform.position, "AirSupportDropZoneCrates.png", false);
                break;

            case EDropZoneType.E_DROP_ZONE_TYPE_BOMBS: Gizmos.DrawIcon(transform.position, "AirSupportDropZoneBombs.png", false);
                break;

            default: ValbezoDebug.LogError("Unknown EDropZoneType");
                break;
        }
	}

    void OnDrawGizmosSelected()
	{
        Matrix4x4 matrixBackup = Gizmos.matrix;

        switch (dropZoneType)
        {
            case EDropZoneType.E_DROP_ZONE_TYPE_CRATES: Gizmos.color = Color.cyan; 
                break;

            case EDropZoneType.E_DROP_ZONE_TYPE_BOMBS: Gizmos.color = new Color(1.0f, 0.41568628f, 0.0f); 
                break;

            default: Gizmos.color = Color.gray; ValbezoDebug.LogError("Unknown EDropZoneType");
                break;
        }
		
		// Drawing in local space lets a rotated zone show its real footprint; the saved matrix is
		// restored afterwards so that other gizmos are not affected.
		Gizmos.matrix *= Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one);
		
		Gizmos.DrawWireCube(Vector3.zero, new Vector3(size.x, 0.0f, size.y));
		
		Gizmos.matrix = matrixBackup;
	}
}
