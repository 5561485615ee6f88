/*
 * The scene's register of cover objects, by the shoot zone they cover.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the scene's cover objects, which add themselves in Start and leave in OnDestroy, and lists
/// those of a given shoot zone. Instance goes through the scene accessor set in Awake and reads
/// null once the manager is destroyed. A cover is kept once however often it registers.
/// </summary>
public class CoverFeedbackManager : MonoBehaviour
{
	private static InGameScene.InGameSceneAccessor _accessor = null;

	private List<CoverFeedback> _coverFeedbacks = new List<CoverFeedback>();

	public static CoverFeedbackManager Instance
	{
		get { return _accessor == null ? null : _accessor.InGameSceneInstance.CoverFeedbackManagerInstance; }
	}

	void Awake()
	{
		_accessor = InGameScene.GetInGameSceneAccessor();
		_accessor.InGameSceneInstance.CoverFeedbackManagerInstance = this;
	}

	void OnDestroy()
	{
		if (_accessor != null)
		{
			_accessor.DismissAccessor();
		}
		_accessor = null;
	}

	public void Register(CoverFeedback cover)
	{
		if (!_coverFeedbacks.Contains(cover))
		{
			_coverFeedbacks.Add(cover);
		}
	}

	public void Unregister(CoverFeedback cover)
	{
		_coverFeedbacks.Remove(cover);
	}

	public IEnumerable<CoverFeedback> CoverFeedbacksOf(ShootZone zone)
	{
		// Destroyed covers are skipped; the result is a new list.
		return _coverFeedbacks.FindAll(cover => cover != null && cover.ShootZone == zone);
	}
}
