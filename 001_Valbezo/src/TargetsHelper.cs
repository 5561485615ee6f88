/*
 * Spawns one hidden practice target for each point of the attached point array and lets tutorial
 * code reveal them together. Awake builds the targets and registers the helper on the scene
 * accessor, and the static Instance reads it back from there. ActivateAndMoveCamera shows the
 * targets, pans the camera to their centre and highlights each one with a pastille on a shared
 * SceneDownlight. Each target's death removes its own highlight, AllDead reports progress, and
 * Finish hides everything once the step is over.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

[RequireComponent(typeof(EditablePointArray))]
public class TargetsHelper : MonoBehaviour
{
    [SerializeField]
    HittableTarget _targetPrefab;

    /// <summary>
    /// Static, so Instance can be read without a reference; set in Awake and cleared in OnDestroy,
    /// which also dismisses it.
    /// </summary>
    static InGameScene.InGameSceneAccessor _accessor = null;

    void OnDestroy()
    {
        _accessor.DismissAccessor();
        _accessor = null;
    }


    public static TargetsHelper Instance
    {
        get
        {
            // Returns null before any Awake has run or after OnDestroy has cleared the accessor.
            return _accessor == null ? null : _accessor.InGameSceneInstance.TargetsHelperInstance;
        }
    }

    List<TargetInfo> _targets = new List<TargetInfo>();

    [Serializable]
    class TargetInfo
    {
        [HideInInspector]
        public HittableTarget localTarget;

        [HideInInspector]
        public SceneDownlight.Pastille pastille;

        [HideInInspector]
        public Vector3 location = Vector3.zero;
    }

    void Awake()
    {
        _accessor = InGameScene.GetInGameSceneAccessor();
        _accessor.InGameSceneInstance.TargetsHelperInstance = this;
     
        var editablePointArray = GetComponent<EditablePointArray>();

        // One target per point; parenting first means localPosition places the target relative to
        // this helper rather than in world space.
        foreach (var point in editablePointArray)
        {
            var tInfo = new TargetInfo();
            tInfo.location = point;

            tInfo.localTarget = (GameObject.Instantiate(_targetPrefab) as HittableTarget);
            tInfo.localTarget.transform.parent = this.transform;
            tInfo.localTarget.transform.localPosition = tInfo.location;

            // Targets stay hidden until ActivateAndMoveCamera shows them.
            tInfo.localTarget.gameObject.SetActive(false);

            _targets.Add(tInfo);
        }

    }

    public void ActivateAndMoveCamera()
    {
        // Average world position of all targets, e.g. targets at (0,0,0) and (10,0,4) give (5,0,2)
        // as the camera destination.
        var barycentre = Vector3.zero;
        foreach (var info in _targets)
        {
            info.localTarget.gameObject.SetActive(true);
            info.localTarget.Activate();
            barycentre += info.localTarget.transform.position;
        }
        barycentre /= _targets.Count;

        CameraController.Instance.MoveTo(barycentre, 0.5f, null);

        // The downlight is created on first use and reused afterwards; TargetDied and Finish fetch
        // it again and do not create it.
        var downlight = CameraController.Instance.GetComponent<SceneDownlight>();
        if (downlight == null)
        {
            downlight = CameraController.Instance.gameObject.AddComponent<SceneDownlight>();
        }
        downlight.Enable = true;

        foreach (var tInfo in _targets)
        {
            downlight.AddHighlighted(tInfo.localTarget.gameObject);

            tInfo.pastille = downlight.AddPastille();

            // The pastille sits 0.25 local units above the target, and the x10 scale is applied
            // before that offset.
            var localMat = Matrix4x4.TRS(0.25f * Vector3.up, Quaternion.Euler(0, 0, 0), Vector3.one);
            tInfo.pastille.transform = tInfo.localTarget.transform.localToWorldMatrix * localMat * Matrix4x4.Scale(10 * Vector3.one);

            // Subscribes so that each target's death removes only its own highlight.
            tInfo.localTarget.onHittableDiedEvent += TargetDied;
        }
    }

    void TargetDied(Hittable obj)
    {
        var tInfo = _targets.Find((TargetInfo info) => { return info.localTarget == obj; });

        // Unsubscribing stops later death events from this target reaching the handler again.
        tInfo.localTarget.onHittableDiedEvent -= TargetDied;

        var downlight = CameraController.Instance.GetComponent<SceneDownlight>();
        downlight.RemoveHighlighted(tInfo.localTarget.gameObject);
        downlight.RemovePastilleWithFade(tInfo.pastille);

        tInfo.pastille = null;
    }

    public bool AllDead
    {
        get
        {
            // Also true when there are no targets, because All returns true on an empty list.
            return _targets.All((TargetInfo info) => { return !info.localTarget.IsAlive; });
        }
    }

    /// <summary>
    /// Hides every target whether alive or dead and turns the downlight off; pastilles are not
    /// faded here.
    /// </summary>
    public void Finish()
    {
        var downlight = CameraController.Instance.GetComponent<SceneDownlight>();
        downlight.Enable = false;

        foreach (var tInfo in _targets)
        {
            downlight.RemoveHighlighted(tInfo.localTarget.gameObject);
            tInfo.localTarget.gameObject.SetActive(false);
        }
    }
}
