namespace Jalledex
{
	/// <summary>
	/// Builds the level-resolved data of a row, e.g. DataFactory&lt;SkillUserInfo, SkillTemplate&gt;.
	/// </summary>
	public static class DataFactory<TUserInfo, TTemplate>
		where TUserInfo : IUserInfo<TTemplate>, new()
		where TTemplate : class, new()
	{
		/// <summary>
		/// Null when the table or its row is missing.
		/// </summary>
		public static TUserInfo Create(int templateId, int level)
		{
			TUserInfo info = new TUserInfo();
			ExcelDatabase database = info.database;
			TTemplate template = database == null ? null : database.GetRow<TTemplate>(templateId);
			if (template == null)
			{
				return default(TUserInfo);
			}
			info.SetData(template, level);
			return info;
		}
	}
}
