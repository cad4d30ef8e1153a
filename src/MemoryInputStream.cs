namespace Jalledex {
	/// <summary>
	/// Reads a byte array from the start.
	/// </summary>
	public class MemoryInputStream {
		private byte[] buffer;
		private int position;

		public MemoryInputStream(byte[] buffer) {
			this.buffer = buffer;
		}

		/// <summary>
		/// The next byte, or -1 at the end.
		/// </summary>
		public int Read() {
			if (position >= buffer.Length) {
				return -1;
			}
			return buffer[position++];
		}
	}
}
