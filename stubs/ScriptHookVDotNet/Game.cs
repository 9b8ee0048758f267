// Stand-in for the game's state as ScriptHookVDotNet shows it: the host sets it, the script reads it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using GTA.Math;

namespace GTA
{
	public enum Control
	{
		Attack,
		Phone,
		Sprint,
		VehicleHandbrake
	}

	public enum InputMode
	{
		MouseAndKeyboard,
		GamePad
	}

	public static class Game
	{
		/// <summary>
		/// Keys and controls the host holds down this frame.
		/// </summary>
		public static readonly HashSet<Keys> KeysHeld = new HashSet<Keys>();
		public static readonly HashSet<Control> ControlsHeld = new HashSet<Control>();
		static readonly HashSet<Control> ControlsHeldLastFrame = new HashSet<Control>();

		public static Player Player { get; set; } = new Player();
		public static int GameTime { get; set; }
		public static InputMode CurrentInputMode { get; set; }
		public static int MaxWantedLevel { get; set; } = 5;

		public static bool IsKeyPressed(Keys key)
		{
			return KeysHeld.Contains(key);
		}

		public static bool IsControlPressed(int index, Control control)
		{
			return ControlsHeld.Contains(control);
		}

		public static bool IsControlJustPressed(int index, Control control)
		{
			return ControlsHeld.Contains(control) && !ControlsHeldLastFrame.Contains(control);
		}

		public static bool IsControlJustReleased(int index, Control control)
		{
			return !ControlsHeld.Contains(control) && ControlsHeldLastFrame.Contains(control);
		}

		public static void DisableControl(int index, Control control)
		{
		}

		public static void DisableAllControlsThisFrame(int index)
		{
		}

		/// <summary>
		/// Remembers this frame's controls, so the next frame can tell a new press from a held one.
		/// </summary>
		internal static void EndFrame()
		{
			ControlsHeldLastFrame.Clear();
			ControlsHeldLastFrame.UnionWith(ControlsHeld);
		}
	}

	public class Player
	{
		public Ped Character { get; set; }
		public int WantedLevel { get; set; }
		public bool IgnoredByEveryone { get; set; }
		public bool IgnoredByPolice { get; set; }
	}

	public static class World
	{
		/// <summary>
		/// Every ped the host has placed.
		/// </summary>
		public static readonly List<Ped> Peds = new List<Ped>();

		public static Ped[] GetNearbyPeds(Ped ped, float radius)
		{
			return GetNearbyPeds(ped.Position, radius);
		}

		public static Ped[] GetNearbyPeds(Vector3 position, float radius)
		{
			return Peds.Where(p => GetDistance(position, p.Position) <= radius).ToArray();
		}

		public static Ped[] GetAllPeds()
		{
			return Peds.ToArray();
		}

		public static float GetDistance(Vector3 origin, Vector3 destination)
		{
			Vector3 d = destination - origin;
			return (float)System.Math.Sqrt(d.X * d.X + d.Y * d.Y + d.Z * d.Z);
		}
	}

	public static class UI
	{
		/// <summary>
		/// Every notification and subtitle shown, in order.
		/// </summary>
		public static readonly List<string> Texts = new List<string>();

		public static void Notify(string message)
		{
			Show(message);
		}

		public static void ShowSubtitle(string message)
		{
			Show(message);
		}

		static void Show(string message)
		{
			Texts.Add(message);
			Console.WriteLine(Game.GameTime + " ms: " + message);
		}
	}
}
