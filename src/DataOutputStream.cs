/*
 * Passes every write, buffer and position call straight to one MemoryOutputStream, adding only the
 * byte order of 32-bit integers.
 */
namespace Jalledex {
	/// <summary>
	/// Java-style typed writes, big-endian like DataInputStream reads.
	/// </summary>
	public class DataOutputStream {
		private MemoryOutputStream stream;

		public DataOutputStream(MemoryOutputStream stream) {
			this.stream = stream;
		}

		public void WriteInt32(int value) {
			// Shifts of 24, 16, 8 and 0 send the highest byte first; each byte cast keeps the low
			// eight bits, so 0x01020304 becomes 01 02 03 04.
			for (int shift = 24; shift >= 0; shift -= 8) {
				stream.Write((byte)(value >> shift));
			}
		}

		public void Write(byte[] src, int offset, int length) {
			stream.Write(src, offset, length);
		}

		public byte[] GetBuffer() {
			return stream.GetBuffer();
		}

		public int CurrentPosition() {
			return stream.CurrentPosition();
		}
	}
}
