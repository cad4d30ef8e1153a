using System.IO;
using System.IO.Compression;

namespace Jalledex {
	public static class IOUtil {
		/// <summary>
		/// Creates the folder and any missing parents; an existing folder is left as it is.
		/// </summary>
		public static void CreateDirectory(string path) {
			if (!string.IsNullOrEmpty(path) && !Directory.Exists(path)) {
				Directory.CreateDirectory(path);
			}
		}

		/// <summary>
		/// zlib (RFC 1950) compression of length bytes of src from offset.
		/// </summary>
		public static byte[] CompressZlib(byte[] src, int offset, int length) {
			using (MemoryStream output = new MemoryStream()) {
				using (ZLibStream zlib = new ZLibStream(output, CompressionLevel.Optimal, true)) {
					zlib.Write(src, offset, length);
				}
				return output.ToArray();
			}
		}

		/// <summary>
		/// Inflates the zlib data held in length bytes of src from offset.
		/// </summary>
		public static byte[] DecompressZlib(byte[] src, int offset, int length) {
			using (MemoryStream input = new MemoryStream(src, offset, length))
			using (ZLibStream zlib = new ZLibStream(input, CompressionMode.Decompress))
			using (MemoryStream output = new MemoryStream()) {
				zlib.CopyTo(output);
				return output.ToArray();
			}
		}
	}
}
