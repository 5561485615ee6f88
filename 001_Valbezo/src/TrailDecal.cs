/*
 * Draws a movement trail as a row of pooled dot decals from the start toward the end, capped at
 * maxLength, with an arrow decal at the tip, and places each piece at terrain height. Awake reads
 * the dot size and material from a temporary prefab instance. It builds one material shared by
 * every dot and a private arrow material, so SetColor recolours the whole trail at once. Move
 * works out the dot count, places the dots and the arrow, and returns the arrow position with the
 * length used.
 */
using UnityEngine;

public class TrailDecal : TrailFeedback
{
    [SerializeField]
    GameObject _arrowDecal;
    
    [SerializeField]
    OrderedPoolWrapper _dotDecalPool = new OrderedPoolWrapper();
    Material _sharedDotMaterial;
    Material _arrowMaterial;
    float _dotSize = 1.0f;
    
    void InitDot(GameObject go)
    {
        go.GetComponentInChildren<MeshRenderer>().material = _sharedDotMaterial;
        Pool.DeactivateBasicFunction(go);
    }
	
	void Awake ()
    {
        GameObject tempDot = Instantiate(_dotDecalPool.Prefab) as GameObject;
        // The material is copied so that SetColor does not change objects that use the prefab's
        // own material.
        _sharedDotMaterial = Instantiate(tempDot.GetComponentInChildren<MeshRenderer>().material) as Material;
        // The mesh's local x scale is used both as the dot size and as the spacing between dots.
        _dotSize = tempDot.GetComponentInChildren<MeshRenderer>().transform.localScale.x;

        _dotDecalPool.Start(this.gameObject, InitDot, Pool.ActivateBasicFunction, Pool.DeactivateBasicFunction);
        Destroy(tempDot);

        _arrowMaterial = Instantiate(_arrowDecal.GetComponentInChildren<MeshRenderer>().material) as Material;
        _arrowDecal.GetComponentInChildren<MeshRenderer>().material = _arrowMaterial;
	}

    public override void SetColor(Color color)
    {
        // Alpha is inverted for the shader: an input alpha of 0.2 becomes 0.8.
        _sharedDotMaterial.SetColor("_MainColor", new Color(color.r, color.g, color.b, 1 - color.a));
        _arrowMaterial.SetColor("_MainColor", new Color(color.r, color.g, color.b, 1 - color.a));
    }

	public override Vector4 Move (Vector3 startPosition, Vector3 endPosition, float maxLength)
    {
        Vector3 movement;

        // When start equals end, a tiny forward vector prevents a division by zero below, and the
        // trail then points along +z.
        if (endPosition == startPosition) movement = 0.01f * Vector3.forward; 
        else movement = endPosition - startPosition;
        
        float totalDistance = movement.magnitude;
        float actualDotSize = _dotSize;
        // Adding half a dot rounds to the nearest whole dot. With a size of 1 and a distance of
        // 3.4 the count is 3.9, which floors to 3 dots, while 3.6 gives 4 dots.
        float dubiousDotCount =  (Mathf.Clamp(totalDistance, 0, maxLength) + actualDotSize * 0.5f) / actualDotSize;
        int totalDotCount = Mathf.FloorToInt(dubiousDotCount);

        Vector3 unitaryForwardMove = movement / totalDistance;
        // The y component is dropped after normalising, so on a slope each horizontal step is
        // shorter than the dot size. The dots still follow the terrain through the sampled
        // heights.
        unitaryForwardMove.y = 0;

		//Calc where to put the arrow
		Vector3 arrowPosition;
        // Example with a size of 1, maxLength 5.2 and a distance of 8: (5.2 + 0.5) floors to 5
        // dots, at 0 to 4 units, and the arrow goes at 5 units. The returned length is clamped to
        // 5.2.
        if (totalDistance >= maxLength)
        {
			totalDistance = maxLength;
			arrowPosition = startPosition + unitaryForwardMove * (float)totalDotCount * actualDotSize;
			arrowPosition.y = TerrainManager.Instance.SampleHeight(arrowPosition);
		}
        else
        {
			arrowPosition = endPosition;
        }
		_arrowDecal.transform.position = arrowPosition;
		
		//Displays dots
        totalDotCount = Mathf.Max(1, totalDotCount);

        // At least one dot is drawn, even for very short moves.
        for (int i = 0; i < totalDotCount; i++)
        {
            Vector3 dotPosition = startPosition + i * actualDotSize * unitaryForwardMove;
            dotPosition.y = TerrainManager.Instance.SampleHeight(dotPosition);

            // Points half a dot behind and ahead, each at terrain height, set the forward
            // direction so that each dot tilts with the slope.
            Vector3 backDotPosition = dotPosition - actualDotSize * 0.5f * unitaryForwardMove;
            backDotPosition.y = TerrainManager.Instance.SampleHeight(backDotPosition);

            Vector3 offDotPosition = dotPosition + actualDotSize * 0.5f * unitaryForwardMove;
            offDotPosition.y = TerrainManager.Instance.SampleHeight(offDotPosition);

			_dotDecalPool[i].transform.position = dotPosition;
            _dotDecalPool[i].transform.forward = offDotPosition - backDotPosition;
	
        }
		
        _dotDecalPool.NbInUseInstance = totalDotCount;
		// The arrow faces back toward the start.
		_arrowDecal.transform.LookAt(startPosition);
		
		// The w component carries the distance, which is clamped to maxLength when the trail was
		// capped.
		return new Vector4(arrowPosition.x, arrowPosition.y, arrowPosition.z, totalDistance);
    }
}
