// Stand-in for ScriptHookVDotNet's Script and ScriptSettings: the host raises Tick, and the ini is read for real.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

namespace GTA
{
	public abstract class Script
	{
		public event EventHandler Tick;
		// The script subscribes to these, but the stand-in's host raises no key events.
#pragma warning disable CS0067
		public event KeyEventHandler KeyDown;
		public event KeyEventHandler KeyUp;
#pragma warning restore CS0067

		/// <summary>
		/// The game pauses the script here; the stand-in has no other scripts to run meanwhile.
		/// </summary>
		public static void Wait(int ms)
		{
		}

		/// <summary>
		/// Called by the host once a frame: raises Tick, then ends the frame's input.
		/// </summary>
		public void RaiseTick()
		{
			if (Tick != null)
				Tick(this, EventArgs.Empty);
			Game.EndFrame();
		}
	}

	public class ScriptSettings
	{
		readonly Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// Reads [section] and name = value lines from a path relative to the game's folder; a missing
		/// file gives settings without values.
		/// </summary>
		public static ScriptSettings Load(string path)
		{
			ScriptSettings settings = new ScriptSettings();
			string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path.Replace('\\', Path.DirectorySeparatorChar));
			if (!File.Exists(file))
				return settings;
			string section = "";
			foreach (string line in File.ReadAllLines(file))
			{
				string text = line.Trim();
				int equals = text.IndexOf('=');
				if (text.StartsWith("[") && text.EndsWith("]"))
					section = text.Substring(1, text.Length - 2).Trim();
				else if (equals > 0)
					settings.values[section + "]" + text.Substring(0, equals).Trim()] = text.Substring(equals + 1).Trim();
			}
			return settings;
		}

		/// <summary>
		/// Converts the value to T, enums by name and numbers in invariant culture; gives the default
		/// where the key or a readable value is missing.
		/// </summary>
		public T GetValue<T>(string section, string name, T defaultValue)
		{
			string value;
			if (!values.TryGetValue(section + "]" + name, out value))
				return defaultValue;
			try
			{
				if (typeof(T).IsEnum)
					return (T)Enum.Parse(typeof(T), value, true);
				return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
			}
			catch (Exception e) when (e is FormatException || e is ArgumentException || e is OverflowException)
			{
				return defaultValue;
			}
		}
	}
}
