using System.IO;

namespace Jalledex {
	/// <summary>
	/// Reads files under a folder of the file system (the patch folder).
	/// </summary>
	public class ExternalSystemFileLoader : ResourceLoader {
		private string rootDir;

		public ExternalSystemFileLoader(string name, string rootDir) : base(name) {
			this.rootDir = rootDir.Replace('\\', '/');
			if (!this.rootDir.EndsWith("/")) {
				this.rootDir += '/';
			}
		}

		public override string GetPath(string relPath) {
			return rootDir + relPath;
		}

		public override byte[] Load(string fullPath) {
			if (!File.Exists(fullPath)) {
				return null;
			}
			return File.ReadAllBytes(fullPath);
		}
	}
}
