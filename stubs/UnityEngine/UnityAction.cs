// Stand-in for UnityEngine.Events (engine not available here).
namespace UnityEngine.Events
{
	public delegate void UnityAction();
}
