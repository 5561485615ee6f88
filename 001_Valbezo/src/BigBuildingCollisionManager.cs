/*
 * Keeps one shared list of oriented boxes built from registered building colliders and answers
 * whether a given oriented box overlaps any of them. The list is emptied whenever the in-game
 * scene starts exiting, so buildings must register again in each scene.
 */
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

public class BigBuildingCollisionManager {
    List<OBB3d> _obbList;

    private BigBuildingCollisionManager() {
        InGameScene.StartExitInGameSceneEvent += this.Clear;

        _obbList = new List<OBB3d>();
    }

    static BigBuildingCollisionManager _instance = null;

    public static BigBuildingCollisionManager Instance {
        get {
            return _instance ?? (_instance = new BigBuildingCollisionManager());
        }
    }

    public void Register(BoxCollider bigBuildingCollider) {
        if (bigBuildingCollider == null) {
            return;
        }

        OBB3d obb = new OBB3d(bigBuildingCollider);
        _obbList.Add(obb);
    }

    void Clear() {
        _obbList.Clear();
    }

    public bool CheckCollisionWithBigBuilding(Vector3[] axis, Vector3 center, Vector3 size) {
        OBB3d obb = new OBB3d(axis, center, size);
        // Any stops at the first overlap, and with no registered buildings the answer is false.
        return _obbList.Any(o => OBB3d.Overlap(o, obb));
    }
}
