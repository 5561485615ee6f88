/*
 * Darkens the scene seen by its camera, while enabled, except the highlighted objects and the
 * pastilles (lit zones placed by a matrix: position, rotation and size). The effect is not drawn
 * here, so the objects AddIgnored would keep out of it need no record. A pastille removed with fade
 * dims out over `_pastilleFadeDuration` seconds before it is dropped. Added to the game camera by
 * the tutorials.
 */
using System.Collections.Generic;
using UnityEngine;

public class SceneDownlight : MonoBehaviour
{
	public class Pastille
	{
		public Matrix4x4 transform = Matrix4x4.identity;
		public float alpha = 1.0f;
	}

	[SerializeField]
	private float _pastilleFadeDuration = 0.5f;

	private bool _enabled = false;
	private List<GameObject> _highlighted = new List<GameObject>();
	private List<Pastille> _pastilles = new List<Pastille>();
	private List<Pastille> _fadingPastilles = new List<Pastille>();

	public bool Enable
	{
		get { return _enabled; }
		set
		{
			_enabled = value;
			ValbezoDebug.Log("[SceneDownlight] " + (value ? "on" : "off") + ", " + _highlighted.Count + " highlighted");
		}
	}

	public void AddHighlighted(GameObject go)
	{
		if(go != null && !_highlighted.Contains(go))
		{
			_highlighted.Add(go);
		}
	}

	public void RemoveHighlighted(GameObject go)
	{
		_highlighted.Remove(go);
	}

	public void AddIgnored(GameObject go)
	{
	}

	public Pastille AddPastille()
	{
		Pastille pastille = new Pastille();
		_pastilles.Add(pastille);
		return pastille;
	}

	public void RemovePastilleWithFade(Pastille pastille)
	{
		if(pastille != null && _pastilles.Remove(pastille))
		{
			_fadingPastilles.Add(pastille);
		}
	}

	private void Update()
	{
		float fadeStep = _pastilleFadeDuration > 0.0f ? Time.deltaTime / _pastilleFadeDuration : 1.0f;
		foreach(Pastille pastille in _fadingPastilles)
		{
			pastille.alpha -= fadeStep;
		}
		_fadingPastilles.RemoveAll(p => p.alpha <= 0.0f);
	}
}
