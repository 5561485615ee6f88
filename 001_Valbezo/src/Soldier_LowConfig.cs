/*
 * On start, strips optional detail from a soldier for low graphics settings. When the second-mesh
 * setting is off, it discards the Character's destruction-state object; when sprite shadows are
 * off, it destroys child renderers whose name contains ShadowPoint.
 */
using UnityEngine;

public class Soldier_LowConfig : MonoBehaviour {

	// Use this for initialization
	void Start () {
        if (!GraphConfigManagementBFF.SoldierSecondMeshActivated)
        {
            Character characPooled = GetComponent<Character>();
            if (characPooled)
            {
                GameObject go = characPooled.hitProperties._destructionState;
                // An active destruction object is swapped back to the healthy one before removal.
                if (go.activeInHierarchy)
                    characPooled.hitProperties._healthyState.SetActive(true);
                go.SetActive(false);
                Destroy(go);
                // Nulled so later reads see that no destruction state exists.
                characPooled.hitProperties._destructionState = null;
            }
        }

        if (!GraphConfigManagementBFF.SpriteShadowActivated)
        {
            MeshRenderer[] test = GetComponentsInChildren <MeshRenderer>();
            foreach (MeshRenderer item in test)
            {
                if (item.name.Contains("ShadowPoint"))
                {
                    Destroy(item.gameObject);
                }

            }
        }


    }

}
