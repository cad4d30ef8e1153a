namespace Jalledex {
	/// <summary>
	/// A source of raw bytes. GetPath turns a path relative to the game's data into the loader's
	/// own path, and Load returns null when there is no such file. A loader with enable false is
	/// skipped.
	/// </summary>
	public abstract class ResourceLoader {
		public bool enable = true;
		private string name;

		protected ResourceLoader(string name) {
			this.name = name;
		}

		public string GetName() {
			return name;
		}

		public virtual void OnInit() {
		}

		public virtual void OnFinal() {
		}

		public abstract string GetPath(string relPath);

		public abstract byte[] Load(string fullPath);
	}
}
