using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Jalledex.Tests
{
	/// <summary>The asset and UI-panel framework on its own: loading, panels, binding, timers, pooling.</summary>
	public class FrameworkTests : IDisposable
	{
		readonly string m_Folder;

		// A fresh player folder (the patch folder, AssetManager.ExternalPath) and engine and game state reset.
		public FrameworkTests()
		{
			m_Folder = Path.Combine(Path.GetTempPath(), "jalledex-fw-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(m_Folder);
			Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", m_Folder);
			Game.ResetAll();
		}

		public void Dispose()
		{
			AssetManager.Final();
			PlayerHost.Reset();
			Directory.Delete(m_Folder, true);
		}

		[Fact]
		public void AssetsLoadFromResourcesAndFromABundleTheManifestLists()
		{
			// The manifest and the bundle where the game looks for them: Bundles/ in the patch folder.
			WriteZip("Bundles/Mainfest", "AssetBundleManifest.asset",
				"{\"type\":\"UnityEngine.AssetBundleManifest\",\"bundles\":[{\"name\":\"test/pack.ab\",\"hash\":\"00000000000000000000000000c0ffee\"}]}");
			WriteZip("Bundles/test/pack.ab", "Kart.prefab", "{\"name\":\"Kart\",\"children\":[{\"name\":\"Wheel\"}]}", "Note.txt", "from the bundle");

			LoadOperation fromResources = AssetManager.LoadResourceAsync("UI/Start.prefab", typeof(GameObject));
			// Two assets of one bundle, each by its explicit asset name.
			LoadOperation kart = AssetManager.LoadResourceAsync("Test/Pack", typeof(GameObject), "Kart");
			LoadOperation note = AssetManager.LoadResourceAsync("Test/Pack", typeof(TextAsset), "Note");
			// Asked for again while it loads, the same asset shares the pending load.
			Assert.Same(kart, AssetManager.LoadResourceAsync("Test/Pack", typeof(GameObject), "Kart"));

			Assert.Equal("Start", ((GameObject)Await(fromResources)).name);
			Assert.NotNull(((GameObject)Await(kart)).transform.Find("Wheel"));
			Assert.Equal("from the bundle", ((TextAsset)Await(note)).text);
			Assert.Empty(PlayerHost.Exceptions);
		}

		[Fact]
		public void BytesComeFromThePatchFolderAheadOfThePackage()
		{
			File.WriteAllText(Path.Combine(m_Folder, "both.txt"), "patched");
			string package = WriteZip("game.apk", "assets/both.txt", "packaged", "assets/data/only.txt", "packaged only");
			// The package loader in AssetManager's own order, reading this package instead of the running program.
			AssetManager.InitLoader();
			List<ResourceLoader> loaders = (List<ResourceLoader>)typeof(AssetManager).GetField("Loaders", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
			int index = loaders.IndexOf(AssetManager.GetLoader("InternalLoader"));
			loaders[index].OnFinal();
			loaders[index] = new ZipLoader("InternalLoader", package, "assets/");
			loaders[index].OnInit();

			Assert.Equal("patched", AssetManager.LoadAsString("both.txt"));
			Assert.Equal("packaged only", AssetManager.LoadAsString("\\data\\only.txt"));
			Assert.Null(AssetManager.LoadBytes("data/none.txt"));
		}

		[Fact]
		public void APanelTakesClicksThroughItsHandlersUntilAModalPanelCoversItAndWhileInputIsLocked()
		{
			UIPanelManager ui = Singleton<UIPanelManager>.Instance;
			UIPanelStack stack = ui.panelStack;
			TestPanel below = NewPanel("Below", "Box/Button_Below");
			ui.PushUI<TestPanel>(below.gameObject, new UIPanelItem { isModal = false });
			PlayerHost.Run(0.1f);

			Game.Click("Button_Below");
			Assert.Equal(new[] { "clicked" }, below.events);

			// Input is locked while a panel is pushed, as the game does, and given back afterwards.
			stack.EnableInput(false);
			TestPanel top = NewPanel("Top", "Button_Top");
			ui.PushUI<TestPanel>(top.gameObject, new UIPanelItem());
			PlayerHost.Run(0.1f);
			Assert.Same(top.item, stack.GetTop());
			Assert.False(PlayerHost.Click("Button_Top"));
			stack.EnableInput(true);

			Assert.False(PlayerHost.Click("Button_Below"));
			Game.Click("Button_Top");
			Assert.Equal(new[] { "clicked" }, top.events);

			// The modal backdrop pops the top panel; the one below is on top again.
			Game.Click("modal");
			PlayerHost.Run(0.1f);
			Assert.Equal(new[] { "clicked", "closed" }, top.events);
			Assert.True(top == null);
			Game.Click("Button_Below");
			Assert.Equal(new[] { "clicked", "resumed", "clicked" }, below.events);

			ui.PopUI(below.gameObject);
			PlayerHost.Run(0.1f);
			Assert.Equal(0, stack.GetCount());
			Assert.Equal("closed", below.events[below.events.Count - 1]);
			Assert.Empty(PlayerHost.Exceptions);
		}

		[Fact]
		public void ABoundTextFollowsItsSourceAndCatchesUpWhenShownAgain()
		{
			Racer racer = new Racer { Name = "Ann" };
			GameObject label = new GameObject("Label", typeof(RectTransform));
			Text text = label.AddComponent<Text>();
			label.AddComponent<TextBind>().Bind(racer, "Name");
			Assert.Equal("Ann", text.text);

			racer.Name = "Bob";
			Assert.Equal("Bob", text.text);

			label.SetActive(false);
			racer.Name = "Cid";
			Assert.Equal("Bob", text.text);
			label.SetActive(true);
			Assert.Equal("Cid", text.text);
		}

		[Fact]
		public void ATimerCallbackRunsEachFrameUntilItReturnsFalse()
		{
			GameObject go = new GameObject("Timed");
			CountingTimer timer = go.AddComponent<CountingTimer>();
			PlayerHost.Run(0.5f);
			Assert.Equal(3, timer.calls);
			Assert.Equal(0, timer.baseCalls);

			// Enabled again, it starts over.
			timer.enabled = false;
			timer.enabled = true;
			PlayerHost.Run(0.5f);
			Assert.Equal(6, timer.calls);
		}

		[Fact]
		public void APooledObjectIsReusedAndAForeignOneDestroyed()
		{
			GameObject prefab = new GameObject("Shell");
			GameObject first = GameObjectPool.Instantiate(prefab);
			GameObjectPool.DestroyObject(first);
			Assert.False(first.activeSelf);

			GameObject again = GameObjectPool.Instantiate(prefab, new Vector3(1f, 2f, 3f), Quaternion.identity);
			Assert.Same(first, again);
			Assert.True(again.activeSelf);
			Assert.Equal(new Vector3(1f, 2f, 3f), again.transform.position);
			Assert.NotSame(again, GameObjectPool.Instantiate(prefab));

			GameObject foreign = new GameObject("Foreign");
			GameObjectPool.DestroyObject(foreign);
			PlayerHost.Run(0.1f);
			Assert.True(foreign == null);
		}

		static object Await(LoadOperation op)
		{
			Assert.NotNull(op);
			for (int i = 0; i < 60 && op.MoveNext(); i++)
				PlayerHost.Step(PlayerHost.FrameTime);
			Assert.False(op.MoveNext(), "the load of " + op.AssetBundleName + " did not finish");
			Assert.NotNull(op.Asset);
			return op.Asset;
		}

		// A zip at path under the folder with the entries given as name, text pairs.
		string WriteZip(string path, params string[] entries)
		{
			string file = Path.Combine(m_Folder, path);
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			using (ZipArchive zip = ZipFile.Open(file, ZipArchiveMode.Create))
				for (int i = 0; i < entries.Length; i += 2)
					using (Stream s = zip.CreateEntry(entries[i]).Open())
					{
						byte[] b = Encoding.UTF8.GetBytes(entries[i + 1]);
						s.Write(b, 0, b.Length);
					}
			return file;
		}

		// A panel with an Image button at buttonPath, its script answering clicks on that button.
		static TestPanel NewPanel(string name, string buttonPath)
		{
			GameObject panel = new GameObject(name, typeof(RectTransform));
			Transform parent = panel.transform;
			foreach (string part in buttonPath.Split('/'))
			{
				GameObject child = new GameObject(part, typeof(RectTransform));
				child.transform.SetParent(parent, false);
				parent = child.transform;
			}
			parent.gameObject.AddComponent<Image>();
			TestPanel script = panel.AddComponent<TestPanel>();
			script.button = buttonPath;
			return script;
		}

		class TestPanel : UIScriptBehaviour
		{
			public string button;
			public readonly List<string> events = new List<string>();

			public override Dictionary<string, EventTrigger.PointerHandler> GetClickedHandlers()
			{
				return new Dictionary<string, EventTrigger.PointerHandler> { { button, (t, p) => events.Add("clicked") } };
			}

			public override void OnResumed() { events.Add("resumed"); }
			public override void OnClosed() { events.Add("closed"); }
		}

		class Racer : PropObserver
		{
			string m_Name;
			public string Name { get { return m_Name; } set { m_Name = value; NotifyPropChanged("Name", value); } }
		}

		class TimerBase : TimerBehaviour
		{
			public int baseCalls;
			bool OnTimerUpdate(float deltaTime) { baseCalls++; return true; }
		}

		// Counts its frames and stops itself at the third; the base's callback is hidden by this one.
		class CountingTimer : TimerBase
		{
			public int calls;
			bool OnTimerUpdate(float deltaTime) { calls++; return calls % 3 != 0; }
		}
	}
}
