namespace Jalledex
{
	/// <summary>
	/// Account data that updates itself just before the game is saved.
	/// </summary>
	public interface OnSaveGameCall
	{
		void OnSaveGame();
	}
}
