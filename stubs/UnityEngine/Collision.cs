// Engine stand-in: UnityEngine.Collision, what OnCollisionEnter/Stay/Exit receive.
namespace UnityEngine
{
	public class Collision
	{
		internal ContactPoint[] m_Contacts = new ContactPoint[0];

		public ContactPoint[] contacts { get { return m_Contacts; } }
	}
}
