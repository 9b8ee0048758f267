using System;
using System.Linq;
using System.Windows.Forms;
using GTA;
using GTA.Math;
using GTA.Native;

namespace Example
{
	/// <summary>
	/// Does the game's part on the stand-in: places a world, creates the script as the game does and
	/// runs its frames.
	/// </summary>
	public static class Host
	{
		const string CoolDown = "~r~Optical Camo needs to cool down!";
		const string Ready = "~g~Optical Camo ready!";

		public static Ped Player;
		public static Ped Enemy;
		public static Ped Civilian;
		public static Ped Ally;
		public static Entity Weapon;
		/// <summary>
		/// What GET_PED_TYPE answers for the civilian: 4, a civilian man.
		/// </summary>
		public static int CivilianPedType;

		static void Main()
		{
			OpticalCamouflage.OpticalCamouflage camo = Start();
			Press(camo, Keys.ControlKey, Keys.Space);
			Player.IsStopped = false;
			Player.IsWalking = true;
			FramesUntil(camo, CoolDown);
			Frames(camo, 1);
			Player.IsStopped = true;
			Player.IsWalking = false;
			Press(camo, Keys.ControlKey, Keys.Space);
			FramesUntil(camo, Ready);
			Console.WriteLine("The enemy was first told: " + string.Join("; ", Enemy.TasksGiven.Distinct().Take(5)));
			Console.WriteLine("The civilian was told: " + string.Join("; ", Civilian.TasksGiven.Distinct()));
		}

		/// <summary>
		/// Places the player, an armed enemy in combat, a civilian facing the player from 5 units and an
		/// ally in the player's group, then creates the script.
		/// </summary>
		public static OpticalCamouflage.OpticalCamouflage Start()
		{
			Game.GameTime = 0;
			Game.MaxWantedLevel = 5;
			Game.CurrentInputMode = InputMode.MouseAndKeyboard;
			Game.KeysHeld.Clear();
			Game.ControlsHeld.Clear();
			Function.Calls.Clear();
			UI.Texts.Clear();
			Player = new Ped { ForwardVector = new Vector3(0, 1, 0), RightVector = new Vector3(1, 0, 0), MaxHealth = 200, RelationshipGroup = 1, IsStopped = true };
			Enemy = new Ped { Position = new Vector3(5, 20, 0), RelationshipGroup = 2, IsInCombat = true };
			Civilian = new Ped { Position = new Vector3(0, 5, 0), RelationshipGroup = 3 };
			Ally = new Ped { Position = new Vector3(2, 0, 0), RelationshipGroup = 1 };
			Weapon = new Entity();
			CivilianPedType = 4;
			Game.Player = new GTA.Player { Character = Player };
			World.Peds.Clear();
			World.Peds.AddRange(new[] { Player, Enemy, Civilian, Ally });
			Function.Answer = Answer;
			return new OpticalCamouflage.OpticalCamouflage();
		}

		/// <summary>
		/// The natives the script asks about: the player and the enemy are armed, the civilian faces
		/// the player.
		/// </summary>
		static object Answer(Hash hash, object[] arguments)
		{
			object ped = arguments[0];
			switch (hash)
			{
				case Hash.IS_PED_ARMED:
				case Hash.IS_PED_WEAPON_READY_TO_SHOOT:
					return ped == Player || ped == Enemy;
				case Hash.IS_PED_FACING_PED:
					return ped == Civilian;
				case Hash.GET_PED_TYPE:
					return ped == Civilian ? CivilianPedType : 4;
				case Hash.GET_CURRENT_PED_WEAPON_ENTITY_INDEX:
					return ped == Player ? Weapon : null;
			}
			return null;
		}

		/// <summary>
		/// Runs frames 33 ms of game time apart.
		/// </summary>
		public static void Frames(Script script, int count)
		{
			for (int i = 0; i < count; i++)
			{
				Game.GameTime += 33;
				script.RaiseTick();
			}
		}

		/// <summary>
		/// Forgets the texts shown so far, then runs frames until the text is shown, 3000 at most;
		/// returns how many ran.
		/// </summary>
		public static int FramesUntil(Script script, string text)
		{
			int count = 0;
			UI.Texts.Clear();
			while (count < 3000 && !UI.Texts.Contains(text))
			{
				Frames(script, 1);
				count++;
			}
			return count;
		}

		/// <summary>
		/// Holds the keys for one frame.
		/// </summary>
		public static void Press(Script script, params Keys[] keys)
		{
			Game.KeysHeld.UnionWith(keys);
			Frames(script, 1);
			Game.KeysHeld.Clear();
		}
	}
}
