namespace Jalledex
{
	/// <summary>
	/// Data built by DataFactory from a table row and a level.
	/// </summary>
	public interface IUserInfo<TTemplate> where TTemplate : class, new()
	{
		/// <summary>
		/// The table the rows come from.
		/// </summary>
		ExcelDatabase database { get; }

		void SetData(TTemplate template, int level);
	}
}
