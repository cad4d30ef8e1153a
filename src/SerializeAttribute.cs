using System;

namespace Jalledex
{
	/// <summary>
	/// Marks a field, public or not, that JsonSerializer writes into the save.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
	public class SerializeAttribute : Attribute
	{
		public SerializeAttribute()
		{
		}
	}
}
