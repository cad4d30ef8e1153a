namespace Jalledex
{
	/// <summary>
	/// How a kart left the race: destroyed by damage or knocked out by the elimination rule.
	/// </summary>
	public enum DeathType
	{
		None,
		Destroy,
		Elimination,
	}
}
