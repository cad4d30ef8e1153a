using System.Runtime.InteropServices;

namespace Jalledex
{
	/// <summary>
	/// Anti-tamper bridge: the device checks the package signature itself and, when it does not
	/// match, sends OnSignatureFailed to GameStart, which shows this hash code.
	/// </summary>
	public static class SignatureProtection
	{
		[DllImport("__Internal")]
		static extern int SignatureProtection_GetSignatureHashCode();

		/// <summary>
		/// Hash code of the certificate the installed package is signed with. A desktop build has
		/// no package signature, so it gives 0, which is the hash of no signed build.
		/// </summary>
		public static int GetSignatureHashCode()
		{
			if (!Debugger.IsMoible)
			{
				return 0;
			}
			return SignatureProtection_GetSignatureHashCode();
		}
	}
}
