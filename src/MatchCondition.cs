namespace Jalledex
{
	/// <summary>
	/// The rule that ends a race (laps, elimination). SettlementManager calls Initiation before
	/// the countdown and Execute when the race starts.
	/// </summary>
	public interface MatchCondition
	{
		int turnNumber { get; }

		void Initiation();

		void Execute();
	}
}
