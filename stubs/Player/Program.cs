// The host's part (stand-in for the engine's player): loads the first scene, ticks the engine and takes typed
// commands from a script file or standard input, one a line (see README).
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace Player
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
			Scenes.Register();
			PlayerHost.LoadFirstScene(Scenes.First);
			string line;
			while (!PlayerHost.QuitRequested && (line = input.ReadLine()) != null)
			{
				string[] words = line.Trim().Split((char[])null, 2, StringSplitOptions.RemoveEmptyEntries);
				if (words.Length == 0 || words[0].StartsWith("#"))
					continue;
				Console.WriteLine("> " + line.Trim());
				if (words[0] == "quit")
					break;
				try
				{
					Run(words[0], words.Length > 1 ? words[1].Trim() : "");
				}
				catch (Exception e) when (e is FormatException || e is ArgumentException)
				{
					Console.WriteLine("bad argument: " + e.Message);
				}
			}
			PlayerHost.SendQuit();
			return 0;
		}

		static void Run(string command, string arg)
		{
			switch (command)
			{
				case "wait":
					PlayerHost.Run(float.Parse(arg, CultureInfo.InvariantCulture));
					break;
				case "click":
					int space = arg.LastIndexOf(' '), count;
					if (space < 0 || !int.TryParse(arg.Substring(space + 1), out count))
					{
						space = arg.Length;
						count = 1;
					}
					if (!PlayerHost.Click(arg.Substring(0, space), count))
						Console.WriteLine("nothing clicked: " + arg);
					break;
				case "tap":
					if (PlayerHost.PointAt(arg))
						PressAndRelease(KeyCode.Mouse0);
					else
						Console.WriteLine("nothing to tap: " + arg);
					break;
				case "key":
					PressAndRelease(Enum.Parse<KeyCode>(arg, true));
					break;
				case "steer":
					PlayerHost.SetAxis("Horizontal", float.Parse(arg, CultureInfo.InvariantCulture));
					break;
				case "swipe":
					PlayerHost.Swipe(SwipeDirection(arg));
					break;
				case "show":
					Console.Write(PlayerHost.DescribeUI());
					break;
				default:
					Console.WriteLine("unknown command: " + command + " (wait S, click NAME [N], tap NAME, key K, steer X, swipe up|down|left|right, show, quit)");
					break;
			}
		}

		static void PressAndRelease(KeyCode key)
		{
			PlayerHost.PressKey(key);
			PlayerHost.Step(PlayerHost.FrameTime);
			PlayerHost.ReleaseKey(key);
			PlayerHost.Step(PlayerHost.FrameTime);
		}

		static Vector2 SwipeDirection(string name)
		{
			switch (name)
			{
				case "up": return new Vector2(0f, 1f);
				case "down": return new Vector2(0f, -1f);
				case "left": return new Vector2(-1f, 0f);
				case "right": return new Vector2(1f, 0f);
				default: throw new ArgumentException("swipe up|down|left|right, not " + name);
			}
		}
	}
}
