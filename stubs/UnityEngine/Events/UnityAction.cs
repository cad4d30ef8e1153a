// Engine stand-in: UnityEngine.Events.UnityAction delegates (0 to 2 arguments).
namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
}
