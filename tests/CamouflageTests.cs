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
		/// <summary>
		/// Read once per test, because xUnit builds a new instance for each test; if the file is
		/// missing, File.ReadAllText throws here and every test fails.
		/// </summary>
		readonly string shippedIni = File.ReadAllText(Ini);

		public void Dispose()
		{
			File.WriteAllText(Ini, shippedIni);
		}

		static void Toggle(Script camo)
		{
			Host.Press(camo, Keys.ControlKey, Keys.Space);
		}

		/// <summary>
		/// The ped is compared with ==, which on object means the same instance, while value uses
		/// Equals, so a boxed 0f does not match a recorded int 0 and the float or int type of the
		/// expected value matters.
		/// </summary>
		static bool Called(Hash hash, object ped, object value)
		{
			return Function.Calls.Any(c => c.Hash == hash && c.Arguments[0] == ped && value.Equals(c.Arguments[1]));
		}

		static int Count(Hash hash)
		{
			return Function.Calls.Count(c => c.Hash == hash);
		}

		/// <summary>
		/// Runs frames until game time passes the first search window, 1000 to 1200 ms.
		/// </summary>
		static void PastFirstSearch(Script camo)
		{
			// Integer division rounds down: after a toggle the time is 33, so (1250 - 33) / 33 =
			// 36 frames, ending at 33 + 36 * 33 = 1221 ms, just past the 1200 ms window end.
			Host.Frames(camo, (1250 - Game.GameTime) / 33);
		}

		[Fact]
		public void KeysSwitchOnAndGamepadSwitchesOff()
		{
			Script camo = Host.Start();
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
			Assert.DoesNotContain("Optical Camo: ~r~Off~r~", UI.Texts);
			// Off only appears once Phone is added while VehicleHandbrake is still held; the
			// handbrake frame alone showed nothing.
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

		[Fact]
		public void MovingOverheatsTheCamoUntilItCoolsDown()
		{
			Script camo = Host.Start();
			Toggle(camo);
			Host.Frames(camo, 100);
			Host.Player.IsStopped = false;
			Assert.Equal(881, Host.FramesUntil(camo, "~y~Optical Camo overheating!"));
			Assert.Equal(1, Count(Hash.START_PARTICLE_FX_NON_LOOPED_ON_ENTITY));
			Assert.Equal(120, Host.FramesUntil(camo, "~r~Optical Camo needs to cool down!"));
			Host.Frames(camo, 1);
			Assert.Equal(255, Host.Player.Alpha);

			Host.Frames(camo, 500);
			File.WriteAllText(Ini, "[Settings]\nMax Stealth Time = 500\n");
			Toggle(camo);
			Assert.Contains("~b~Optical Camo still cooling down!", UI.Texts);
			Host.Frames(camo, 1);
			Assert.Equal(255, Host.Player.Alpha);
			// The refused toggle, with a lowered limit, neither restarts nor stops the cooldown, nor replays its smoke.
			Assert.InRange(Host.FramesUntil(camo, "~g~Optical Camo ready!"), 490, 500);
			Assert.Equal(2, Count(Hash.START_PARTICLE_FX_NON_LOOPED_ON_ENTITY));
			Toggle(camo);
			Assert.Contains("Optical Camo: ~g~On~g~", UI.Texts);
		}

		[Fact]
		public void EnemiesAreBlindedAndSentAfterTheGuessUntilSwitchedOff()
		{
			Script camo = Host.Start();
			Toggle(camo);
			PastFirstSearch(camo);
			Assert.True(Called(Hash.SET_PED_SEEING_RANGE, Host.Enemy, 0f));
			Assert.True(Called(Hash.SET_PED_HEARING_RANGE, Host.Enemy, 0f));
			Assert.True(Called(Hash.SET_PED_ALERTNESS, Host.Enemy, 0));
			Assert.Contains("RunTo (0, 0, 0), False", Host.Enemy.TasksGiven);
			Assert.Contains("ShootAt (0, 0, 0), 5000", Host.Enemy.TasksGiven);
			// Past 50 ticks the guess drifts away from the player.
			Host.Frames(camo, 130);
			Assert.StartsWith("RunTo", Host.Enemy.TasksGiven.Last());
			// Six runs in the second window, each drifting the guess 2 to 6 units a side.
			Assert.InRange(float.Parse(Host.Enemy.TasksGiven.Last().Substring(7).Split(',')[0]), 12f, 36f);

			Toggle(camo);
			// No restore after the toggle frame and 29 more; SET_PED_SEEING_RANGE 1f first appears
			// on the 30th frame after the toggle.
			Host.Frames(camo, 29);
			Assert.False(Called(Hash.SET_PED_SEEING_RANGE, Host.Enemy, 1f));
			Host.Frames(camo, 1);
			Assert.True(Called(Hash.SET_PED_SEEING_RANGE, Host.Enemy, 1f));
			Assert.True(Called(Hash.SET_PED_ALERTNESS, Host.Enemy, 3));
		}

		[Theory]
		[InlineData(4, true)]
		[InlineData(6, false)]
		[InlineData(27, false)]
		[InlineData(29, false)]
		public void FacingBystandersButNotCopsFleeTwentyTicksIn(int pedType, bool flees)
		{
			Script camo = Host.Start();
			Host.CivilianPedType = pedType;
			Toggle(camo);
			// Toggle's frame plus 19 leaves the civilian untouched; the flee and its single
			// ambient speech come on the next frame, and only ped type 4 gets them, since
			// Host.Answer has the civilian facing the player in every case.
			Host.Frames(camo, 19);
			Assert.Empty(Host.Civilian.TasksGiven);
			Host.Frames(camo, 1);
			Assert.Equal(flees, Host.Civilian.TasksGiven.Contains("ReactAndFlee"));
			Assert.Equal(flees, Count(Hash.PLAY_PED_AMBIENT_SPEECH_NATIVE) == 1);
		}

		[Fact]
		public void FacingDriversArePushedOnUpToSpeedEleven()
		{
			Script camo = Host.Start();
			Host.Civilian.CurrentVehicle = new Vehicle { Speed = 5 };
			Toggle(camo);
			Host.Frames(camo, 2);
			// The driving style goes to the driver within two frames of the toggle, and the speed
			// has already risen above its starting 5.
			Assert.True(Called(Hash.SET_DRIVE_TASK_DRIVING_STYLE, Host.Civilian, 129));
			Assert.True(Host.Civilian.CurrentVehicle.Speed > 5);
			Host.Frames(camo, 200);
			// After 202 frames the speed has levelled off between 11 and 11.3 rather than growing
			// without bound.
			Assert.InRange(Host.Civilian.CurrentVehicle.Speed, 11f, 11.3f);
		}

		[Fact]
		public void KeyTogglesWalkingThroughWallsWhileOn()
		{
			Script camo = Host.Start();
			Toggle(camo);
			Host.Press(camo, Keys.L);
			Assert.Contains("Walk Through Walls: ~g~On~g~", UI.Texts);
			// Cleared so the count covers only these five frames: SET_PED_CAPSULE is called once a
			// frame while the mode is on, and none after L turns it off.
			Function.Calls.Clear();
			Host.Frames(camo, 5);
			Assert.Equal(5, Count(Hash.SET_PED_CAPSULE));
			Host.Press(camo, Keys.L);
			Assert.Contains("Walk Through Walls: ~r~Off~r~", UI.Texts);
			Function.Calls.Clear();
			Host.Frames(camo, 5);
			Assert.Equal(0, Count(Hash.SET_PED_CAPSULE));
		}

		[Fact]
		public void TrailFollowsTheMovingPlayerAndIsRemovedWhenHeStops()
		{
			// Written before the toggle, which EditedIniTakesEffectAtTheNextToggle shows is when
			// settings are read.
			File.WriteAllText(Ini, "[Settings]\nTrail FX = true\n");
			Script camo = Host.Start();
			Toggle(camo);
			Host.Player.IsStopped = false;
			Function.Calls.Clear();
			// One trail a bone, however many ticks the player moves.
			Host.Frames(camo, 3);
			Assert.Equal(6, Count(Hash.START_PARTICLE_FX_LOOPED_ON_PED_BONE));
			Host.Player.IsStopped = true;
			Host.Frames(camo, 1);
			Assert.Equal(6, Count(Hash.REMOVE_PARTICLE_FX));
		}

		[Fact]
		public void WantedCapIsZeroUntilFiringAndDispatchFollowsTheSetting()
		{
			Script camo = Host.Start();
			Toggle(camo);
			Assert.Equal(0, Game.MaxWantedLevel);
			// Attack stays in ControlsHeld for the rest of this test, because Press clears only
			// KeysHeld.
			Game.ControlsHeld.Add(GTA.Control.Attack);
			Host.Player.IsShooting = true;
			Host.Frames(camo, 1);
			Assert.Equal(5, Game.MaxWantedLevel);

			Game.Player.WantedLevel = 1;
			Host.Frames(camo, 1);
			Assert.True(Called(Hash.SET_DISPATCH_COPS_FOR_PLAYER, Host.Player, false));
			File.WriteAllText(Ini, "[Settings]\nDispatch Cops = true\n");
			// Off and on again so the rewritten ini is read; the calls are then cleared so only
			// the next frame's dispatch call is checked.
			Toggle(camo);
			Toggle(camo);
			Function.Calls.Clear();
			Host.Frames(camo, 1);
			Assert.True(Called(Hash.SET_DISPATCH_COPS_FOR_PLAYER, Host.Player, true));

			// Host.Player is Game.Player.Character, so putting him in a moving vehicle is enough
			// for one frame to clear IgnoredByPolice.
			Game.Player.IgnoredByPolice = true;
			Host.Player.CurrentVehicle = new Vehicle { Speed = 5 };
			Host.Frames(camo, 1);
			Assert.False(Game.Player.IgnoredByPolice);
		}

		[Fact]
		public void EditedIniTakesEffectAtTheNextToggle()
		{
			Script camo = Host.Start();
			File.WriteAllText(Ini, "[Controls]\nMod Toggle Key 2 = Enter\n[Debug]\nShow Timers = true\n");
			Host.Frames(camo, 1);
			Assert.Empty(UI.Texts);
			Toggle(camo);
			Assert.StartsWith("StealthTimer: 0", UI.Texts.Last());
			// With Mod Toggle Key 2 set, Control with Space no longer switches off, while Control
			// with Enter does.
			Toggle(camo);
			Assert.DoesNotContain("Optical Camo: ~r~Off~r~", UI.Texts);
			Host.Press(camo, Keys.ControlKey, Keys.Enter);
			Assert.Contains("Optical Camo: ~r~Off~r~", UI.Texts);

			// Stealth Movement Only: leaving stealth movement switches off and restores perception.
			File.WriteAllText(Ini, "[HARDCORE SETTINGS]\nStealth Movement Only = true\n");
			bool stealth = true;
			Func<Hash, object[], object> answer = Function.Answer;
			// The lambda reads the captured stealth variable on every call, so setting it false
			// later changes the answer; every other native still goes to the host's Answer.
			Function.Answer = (hash, arguments) => hash == Hash.GET_PED_STEALTH_MOVEMENT ? stealth : answer(hash, arguments);
			Host.Frames(camo, 40);
			Host.Press(camo, Keys.ControlKey, Keys.Enter);
			Assert.True(Called(Hash.SET_PED_STEALTH_MOVEMENT, Host.Player, 1));
			Host.Frames(camo, 40);
			Assert.Equal(0, Game.MaxWantedLevel);
			stealth = false;
			Function.Calls.Clear();
			Host.Frames(camo, 31);
			Assert.Equal(5, Game.MaxWantedLevel);
			Assert.True(Called(Hash.SET_PED_SEEING_RANGE, Host.Enemy, 1f));
		}

		[Fact]
		public void AlphaFlickersInBandsBeforeTheLimit()
		{
			Script camo = Host.Start();
			Toggle(camo);
			Host.Player.IsStopped = false;
			// Sized 1001 so the index equals the moving frame count; index 0 stays unused.
			int[] alphas = new int[1001];
			for (int timer = 1; timer <= 1000; timer++)
			{
				Host.Frames(camo, 1);
				alphas[timer] = Host.Player.Alpha;
			}
			// Sampled at band edges: alpha is 50 up to frame 880, then runs in 20-frame bands from
			// frame 881, reading 90, 50, 90, 50, 200 and back to 50 at frame 1000.
			Assert.Equal(new[] { 50, 90, 90, 50, 50, 90, 90, 50, 50, 200, 200, 50, 50 },
				new[] { 880, 881, 900, 901, 920, 921, 940, 941, 960, 961, 980, 981, 1000 }.Select(t => alphas[t]));
		}

		[Fact]
		public void SearchRunsOnlyInTheFirst200MsOfEachCycle()
		{
			Script camo = Host.Start();
			Toggle(camo);
			// Deferred LINQ runs the predicate and then Select for each element before taking the
			// next one, so each time read is the one from the frame that just ran; 160 frames
			// after the toggle reach 5313 ms, covering both windows.
			int[] times = Enumerable.Range(0, 160).Where(i =>
			{
				Function.Calls.Clear();
				Host.Frames(camo, 1);
				return Called(Hash.SET_PED_SEEING_RANGE, Host.Enemy, 0f);
			}).Select(i => Game.GameTime).ToArray();
			// The first cycle ends at 5000 ms; the next begins on the first frame past it, at 5016 ms.
			Assert.Equal(new[] { 1023, 1056, 1089, 1122, 1155, 1188, 5049, 5082, 5115, 5148, 5181, 5214 }, times);
		}
	}
}
