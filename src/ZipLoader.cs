using System.IO;
using System.IO.Compression;

namespace Jalledex {
	/// <summary>
	/// Reads the entries under a prefix of a zip file (the "assets/" folder of the APK). A package
	/// that is missing or is not a zip leaves the loader disabled.
	/// </summary>
	public class ZipLoader : ResourceLoader {
		private string zipPath;
		private string entryPrefix;
		private ZipArchive archive;

		public ZipLoader(string name, string zipPath, string entryPrefix) : base(name) {
			this.zipPath = zipPath;
			this.entryPrefix = entryPrefix;
		}

		public override void OnInit() {
			enable = false;
			if (string.IsNullOrEmpty(zipPath) || !File.Exists(zipPath)) {
				return;
			}

			// Off a device the package is the running program, which is not a zip.
			try {
				archive = ZipFile.OpenRead(zipPath);
				enable = true;
			} catch (InvalidDataException) {
				archive = null;
			}
		}

		public override void OnFinal() {
			if (archive != null) {
				archive.Dispose();
				archive = null;
			}
			enable = false;
		}

		public override string GetPath(string relPath) {
			return entryPrefix + relPath;
		}

		public override byte[] Load(string fullPath) {
			if (archive == null) {
				return null;
			}

			ZipArchiveEntry entry = archive.GetEntry(fullPath);
			if (entry == null) {
				return null;
			}

			using (Stream input = entry.Open())
			using (MemoryStream output = new MemoryStream()) {
				input.CopyTo(output);
				return output.ToArray();
			}
		}
	}
}
