namespace Jalledex {
	/// <summary>
	/// A plain lazy singleton: the first read of Instance creates the one object with its public
	/// parameterless constructor. Managers that need a scene object (Engine, UIPanelManager) build
	/// it themselves.
	/// </summary>
	public class Singleton<T> where T : class, new() {
		private static T instance;

		public static T Instance {
			get {
				if (instance == null) {
					instance = new T();
				}
				return instance;
			}
		}
	}
}
