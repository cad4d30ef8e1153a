namespace Jalledex
{
	/// <summary>
	/// A slot of the roulette, a row of LunpanDB, in wheel order, read as a LuckyTemplate: type and
	/// script ("id*count") give the prize; weight is how many chances the slot has in a spin.
	/// </summary>
	public class LunpanTemplate : LuckyTemplate
	{
	}
}
