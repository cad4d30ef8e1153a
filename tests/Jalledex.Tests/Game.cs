using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The game and the engine stand-in keep their state in statics: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Jalledex.Tests
{
	/// <summary>
	/// The shared test helper: starts the game as the Player does (scenes registered, first scene
	/// loaded) in a fresh save folder, runs frames, clicks, and shows the UI.
	/// </summary>
	public static class Game
	{
		/// <summary>The save folder (PERSISTENT_DATA_PATH) of the game booted last.</summary>
		public static string Folder { get; private set; }

		/// <summary>The active UI as an indented tree.</summary>
		public static string UI { get { return PlayerHost.DescribeUI(); } }

		/// <summary>
		/// A new player in a fresh save folder, engine and game state reset, the tutorial marked
		/// done unless asked otherwise; runs from the first scene until the title screen is up.
		/// </summary>
		public static void Boot(bool tutorialDone = true)
		{
			if (Folder != null && Directory.Exists(Folder))
				Directory.Delete(Folder, true);
			Folder = Path.Combine(Path.GetTempPath(), "jalledex-test-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Folder);
			Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", Folder);
			ResetAll();
			if (tutorialDone)
				PlayerPrefs.SetInt("NewbieGuide", 999);
			Start();
		}

		/// <summary>Quits (the game saves), resets, and starts again in the same folder, to the title.</summary>
		public static void Restart()
		{
			PlayerHost.SendQuit();
			ResetAll();
			Start();
		}

		public static void Run(float seconds)
		{
			PlayerHost.Run(seconds);
		}

		/// <summary>From the title (after a boot unless asked otherwise) to the main menu, the gift offers it opens declined.</summary>
		public static void ToMenu(bool boot = true)
		{
			if (boot)
				Boot();
			Click("Button_Start");
			Run(2);
			Assert.NotNull(UnityEngine.Object.FindObjectOfType<UIMain>());
			DeclineGifts();
		}

		/// <summary>Declines the gift offers that are up: the menu, the map and a race open them by themselves.</summary>
		public static void DeclineGifts()
		{
			while (UnityEngine.Object.FindObjectOfType<UIBuyGift>() != null)
			{
				Click("Mode/" + UIBuyGift.mode + "/Button_Back");
				Run(0.5f);
			}
		}

		/// <summary>Taps a button that opens a screen, then declines the gift offers the screen opens.</summary>
		public static void Open(string button)
		{
			Click(button);
			Run(1f);
			DeclineGifts();
		}

		/// <summary>Taps the active object with that name or path; fails the test when the tap does not land.</summary>
		public static void Click(string nameOrPath)
		{
			Assert.True(PlayerHost.Click(nameOrPath), "the click on " + nameOrPath + " did not land; UI:\n" + UI);
		}

		/// <summary>Taps the n-th active object with that name or path, in the order the UI tree shows them.</summary>
		public static void Click(string nameOrPath, int n)
		{
			Assert.True(PlayerHost.Click(nameOrPath, n), "the click on " + nameOrPath + " " + n + " did not land; UI:\n" + UI);
		}

		static void Start()
		{
			Player.Scenes.Register();
			PlayerHost.LoadFirstScene(Player.Scenes.First);
			for (int i = 0; i < 60 * 60 && UnityEngine.Object.FindObjectOfType<UIStart>() == null; i++)
				PlayerHost.Step(PlayerHost.FrameTime);
			if (UnityEngine.Object.FindObjectOfType<UIStart>() == null)
				Assert.Fail("the title screen did not come up; log:\n" + string.Join("\n", PlayerHost.Log.Reverse().Take(30).Reverse())
					+ "\nexceptions:\n" + string.Join("\n", PlayerHost.Exceptions));
			PlayerHost.Run(0.5f);
		}

		public static void ResetAll()
		{
			PlayerHost.Reset();
			ResetStatics();
			// Every test draws the same random numbers (the AI karts' driving, the items picked up).
			UnityEngine.Random.InitState(0);
		}

		// The game's static state as a new process has it: every static field of the game's types
		// (and of the generic singletons/pools as they are closed) back to its default, and the
		// static initialisers run again. Types with readonly statics keep those (the JIT may have
		// baked them in); the one such field holding game state, SwitchDefine's remote switches, is emptied.
		static readonly Assembly[] s_Assemblies = { typeof(Account).Assembly, typeof(TouchKit).Assembly };
		static List<Type> s_Types;

		static void ResetStatics()
		{
			if (s_Types == null)
				s_Types = FindTypes();
			const BindingFlags flags = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			List<Type> rerun = new List<Type>();
			foreach (Type type in s_Types)
			{
				FieldInfo[] fields = type.GetFields(flags).Where(f => !f.IsLiteral).ToArray();
				foreach (FieldInfo field in fields.Where(f => !f.IsInitOnly))
					field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
				if (type.TypeInitializer != null && !type.ContainsGenericParameters && !fields.Any(f => f.IsInitOnly))
					rerun.Add(type);
			}
			foreach (Type type in rerun)
				RerunTypeInitializer(type);
			((IDictionary)typeof(SwitchDefine).GetField("remoteSwitches", flags).GetValue(null)).Clear();
		}

		// TypeInitializer.Invoke does nothing for a type already initialised (.NET 10), so the
		// initialiser is called from a dynamic method instead.
		static void RerunTypeInitializer(Type type)
		{
			System.Reflection.Emit.DynamicMethod method = new System.Reflection.Emit.DynamicMethod("Rerun" + type.Name, null, Type.EmptyTypes, type.Module, true);
			System.Reflection.Emit.ILGenerator il = method.GetILGenerator();
			il.Emit(System.Reflection.Emit.OpCodes.Call, type.TypeInitializer);
			il.Emit(System.Reflection.Emit.OpCodes.Ret);
			((Action)method.CreateDelegate(typeof(Action)))();
		}

		static List<Type> FindTypes()
		{
			List<Type> all = s_Assemblies.SelectMany(a => a.GetTypes()).Where(t => !t.Name.Contains("<")).ToList();
			HashSet<Type> types = new HashSet<Type>(all.Where(t => !t.IsGenericTypeDefinition));
			// closed generics: from base types (Singleton<GameAssetMgr>, BasePool<GameObjectPool, GameObject>) ...
			foreach (Type t in all)
				for (Type b = t.BaseType; b != null; b = b.BaseType)
					if (b.IsGenericType && !b.ContainsGenericParameters)
						types.Add(b);
			// ... and one-parameter ones closed over any game type (Singleton<UIPanelManager>)
			foreach (Type def in all.Where(t => t.IsGenericTypeDefinition && t.GetGenericArguments().Length == 1))
				foreach (Type arg in all.Where(t => !t.IsGenericTypeDefinition))
				{
					try { types.Add(def.MakeGenericType(arg)); }
					catch (ArgumentException) { }
				}
			return types.Where(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Any(f => !f.IsLiteral)).ToList();
		}
	}
}
