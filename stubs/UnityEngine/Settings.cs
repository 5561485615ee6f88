// Stand-in for UnityEngine's QualitySettings, RenderSettings, Gizmos and GUI (engine not available here; nothing is drawn).
namespace UnityEngine
{
	public enum BlendWeights { OneBone = 1, TwoBones = 2, FourBones = 4 }

	public static class QualitySettings
	{
		public static int masterTextureLimit { get; set; }
		public static bool softVegetation { get; set; } = true;
		public static BlendWeights blendWeights { get; set; } = BlendWeights.FourBones;
	}

	public static class RenderSettings
	{
		public static bool fog { get; set; }
		public static Color fogColor { get; set; } = new Color(0.5f, 0.5f, 0.5f, 1f);
		public static float fogDensity { get; set; } = 0.01f;
	}

	// There is no editor: gizmo calls draw nothing, the colour and matrix are kept.
	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
		public static void DrawCube(Vector3 center, Vector3 size) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
		public static void DrawIcon(Vector3 center, string name, bool allowScaling) { }
	}

	// Immediate-mode GUI with nothing drawn; the colour is kept. A button is pressed in the frame a tap (the mouse) is
	// released inside its rectangle, which is in GUI coordinates (y from the top; screen points have y from the bottom).
	public static class GUI
	{
		public static Color color { get; set; } = Color.white;

		public static bool Button(Rect position, string text)
		{
			return Input.GetMouseButtonUp(0) && position.Contains(new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y));
		}
	}

	public class GUIStyle
	{
	}
}
