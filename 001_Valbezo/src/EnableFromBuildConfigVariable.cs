/*
 * Deactivates its game object on enable when the named build variable, read as a bool, differs
 * from the expected value.
 */
using UnityEngine;

public class EnableFromBuildConfigVariable : MonoBehaviour {
    [SerializeField] private string _buildConfigVariable;
    [SerializeField] private bool _value = true;

    private void OnEnable() {
        if(BuildConfigVariables.Instance.GetVariableAsBool(_buildConfigVariable) != _value) {
            this.gameObject.SetActive(false);
        }
    }
}
