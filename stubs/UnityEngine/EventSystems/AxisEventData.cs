// Engine stand-in: UnityEngine.EventSystems.AxisEventData (navigation moves).
namespace UnityEngine.EventSystems
{
	public class AxisEventData : BaseEventData
	{
		public AxisEventData(EventSystem eventSystem) : base(eventSystem)
		{
		}
	}
}
