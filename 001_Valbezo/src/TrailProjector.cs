/*
 * Uses the same dot-count and arrow math as the decal trail. All the dots are drawn by one
 * projector, whose aspect ratio and texture tiling equal the dot count, and a second projector
 * draws the arrow. Awake gives each projector its own material copy, so SetColor affects only this
 * trail.
 */
using UnityEngine;

public class TrailProjector : TrailFeedback
{
	[SerializeField] GameObject _dotProjectorObject;
	Projector _dotProjector;
	
	[SerializeField] GameObject _arrowProjectorObject;
	Projector _arrowProjector;

	void Awake () 
	{
		_dotProjector = _dotProjectorObject.GetComponentInChildren<Projector>();
		Material dotMaterial = Instantiate(_dotProjector.material) as Material;
		_dotProjector.material = dotMaterial;

		_arrowProjector = _arrowProjectorObject.GetComponentInChildren<Projector>();
		Material arrowMaterial = Instantiate(_arrowProjector.material) as Material;
		_arrowProjector.material = arrowMaterial;
	}

	public override void SetColor(Color color)
	{
		_dotProjector.material.color = color;
		// The dots take the colour as given, while the arrow gets the inverted alpha.
		_arrowProjector.material.color = new Color (color.r, color.g, color.b, 1 - color.a);
	}

	public override Vector4 Move (Vector3 startPosition, Vector3 endPosition, float maxLength)
	{
		Vector3 movement;
		
		if (endPosition == startPosition) movement = 0.01f * Vector3.forward; 
		else movement = endPosition - startPosition;
		
		float totalDistance = movement.magnitude;
		
		// The dot size is the projector's full height, twice orthographicSize.
		float actualDotSize = _dotProjector.orthographicSize * 2;
		float dubiousDotCount = (Mathf.Clamp(totalDistance, 0, maxLength) + actualDotSize * 0.5f) / actualDotSize;
		int totalDotCount = Mathf.FloorToInt(dubiousDotCount);
		
		Vector3 unitaryForwardMove = movement / totalDistance;
		unitaryForwardMove.y = 0;
		
		//Calc where to put the arrow
		Vector3 arrowPosition;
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
		_arrowProjectorObject.transform.position = arrowPosition;

		//Displays dots
		totalDotCount = Mathf.Max(1, totalDotCount);

		// The projection is stretched to the dot count and the texture repeats that many times.
		// With orthographicSize 0.5 and 4 dots, the projection is 1 unit tall and 4 wide.
		_dotProjector.aspectRatio = totalDotCount;
		_dotProjector.material.SetFloat("_XTiling", totalDotCount);

        Vector3 dotEndPos = endPosition;
        dotEndPos.y = startPosition.y;

        // The projector is centred between the first and last dot centres. With 4 dots of size 1,
        // that is 1.5 units ahead of the start.
        _dotProjectorObject.transform.position = Middle(startPosition, startPosition + unitaryForwardMove * (totalDotCount - 1) * actualDotSize);
        // dotEndPos shares the start height and the centre does too, so the projector turns only
        // horizontally.
        _dotProjectorObject.transform.LookAt(dotEndPos);
		_arrowProjectorObject.transform.LookAt(startPosition);
		
		return new Vector4(arrowPosition.x, arrowPosition.y, arrowPosition.z, totalDistance);
	}

    Vector3 Middle(Vector3 start, Vector3 end)
    {
        return start + 0.5f * (end - start);
    }
}
