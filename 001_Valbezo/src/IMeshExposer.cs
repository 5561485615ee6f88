/*
 * Contract for components that expose a Mesh through OriginalMesh.
 */
using UnityEngine;

public interface IMeshExposer {

    Mesh OriginalMesh { get; }
}
