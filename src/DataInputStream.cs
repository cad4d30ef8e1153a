/*
 * Reads a big-endian 32-bit integer from the wrapped stream, one byte at a time, throwing
 * EndOfStreamException if the stream ends early.
 */
namespace Jalledex {
	/// <summary>
	/// Java-style typed reads, big-endian like DataOutputStream writes.
	/// </summary>
	public class DataInputStream {
		private MemoryInputStream stream;

		public DataInputStream(MemoryInputStream stream) {
			this.stream = stream;
		}

		public int ReadInt32() {
			int value = 0;
			for (int i = 0; i < 4; i++) {
				int b = stream.Read();
				if (b < 0) {
					throw new System.IO.EndOfStreamException();
				}
				// Read bytes 01 02 03 04 give 0x01020304.
				value = (value << 8) | b;
			}
			return value;
		}
	}
}
