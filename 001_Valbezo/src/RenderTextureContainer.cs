/*
 * Builds, at Awake, a unit quad mesh and a material compiled from inline shader source.
 */
using UnityEngine;

public class RenderTextureContainer : MonoBehaviour 
{

    Material _material;
	Mesh _meshPlane;

	void Awake ()
	{
		
        // Four corners at ±0.5 in the XZ plane, all normals pointing up along Y, UVs covering
        // 0..1, split into two triangles.
        _meshPlane = new Mesh();
        _meshPlane.vertices = new Vector3[]{new Vector3(-0.5f, 0, -0.5f), new Vector3(0.5f, 0, -0.5f), new Vector3(0.5f, 0, 0.5f), new Vector3(-0.5f, 0, 0.5f)};
        _meshPlane.normals = new Vector3[]{new Vector3(0.0f, 1, 0), new Vector3(0.0f, 1, 0), new Vector3(0.0f, 1, 0), new Vector3(0.0f, 1, 0)};
        _meshPlane.uv = new Vector2[]{(Vector3)new Vector3(0, 0), (Vector3)new Vector3(1, 0), (Vector3)new Vector3(1, 1), (Vector3)new Vector3(0, 1)};
        _meshPlane.triangles = new int[]{3, 1, 0, 2, 1, 3};
		
        // The pass tests and writes depth with a small offset, multiplies the texture by the
        // color, and writes only RGB, leaving alpha untouched.
        _material = new Material("Shader \"Hidden/SetAlpha3\"{\tProperties\t{\t\t_Color (\"Main Color\", Color) = (1,1,1,1)\t\t_MainTex (\"Base (RGB)\", 2D) = \"white\" {}\t}\tSubShader\t{\t\tPass\t\t{\t\t\tZTest LEqual\t\t\tOffset 0,-1\t\t\tCull Back\t\t\tZWrite On\t\t\tColor [_Color]\t\t\tBlend DstColor SrcAlpha\t\t\tColorMask RGB\t\t\tAlphaTest Off\t\t\tLighting Off\t\t\tFog { Mode Off }\t\t\tSetTexture [_MainTex]\t\t\t{\t\t\t\tcombine primary * texture\t\t\t}    \t}\t}}");
			
	}
}
