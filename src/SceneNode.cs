using System.Collections;

namespace Jalledex
{
	/// <summary>
	/// Something in a race scene that Scene drives through the race: LoadResource (may return
	/// null when there is nothing to load), Initiation before the countdown, GameStart when the
	/// race starts and Finalization when it is torn down.
	/// </summary>
	public interface SceneNode
	{
		IEnumerator LoadResource();

		void Initiation();

		void Finalization();

		void GameStart();
	}
}
