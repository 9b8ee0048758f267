using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Example;
using GTA;
using GTA.Native;
using Xunit;

// The stand-in's state is static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace OpticalCamouflage.Tests
{
	/// <summary>
	/// Each test runs the real script on the example's world; the shipped ini is put back after each.
	/// </summary>
	public class CamouflageTests : IDisposable
	{
		static readonly string Ini = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "scripts", "OpticalCamouflage.ini");
		readonly string shippedIni = File.ReadAllText(Ini);

		public void Dispose()
		{
			File.WriteAllText(Ini, shippedIni);
		}

		static void Toggle(Script camo)
		{
			Host.Press(camo, Keys.ControlKey, Keys.Space);
		}

		static bool Called(Hash hash, object ped, object value)
		{
			return Function.Calls.Any(c => c.Hash == hash && c.Arguments[0] == ped && value.Equals(c.Arguments[1]));
		}

		/// <summary>
		/// Runs frames until game time passes the first search window, 1000 to 1200 ms.
		/// </summary>
		static void PastFirstSearch(Script camo)
		{
			Host.Frames(camo, (1250 - Game.GameTime) / 33);
		}

		[Fact]
		public void KeysSwitchOnAndGamepadSwitchesOff()
		{
			var camo = Host.Start();
			Toggle(camo);
			Assert.Contains("Optical Camo: ~g~On~g~", UI.Texts);
			PastFirstSearch(camo);
			Assert.Equal(50, Host.Player.Alpha);
			Assert.Equal(50, Host.Weapon.Alpha);
			Assert.Equal(50, Host.Ally.Alpha);
			Assert.Equal(400, Host.Ally.MaxHealth);

			Game.CurrentInputMode = InputMode.GamePad;
			Game.ControlsHeld.Add(GTA.Control.VehicleHandbrake);
			Host.Frames(camo, 1);
			Game.ControlsHeld.Add(GTA.Control.Phone);
			Host.Frames(camo, 1);
			Game.ControlsHeld.Clear();
			Assert.Contains("Optical Camo: ~r~Off~r~", UI.Texts);
			Host.Frames(camo, 30);
			Assert.Equal(255, Host.Player.Alpha);
			Assert.Equal(255, Host.Weapon.Alpha);
			Assert.Equal(255, Host.Ally.Alpha);
			Assert.Equal(5, Game.MaxWantedLevel);
			Assert.True(Called(Hash.SET_DISPATCH_COPS_FOR_PLAYER, Host.Player, true));
		}
	}
}
