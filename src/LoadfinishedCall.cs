namespace Jalledex
{
	/// <summary>
	/// Account data that sets itself up once the account is loaded or created, after the tables.
	/// </summary>
	public interface LoadfinishedCall
	{
		void OnLoaded();
	}
}
