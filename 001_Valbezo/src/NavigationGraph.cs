/*
 * Maps each BoxCollider under this object, paired with a direction, to the nearest collider lying
 * that way, using only world x and y. Start collects the colliders and runs AllDirection for each
 * one. AllDirection classifies every offset with Slope and GetDirection and keeps the closest
 * collider per direction. OnDrawGizmos draws the links once Start has run.
 */
using UnityEngine;
using System.Collections.Generic;

public class NavigationGraph : MonoBehaviour
{
	enum EDirection
	{
		E_LEFT,
		E_RIGHT,
		E_TOP,
		E_BOT,
		E_STAY
	};

	/// <summary>
	/// Keyed by (source collider, direction); a missing key means no collider lies in that
	/// direction.
	/// </summary>
	Dictionary<KeyValuePair<BoxCollider, EDirection>, BoxCollider> directions;
	BoxCollider[] buttons;

	void Start ()
	{
		// The map is recreated here, so calling Start again through CreateXML rebuilds it instead
		// of failing on duplicate keys in AllDirection.
		directions = new Dictionary< KeyValuePair<BoxCollider, EDirection>, BoxCollider>();
		buttons = GetComponentsInChildren<BoxCollider>();
		foreach(BoxCollider b in buttons)
		{
			float x0 = b.transform.position.x;
			float y0 = b.transform.position.y;
			
			AllDirection(x0, y0, b);
		}
	}

	public void CreateXML(string filename)
	{
		Start();
	}

	public void LoadXML(string filename)
	{
	}

	BoxCollider getButton(string name)
	{
		// Compares the given text with each collider's ToString and returns the first match, or
		// null.
		foreach(BoxCollider b in buttons)
		{
			if(b.ToString() == name)
				return b;
		}
		
		return null;
	}

	EDirection GetEDirection(string name)
	{
		if("E_LEFT" == name)
			return EDirection.E_LEFT;
		else if("E_RIGHT" == name)
			return EDirection.E_RIGHT;
		else if("E_TOP" == name)
			return EDirection.E_TOP;
		else if("E_BOT" == name)
			return EDirection.E_BOT;
		else
			return EDirection.E_STAY;
	}

	void OnDrawGizmos()
	{
		if(buttons == null)
			return;

		foreach(BoxCollider b in buttons)
		{
			EDirection direction = EDirection.E_RIGHT;
			KeyValuePair<BoxCollider, EDirection> key = new KeyValuePair<BoxCollider, EDirection>(b, direction);
			if(directions.ContainsKey(key))
			{
				Gizmos.color = Color.red;
				// Right and top links are shifted by a small offset so they stay visible beside
				// the left and bottom links drawn back along the same pair.
				Gizmos.DrawLine( TranslatePositionRight(b) + new Vector3(0.015f,0.015f,0.015f), TranslatePositionLeft(directions[key]) + new Vector3(0.015f,0.015f,0.015f));
			}

			direction = EDirection.E_LEFT;
			key = new KeyValuePair<BoxCollider, EDirection>(b, direction);
			if(directions.ContainsKey(key))
			{
				Gizmos.color = Color.green;
				Gizmos.DrawLine( TranslatePositionLeft(b), TranslatePositionRight(directions[key]) );
			}

			direction = EDirection.E_TOP;
			key = new KeyValuePair<BoxCollider, EDirection>(b, direction);
			if(directions.ContainsKey(key))
			{
				Gizmos.color = Color.blue;
				Gizmos.DrawLine( TranslatePositionTop(b) + new Vector3(0.015f,0.015f,0.015f), TranslatePositionBot(directions[key]) + new Vector3(0.015f,0.015f,0.015f));
			}

			direction = EDirection.E_BOT;
			key = new KeyValuePair<BoxCollider, EDirection>(b, direction);
			if(directions.ContainsKey(key))
			{
				Gizmos.color = Color.cyan;
				Gizmos.DrawLine( TranslatePositionBot(b), TranslatePositionTop(directions[key]) );

			}
		}
	}

	Vector3 TranslatePositionRight(BoxCollider button)
	{
		Vector3 pos = button.transform.position;
		if(button.size.x < 1000.0f || button.size.y < 1000.0f )
		{
			pos.Set( pos.x, pos.y, pos.z );
		}
		return pos;
	}

	Vector3 TranslatePositionLeft(BoxCollider button)
	{
		Vector3 pos = button.transform.position;
		if(button.size.x < 1000.0f || button.size.y < 1000.0f )
		{
			pos.Set( pos.x, pos.y, pos.z );
		}
		return pos;
	}

	Vector3 TranslatePositionTop(BoxCollider button)
	{
		Vector3 pos = button.transform.position;
		if(button.size.x < 1000.0f || button.size.y < 1000.0f )
		{
			pos.Set( pos.x, pos.y, pos.z );
		}
		return pos;
	}

	Vector3 TranslatePositionBot(BoxCollider button)
	{
		Vector3 pos = button.transform.position;
		if(button.size.x < 1000.0f || button.size.y < 1000.0f )
		{
			pos.Set( pos.x, pos.y, pos.z );
		}
		return pos;
	}


	void AllDirection(float xCurrent, float yCurrent, BoxCollider buttonCurrent)
	{
		// Holds the best distance per direction for this one source only.
		Dictionary<EDirection, double> directionDistance = new Dictionary<EDirection, double>();

		foreach(BoxCollider b in buttons)
		{
			float x = b.transform.position.x - xCurrent;
			float y = b.transform.position.y - yCurrent;

			double distance = Distance(x, y);

			// The source itself has offset (0, 0) and lands in E_STAY, so every collider gets an
			// E_STAY entry.
			EDirection direction = GetDirection( Slope(x, y), x, y );

			KeyValuePair<BoxCollider, EDirection> key = new KeyValuePair<BoxCollider, EDirection>(buttonCurrent, direction);

			if(directionDistance.ContainsKey(direction) )
			{
				if(distance < directionDistance[direction])
				{
					directionDistance[direction] = distance;
					directions[key] = b;
				}
			}
			else
			{
				// The first collider seen in a direction is added; later ones replace it only when
				// strictly closer, so ties keep the earlier child.
				directions.Add(key, b);
				directionDistance.Add(direction, distance);
			}
		}

	}

	double Distance( float x, float y )
	{
		float d = ( x * x) + ( y * y);
		return Mathf.Sqrt(d);
	}

	// m = deltaY / deltaX = (y2 - y1) / (x2 - x1)
	double Slope(float x, float y)
	{

		// A zero x offset gives slope 0 here; GetDirection then overrides it as vertical.
		double slope = 0.0f;

		if(x != 0)
			slope = y / x;

		return slope;
	}

	EDirection GetDirection(double slope, float x, float y)
	{
		// A slope of exactly 1 or -1 counts as both, so diagonals go to the first matching test:
		// (1, 1) and (1, -1) are right, (-1, 1) is top, (-1, -1) is left.
		bool isHorizontal = (slope <= 1.0d && slope >= -1.0d);
		bool isVertical = (slope >= 1.0d || slope <= -1.0d );

		if(x == 0)
		{
			isHorizontal = false;
			isVertical = true;
		}else if(y == 0)
		{
			isHorizontal = true;
			isVertical = false;
		}
	
		if(x == 0 && y == 0)
			return EDirection.E_STAY;
		else if( x >= 0.0f && isHorizontal )
			return EDirection.E_RIGHT;
		else if( y >= 0.0f && isVertical )
			return EDirection.E_TOP;
		else if( x <= 0.0f && isHorizontal )
			return EDirection.E_LEFT;
		else if( y <= 0.0f && isVertical )
			return EDirection.E_BOT;

		return EDirection.E_STAY;
	}


	void Update ()
	{
	}
}
