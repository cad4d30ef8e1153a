// Engine stand-in: UnityEngine.EventSystems.AbstractEventData and BaseEventData.
namespace UnityEngine.EventSystems
{
	/// <summary>
	/// Unity's AbstractEventData has Use, Reset and used; this one is empty.
	/// </summary>
	public abstract class AbstractEventData
	{
	}

	public class BaseEventData : AbstractEventData
	{
		private readonly EventSystem m_EventSystem;

		public BaseEventData(EventSystem eventSystem)
		{
			m_EventSystem = eventSystem;
		}
	}
}
