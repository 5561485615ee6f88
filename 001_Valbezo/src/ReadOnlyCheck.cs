/*
 * Component with no members, flagged to run in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ReadOnlyCheck : MonoBehaviour {
}
