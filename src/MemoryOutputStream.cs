namespace Jalledex {
	/// <summary>
	/// Writes into a byte array that grows when full. GetBuffer returns the whole array, so only
	/// its first CurrentPosition() bytes are data.
	/// </summary>
	public class MemoryOutputStream {
		private byte[] buffer;
		private int position;

		public MemoryOutputStream(int capacity) {
			buffer = new byte[capacity > 0 ? capacity : 16];
		}

		public void Write(byte value) {
			Reserve(1);
			buffer[position++] = value;
		}

		public void Write(byte[] src, int offset, int length) {
			Reserve(length);
			System.Array.Copy(src, offset, buffer, position, length);
			position += length;
		}

		public byte[] GetBuffer() {
			return buffer;
		}

		public int CurrentPosition() {
			return position;
		}

		void Reserve(int count) {
			if (position + count > buffer.Length) {
				System.Array.Resize(ref buffer, System.Math.Max(buffer.Length * 2, position + count));
			}
		}
	}
}
