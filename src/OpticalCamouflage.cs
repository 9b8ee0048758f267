using System;
using System.Windows.Forms;
using GTA;
using GTA.Math;
using GTA.Native;
using System.Collections.Generic;


namespace OpticalCamouflage
{
    public class OpticalCamouflage : Script
    {
        /// <summary>
        /// One generator shared by all instances; NearbyPedsTasks draws a new search offset from it
        /// on every run.
        /// </summary>
        private static readonly Random r = new Random();
        /// <summary>
        /// Length in milliseconds of one search cycle. LoopScript pushes SInterval this far ahead,
        /// and IsTimeToRunScript opens its window at the start of each cycle.
        /// </summary>
        private static int AnimWaitInterval = 4000;
        /// <summary>
        /// Duration passed to timed ped tasks (shooting, aiming, seeking cover). It also seeds
        /// SInterval, so the first search window depends on it.
        /// </summary>
        private static int AnimTime = 5000;
        /// <summary>
        /// Number of moving ticks allowed while invisible before overheating. It is replaced by the
        /// ini value on load.
        /// </summary>
        private static int MaxStealthTime = 1000;

		/// <summary>
		/// The values are compared against the result of GET_PED_TYPE in PedIsCop.
		/// </summary>
		private enum PedType
		{
			Cop = 6,
			SWAT = 27,
			Army = 29
		}

		bool Invisibletoggle = false;
		Ped player;
		bool ShowTimers;
		private static int BurnoutRechargeTime;
		int SInterval = AnimTime;
		bool HadBurnout = false;
		int StealthTimer = 0;
		/// <summary>
		/// BurnoutRechargeTime is still 0 when this initializer runs, so INISettings assigns the
		/// real starting value.
		/// </summary>
		int RechargeTimer = BurnoutRechargeTime;
		int DriversDontSeeYouTimer;
		int ShockingEventTimer = 200;
		int PedsReactTimer = 80;
		int RandomPositionRange;
		Vector3 PlayerLastPosition;
		int ShotFrameTimer;
		int LastShotTimer;
		bool DispatchCops;
		bool OverheatFX;
		bool NoWeapons;
		bool StealthMovementOnly;
		bool AllowWalkThruWalls;
		bool WalkThruWallsNow;
		bool CantBeTooClose;
		float Closeness;
		bool TryAgain = false;
		bool TrailFX;
		/// <summary>
		/// Bone ids that each get their own trail effect in RayFXTrail. Each id adds one looped
		/// effect per call.
		/// </summary>
		List<int> Bones = new List<int>() {22711,2992,46078,16335,60309,28422};
		/// <summary>
		/// Handles of every looped trail effect started, kept so they can be removed once the
		/// player stops or the camo turns off.
		/// </summary>
		List<int> TrailList = new List<int>();
		int Trail;

		bool IsModToggled;
		GTA.Control ModToggleButton1;
		GTA.Control ModToggleButton2;
		GTA.Control WalkThruWallsButton1;
		GTA.Control WalkThruWallsButton2;
		Keys ModToggleKey1;
		Keys ModToggleKey2;
		Keys WalkThroughWallsKey;

		/// <summary>
		/// Settings load here and reload on every toggle, so ini edits take effect the next time
		/// the camo is switched on or off.
		/// </summary>
		public OpticalCamouflage()
        {
			Tick += OnTick;
            KeyDown += OnKeyDown;
			KeyUp += OnKeyUp;
			INISettings();
		}
		void INISettings()
		{
			ScriptSettings settings = ScriptSettings.Load("scripts\\OpticalCamouflage.ini");
			ModToggleButton1 = settings.GetValue("Controls", "Mod Toggle Gamepad Button 1", GTA.Control.VehicleHandbrake);
			ModToggleButton2 = settings.GetValue("Controls", "Mod Toggle Gamepad Button 2", GTA.Control.Phone);
			ModToggleKey1 = settings.GetValue("Controls", "Mod Toggle Key 1", Keys.ControlKey);
			ModToggleKey2 = settings.GetValue("Controls", "Mod Toggle Key 2", Keys.Space);
			MaxStealthTime = settings.GetValue("Settings", "Max Stealth Time", 1000);
			BurnoutRechargeTime = settings.GetValue("Settings", "Cooldown time after overheating", 1000);
			DispatchCops = settings.GetValue("Settings", "Dispatch Cops", false);
			OverheatFX = settings.GetValue("Settings", "Show Overheating Effect", true);
			TrailFX = settings.GetValue("Settings", "Trail FX", false);
			StealthMovementOnly = settings.GetValue("HARDCORE SETTINGS", "Stealth Movement Only", false);
			CantBeTooClose = settings.GetValue("HARDCORE SETTINGS", "Can't get too close!", false);
			Closeness = settings.GetValue("HARDCORE SETTINGS", "How close can you get?", 1F);
			NoWeapons = settings.GetValue("HARDCORE SETTINGS", "Enemies can see your weapon", false);
			AllowWalkThruWalls = settings.GetValue("Walk Through Walls", "Walk-Thru-Walls", true);
			WalkThruWallsButton1 = settings.GetValue("Walk Through Walls", "Gamepad Button To Hold", GTA.Control.Sprint);
			WalkThruWallsButton2 = settings.GetValue("Walk Through Walls", "Gamepad Button To Tap", GTA.Control.Phone);
			WalkThroughWallsKey = settings.GetValue("Walk Through Walls", "Keyboard Key Toggle", Keys.L);
			ShowTimers = settings.GetValue("Debug", "Show Timers", false);
			IsModToggled = settings.GetValue("mivevio mods", "Is Optical Camouflage on?", false);
			if (!HadBurnout)
				RechargeTimer = BurnoutRechargeTime;
			// If Max Stealth Time was lowered in the ini, a timer left above the new limit is
			// reset, or during a cooldown moved to the new burnout value. Otherwise the burnout
			// checks, which look for exact values, would never match.
			if (StealthTimer > MaxStealthTime + 1)
			{
				StealthTimer = HadBurnout ? MaxStealthTime + 1 : 0;
			}
		}
        void OnTick(object sender, EventArgs e)
        {
			player = GTA.Game.Player.Character;
            // This 10-unit list feeds the per-frame reactions below. The wider searches use their
            // own ranges.
            Ped[] peds = GTA.World.GetNearbyPeds(player, 10);

			if (player.IsAlive)
			{
				// Counts ticks since the last toggle or reset. Later code acts on its values: 20
				// makes facing peds flee while invisible, 30 restores perception after the camo
				// turns off, below 5 the wanted level comes back after switching off, and below 50
				// the search uses the exact position.
				PedsReactTimer++;
				if (Game.CurrentInputMode == InputMode.GamePad)
				{
					if (Game.IsControlPressed(2, ModToggleButton1))
					{
						// Stops the second button from doing its normal game action while it is
						// used as part of the combo.
						Game.DisableControl(2, ModToggleButton2);
						if (Game.IsControlJustPressed(2, ModToggleButton2))
							ModToggle();
					}
				}
				if (Game.CurrentInputMode == InputMode.MouseAndKeyboard)
				{
					if (Game.IsKeyPressed(ModToggleKey1))
					{
						if (!player.IsInVehicle())
							Game.DisableAllControlsThisFrame(2);
						if (Game.IsKeyPressed(ModToggleKey2))
						{
							ModToggle();
							// IsKeyPressed reports the held state rather than a key press, so this
							// pause keeps one keypress from toggling several times.
							Script.Wait(100);
						}
					}
				}
				// Cycles through 0 to 15. RunDriversDontSeeYou is true for 0 to 2, so the driver
				// logic runs on 3 out of every 16 ticks.
				if (DriversDontSeeYouTimer < 15)
				{
					DriversDontSeeYouTimer++;
				}
				else
				{
					DriversDontSeeYouTimer = 0;
				}

				if (StealthTimer == MaxStealthTime && Invisibletoggle && !player.IsStopped)
				{
					UI.Notify("~r~Optical Camo needs to cool down!");
				}
				// Burnout state. StealthTimer stays at Max+1 because the decrement further down
				// needs RechargeTimer to equal BurnoutRechargeTime. The timer leaves this state
				// only when RechargeTimer reaches 0. With a cooldown of 1000, that takes about
				// 1000 ticks.
				if (StealthTimer == MaxStealthTime + 1)
				{
					Game.Player.Character.ResetAlpha();
					HadBurnout = true;
					if (RechargeTimer > 0)
						RechargeTimer--;
					Invisibletoggle = false;
					Ped[] n_peds = GTA.World.GetNearbyPeds(player, 100);

					if (n_peds != null)
					{
						for (int i = 0; i < n_peds.Length; i++)
						{
							if (n_peds[i] != player)
							{
								// Lets peds within 100 units react to events normally again once
								// the camo drops.
								Function.Call(Hash.SET_BLOCKING_OF_NON_TEMPORARY_EVENTS, n_peds[i], 0);
							}

						}
					}

				}
				// The overheat warning fires exactly once, 120 moving ticks before the limit. That
				// is the same point where the alpha flicker begins.
				if (StealthTimer == (MaxStealthTime - 120) && Invisibletoggle && !player.IsStopped)
				{
					UI.Notify("~y~Optical Camo overheating!");
					if (OverheatFX)
						OverheatFXThisFrame();
				}
				// Fixes the last-known position 80 ticks before overheating, so searchers converge
				// near where the flicker was visible.
				if (StealthTimer == (MaxStealthTime - 80))
				{
					PlayerLastPosition = Game.Player.Character.Position;
				}

				if (RechargeTimer == 0)
				{
					StealthTimer = 0;
					RechargeTimer = BurnoutRechargeTime;
					HadBurnout = false;
					UI.Notify("~g~Optical Camo ready!");
				}
				// Plays the smoke on the first cooldown tick only, because RechargeTimer drops
				// below this value right after.
				if (OverheatFX && RechargeTimer == BurnoutRechargeTime - 1)
				{
					OverheatFXThisFrame();
				}
				if (ShowTimers)
					GTA.UI.ShowSubtitle("StealthTimer: " + StealthTimer.ToString() + ", RechargeTimer: " + RechargeTimer.ToString() + ", BurnoutRechargeTime: " + BurnoutRechargeTime.ToString() + ", Game Time: " + GTA.Game.GameTime.ToString()
					+ ", isTimeToRunScript: " + IsTimeToRunScript().ToString());
				if (Invisibletoggle)
				{
					LoopScript();
					// Heat builds only while moving. Standing still keeps the timer where it is.
					if (!player.IsStopped)
						StealthTimer++;
					// Flicker schedule for Max 1000. Up to 880, alpha is 50. From 881 to 900 it is
					// 90, then 50, then 90 from 921 to 940, then 50, then 200 from 961 to 980, and
					// from 981 on it is 50. In that last band PedsReactTimer is also held at 0.
					if (StealthTimer > MaxStealthTime)
					{
						//Do nothing
					}
					else
						if (StealthTimer > MaxStealthTime - 20)
					{
						PedsReactTimer = 0;
						Game.Player.Character.Alpha = 50;
					}
					else
							if (StealthTimer > MaxStealthTime - 40)
					{
						Game.Player.Character.Alpha = 200;
					}
					else
								if (StealthTimer > MaxStealthTime - 60)
					{
						Game.Player.Character.Alpha = 50;
					}
					else
									if (StealthTimer > MaxStealthTime - 80)
					{
						Game.Player.Character.Alpha = 90;
					}
					else
										if (StealthTimer > MaxStealthTime - 100)
					{
						Game.Player.Character.Alpha = 50;
					}
					else
											if (StealthTimer > MaxStealthTime - 120)
					{
						Game.Player.Character.Alpha = 90;
					}
					else
					{
						Game.Player.Character.Alpha = 50;
					}
					if (ShockingEventTimer < 200)
					{
						ShockingEventTimer++;
					}
					MakeWeaponInvisible(player);
					if (AllowWalkThruWalls)
					{
						WalkThruWallsToggle();
						if (WalkThruWallsNow)
						{
							// Shrinks the collision capsule for this frame only, so it has to be
							// reapplied every tick while walking through walls is on.
							Function.Call(Hash.SET_PED_CAPSULE, player, 0.001);
						}
					}

					if (isPlayerShooting())
					{
						ShockingEventTimer = 0;
						// Shooting raises the wanted cap again. The cap goes back to 0 only while
						// the wanted level is 0 and the player is not firing.
						Game.MaxWantedLevel = 5;
					}
					if ((Game.Player.WantedLevel == 0) && (!player.IsShooting))
						Game.MaxWantedLevel = 0;
					if (TrailFX)
					{
						// RayFXTrail starts one set of looped effects when the player starts
						// moving. The set is removed when the player stands still.
						if (player.IsWalking || player.IsRunning || player.IsSprinting || player.IsInMeleeCombat || !player.IsStopped)
						{
							if (TrailList.Count == 0)
								RayFXTrail();
						}
						else
						{
							foreach (int p in TrailList)
							{
								Function.Call(Hash.REMOVE_PARTICLE_FX, p, true);
							}
							TrailList.Clear();
						}
					}

					if (RunDriversDontSeeYou())
					{
						//Drivers Dont See You
						if (!player.IsInVehicle())
						{
							if (peds != null)
							{
								for (int i = 0; i < peds.Length; i++)
								{
									if (peds[i] != player)
									{
										PedDriversDontSeeYou(peds[i]);
									}
								}
							}
						}
					}

					//Cops
					if ((!player.IsInVehicle()) || (player.IsInVehicle() && player.CurrentVehicle.Speed <= 4.2))
					{

						if (Game.Player.WantedLevel != 0)
						{
							if (DispatchCops)
								Function.Call(Hash.SET_DISPATCH_COPS_FOR_PLAYER, player, true);
							else
								Function.Call(Hash.SET_DISPATCH_COPS_FOR_PLAYER, player, false);
						}
						// Fire presses, fire releases and melee strikes give away the exact
						// position.
						if (((isPlayerShooting() && Game.IsControlJustPressed(2, GTA.Control.Attack))
							|| (isPlayerShooting() && Game.IsControlJustReleased(2, GTA.Control.Attack))
							|| (player.IsInMeleeCombat && Game.IsControlJustPressed(2, GTA.Control.Attack)))
							)
						{
							PlayerLastPosition = player.Position;
						}
						// The ped tasks run only during the first 200 ms of each search cycle, not
						// on every tick.
						if (IsTimeToRunScript())
						{
							NearbyPedsTasks();
						}
					}
					if (player.IsInVehicle() && player.CurrentVehicle.Speed > 4.2)
					{
						Game.Player.IgnoredByEveryone = false;
						Game.Player.IgnoredByPolice = false;
						Function.Call(Hash.SET_DISPATCH_COPS_FOR_PLAYER, player, true);
						PlayerLastPosition = player.Position;
					}
					// In stealth-only mode, leaving stealth movement switches the camo off.
					if (!Function.Call<bool>(Hash.GET_PED_STEALTH_MOVEMENT, player) && StealthMovementOnly)
					{
						Invisibletoggle = !Invisibletoggle;
						PedsReactTimer = 0;
					}
					// GetLastWeaponImpactCoords can return a zero vector before an impact
					// registers. TryAgain keeps this retrying on later ticks until
					// BulletImpactCoord sees a real impact, or until more than 5 moving ticks pass
					// after the last shot.
					if (isPlayerShooting() || TryAgain)
					{
						TryAgain = true;
						BulletImpactCoord();
					}
					if (isPlayerShooting())
					{
						ShotFrameTimer = StealthTimer;
						// For 5 seconds after a shot, NearbyPedsTasks tracks the player's exact
						// position instead of the drifting guess.
						LastShotTimer = (Game.GameTime + 5000);
					}
					if (StealthTimer > ShotFrameTimer + 5)
					{
						TryAgain = false;
					}

					if (peds != null)
					{
						for (int i = 0; i < peds.Length; i++)
						{
							if ((peds[i] != player))
							{
								if (player.RelationshipGroup != peds[i].RelationshipGroup)
								{
									float distance = World.GetDistance(player.Position, peds[i].Position);
									if (CantBeTooClose)
									{
										if (distance <= Closeness)
										{
											PlayerLastPosition = player.Position;
										}
									}
									// This runs once per toggle, 20 ticks in. Non-cops who are not
									// in combat and face the player flee.
									if (PedsReactTimer == 20)
									{
										if (!(peds[i].IsInCombat) && !(PedIsCop(peds[i])))
										{
											if (Function.Call<bool>(Hash.IS_PED_FACING_PED, peds[i], player, 90f))
											{
												peds[i].Task.ClearAll();
												peds[i].Task.ReactAndFlee(player);
												Speech(peds[i]);
											}
										}
									}
								}
							}

						}
					}
				}
				else
					if (!Invisibletoggle)
				{
					player.ResetAlpha();

					// This restore runs only in the first ticks after toggling, or while in
					// burnout. It brings back wanted level, police attention and dispatch.
					if ((PedsReactTimer < 5) || StealthTimer > MaxStealthTime - 20)
					{
						MakeWeaponInvisible(player);

						Game.MaxWantedLevel = 5;
						Game.Player.IgnoredByEveryone = false;
						Game.Player.IgnoredByPolice = false;
						Function.Call(Hash.SET_DISPATCH_COPS_FOR_PLAYER, player, true);
					}
					foreach (int p in TrailList)
					{
						Function.Call(Hash.REMOVE_PARTICLE_FX, p, true);
					}
					TrailList.Clear();
					if (peds != null)
					{
						// Runs once, 30 ticks after the camo turns off. Facing peds are startled,
						// and then RestoreTasks returns everyone's perception settings.
						if (PedsReactTimer == 30)
						{
							for (int i = 0; i < peds.Length; i++)
							{
								if ((peds[i] != player))
								{
									if ((player.RelationshipGroup != peds[i].RelationshipGroup))
									{
										Function.Call(Hash.SET_BLOCKING_OF_NON_TEMPORARY_EVENTS, peds[i], 0);
										if (!(peds[i].IsInCombat) && Function.Call<bool>(Hash.IS_PED_FACING_PED, peds[i], player, 90f))
										{
											Function.Call(Hash.SET_PED_FLEE_ATTRIBUTES, peds[i], 0, 1);
											peds[i].Task.ClearAll();
											peds[i].Task.ReactAndFlee(player);
											Speech(peds[i]);
										}
									}
								}
							}
							RestoreTasks();
						}
					}
					// Cools down gradually after a manual switch-off. This never runs mid-burnout,
					// because RechargeTimer has already dropped below BurnoutRechargeTime.
					if ((StealthTimer > 0) && RechargeTimer == BurnoutRechargeTime)
						StealthTimer--;
				}
			}
        }
		/// <summary>
		/// True between SInterval-AnimWaitInterval and 200 ms after it. For example, if LoopScript
		/// reset at 10000, SInterval is 14000 and the window is 10000 to 10200.
		/// </summary>
		bool IsTimeToRunScript()
		{
			if (Game.GameTime > (SInterval - AnimWaitInterval) && (Game.GameTime < (SInterval - AnimWaitInterval + 200)))
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		/// <summary>
		/// Starts a new cycle once game time passes SInterval. SInterval then marks the end of that
		/// cycle.
		/// </summary>
		void LoopScript()
			{
				if (Game.GameTime < SInterval)
				{
				}
				else
				{
					SInterval = Game.GameTime + AnimWaitInterval;
				}

			}
		bool RunDriversDontSeeYou()
		{
			if (DriversDontSeeYouTimer < 3)
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		bool isPlayerShooting()
		{
			// Counts only as a ranged attack: armed, not in melee, weapon ready, and Attack held.
			if (Function.Call<bool>(Hash.IS_PED_ARMED, player, 4) && !player.IsInMeleeCombat && Function.Call<bool>(Hash.IS_PED_WEAPON_READY_TO_SHOOT, player) && Game.IsControlPressed(2, GTA.Control.Attack))
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		void NearbyPedsTasks()
		{
			// Goes over every ped in the world, not only nearby ones.
			Ped[] peds = GTA.World.GetAllPeds();
			// A new offset from 2 to 6 is drawn once per run.
			RandomPositionRange = r.Next(2, 7);

			if (Game.GameTime < LastShotTimer)
			{
				PlayerLastPosition = player.Position;
			}
			else if (PedsReactTimer < 50)
			{
				PlayerLastPosition = player.Position;
			}
			else
			{
				// Drifts the guess forward and right by the offset, once per run.
				PlayerLastPosition = PlayerLastPosition + (player.ForwardVector * RandomPositionRange) + (player.RightVector * RandomPositionRange);
			}
			if (peds != null)
			{
				for (int i = 0; i < peds.Length; i++)
				{
					if ((peds[i] != player))
					{
						if (player.RelationshipGroup != peds[i].RelationshipGroup)
						{
							//Basic Tasks for ALL NPCS
							Function.Call(Hash.SET_PED_VISUAL_FIELD_PERIPHERAL_RANGE, peds[i], 0f);
							Function.Call(Hash.SET_PED_VISUAL_FIELD_MAX_ELEVATION_ANGLE, peds[i], 0f);
							Function.Call(Hash.SET_PED_VISUAL_FIELD_MIN_ELEVATION_ANGLE, peds[i], 0f);
							Function.Call(Hash.SET_PED_VISUAL_FIELD_MAX_ANGLE, peds[i], 0f);
							Function.Call(Hash.SET_PED_ALERTNESS, peds[i], 0);
							Function.Call(Hash.SET_PED_COMBAT_RANGE, peds[i], 0);
							Function.Call(Hash.SET_PED_SEEING_RANGE, peds[i], 0f);
							Function.Call(Hash.SET_PED_HEARING_RANGE, peds[i], 0f);

							float distance = World.GetDistance(player.Position, peds[i].Position);
							bool PedHitByPlayer = Function.Call<bool>(Hash.HAS_ENTITY_BEEN_DAMAGED_BY_ENTITY, peds[i], player, 1);
							bool PlayerHitByPed = Function.Call<bool>(Hash.HAS_ENTITY_BEEN_DAMAGED_BY_ENTITY, player, peds[i], 1);
							bool PedShooting = Function.Call<bool>(Hash.IS_PED_SHOOTING, peds[i]);

							if (PedShooting)
							{
								ShockingEventTimer = 0;
							}
							if (peds[i].IsAlive)
							{
								if (peds[i].IsInCombat && !(PedIsCop(peds[i])))
								{
									peds[i].Task.ClearAll();
									if (!(peds[i].IsFleeing))
									{
										// Blocking non-temporary events keeps combat peds on the
										// scripted search task instead of reacting to the world.
										Function.Call(Hash.SET_BLOCKING_OF_NON_TEMPORARY_EVENTS, peds[i], 1);
									}
									if (isPlayerShooting() && Game.IsControlJustPressed(2, GTA.Control.Attack))
									{
										PlayerLastPosition = player.Position;
									}
									if (!(peds[i].IsInMeleeCombat))
									{
										if (distance < 40f)
										{
											if (NoWeapons)//Can see weapon if equipped
											{
												if (Function.Call<bool>(Hash.IS_PED_ARMED, player, 7))
												{
													PlayerLastPosition = player.Position;
													if (!peds[i].IsShooting && !peds[i].IsReloading)
													{
														peds[i].Task.ShootAt(player, AnimTime);
													}
												}
												else
												{
													if (!peds[i].IsShooting && !peds[i].IsReloading)
													{
														peds[i].Task.ShootAt(PlayerLastPosition, AnimTime);
													}
												}
											}
											else
											{
												if (Function.Call<bool>(Hash.IS_PED_ARMED, peds[i], 6))
												{
													if (!peds[i].IsShooting && !peds[i].IsReloading)
													{
														peds[i].Task.ShootAt(PlayerLastPosition, AnimTime);
													}
												}
												if (Function.Call<bool>(Hash.IS_PED_ARMED, peds[i], 1) || (!Function.Call<bool>(Hash.IS_PED_ARMED, peds[i], 7)))
												{
													peds[i].Task.RunTo(PlayerLastPosition, false);
												}
											}

											// Keeps the ped on the scripted task so it is not
											// replaced between runs.
											peds[i].AlwaysKeepTask = true;
										}
										else
										{

											if (peds[i].IsOnFoot)
											{
												// Peds that are too far away are sent to a point 15
												// units behind the guess.
												peds[i].Task.RunTo(PlayerLastPosition - (player.ForwardVector * 15f), false);
												peds[i].AlwaysKeepTask = true;
											}
										}
									}
									if (peds[i].IsInMeleeCombat)
									{
										if (distance < 20f)
										{
											Function.Call(Hash.TASK_SEEK_COVER_FROM_PED, peds[i], player, AnimTime, 1);
											peds[i].AlwaysKeepTask = true;
										}
										else
										{

											peds[i].Task.RunTo(player.Position - (player.ForwardVector * 15f), false);
											peds[i].AlwaysKeepTask = true;
										}
									}
								}
								if ((Game.Player.WantedLevel != 0) && (PedIsCop(peds[i])))
								{
									peds[i].Task.ClearAll();
									Function.Call(Hash.SET_BLOCKING_OF_NON_TEMPORARY_EVENTS, peds[i], 1);
									if (isPlayerShooting() && Game.IsControlJustPressed(2, GTA.Control.Attack))
									{
										PlayerLastPosition = player.Position;
									}
									if (!(peds[i].IsInVehicle()))
									{
										if (distance < 40f)
										{
											if (NoWeapons)//Can see weapon if equipped
											{
												if (Function.Call<bool>(Hash.IS_PED_ARMED, player, 7))
												{
													PlayerLastPosition = player.Position;
													if (!peds[i].IsShooting && !peds[i].IsReloading)
													{
														peds[i].Task.ShootAt(player, AnimTime);
													}
												}
												else
												{
													if (!peds[i].IsShooting && !peds[i].IsReloading)
													{
														peds[i].Task.ShootAt(PlayerLastPosition, AnimTime);
													}
												}
											}
											else
											{
												if (Function.Call<bool>(Hash.IS_PED_ARMED, peds[i], 6))
												{
													if (!peds[i].IsShooting && !peds[i].IsReloading)
													{
														peds[i].Task.ShootAt(PlayerLastPosition, AnimTime);
													}
												}
												if (!Function.Call<bool>(Hash.IS_PED_ARMED, peds[i], 6))
												{
													peds[i].Task.RunTo(PlayerLastPosition, false);
												}
											}
										}
										else
										{
											peds[i].Task.RunTo(PlayerLastPosition - (player.ForwardVector * 15f), false);
										}
										peds[i].AlwaysKeepTask = true;
									}

									if (peds[i].IsInHeli)
									{
										if (peds[i].SeatIndex == VehicleSeat.Driver)
										{
											peds[i].Task.CruiseWithVehicle(peds[i].CurrentVehicle, 40);
										}
										if (peds[i].SeatIndex != VehicleSeat.Driver)
										{
											peds[i].Task.AimAt(PlayerLastPosition, AnimTime);
										}
									}
									// The tank is excluded by model name and handled separately
									// below.
									if ((peds[i].IsInPoliceVehicle) && !(peds[i].IsInHeli) && (peds[i].CurrentVehicle.Model != "rhino"))
									{
										if (peds[i].SeatIndex == VehicleSeat.Driver)
										{
											peds[i].Task.DriveTo(peds[i].CurrentVehicle, PlayerLastPosition, 10, 40);
										}
										if (peds[i].SeatIndex != VehicleSeat.Driver)
										{
											peds[i].Task.ReloadWeapon();
										}
									}
									if (peds[i].IsInVehicle() && peds[i].CurrentVehicle.Model == "rhino")
									{
										if (peds[i].SeatIndex == VehicleSeat.Driver)
										{
											for (int j = 0; j < peds.Length; j++)
											{
												if (peds[i] != peds[j] && peds[j] != player)
												{
													peds[i].Task.VehicleShootAtPed(peds[j]);
												}

											}
										}
										if (peds[i].SeatIndex != VehicleSeat.Driver)
										{
											peds[i].Task.ReloadWeapon();
											if(peds[i].CurrentVehicle.IsStopped)
											{
												peds[i].Task.LeaveVehicle();
											}
										}
									}
								}

								if (!(peds[i].IsInCombat))
								{
									if (PedsReactTimer == 0)
									{
										if (Function.Call<bool>(Hash.IS_PED_FACING_PED, peds[i], player, 90f) && distance < 10f)
										{
											peds[i].Task.ClearAll();
											peds[i].Task.ReactAndFlee(player);
										}
									}

									// No shot for 200 invisible ticks means calm: non-fleeing peds
									// ignore events. A recent shot lets peds within 20 units
									// panic.
									if (ShockingEventTimer >= 200)
									{
										if (!(peds[i].IsFleeing))
										{
											Function.Call(Hash.SET_BLOCKING_OF_NON_TEMPORARY_EVENTS, peds[i], 1);
										}
										if (!(peds[i].IsFleeing))
										{
											Function.Call(Hash.SET_PED_FLEE_ATTRIBUTES, peds[i], 0, 0);
										}
									}
									else
											if (ShockingEventTimer < 200)
									{
										if (distance < 20f)
										{
											Function.Call(Hash.SET_BLOCKING_OF_NON_TEMPORARY_EVENTS, peds[i], 0);
											Function.Call(Hash.SET_PED_FLEE_ATTRIBUTES, peds[i], 0, 1);
										}
									}
								}
								// Any damage between the player and this ped reveals the exact
								// position. The damage record is then cleared so the same hit does
								// not count again on the next run.
								if (peds[i].WasKilledByStealth || PedHitByPlayer || PlayerHitByPed)
								{
									PlayerLastPosition = player.Position;
									Function.Call(Hash.CLEAR_ENTITY_LAST_DAMAGE_ENTITY, player);
									Function.Call(Hash.CLEAR_ENTITY_LAST_DAMAGE_ENTITY, peds[i]);
								}
							}
						}
						else if (player.RelationshipGroup == peds[i].RelationshipGroup)
						{
							// Allies in the player's relationship group get extra health and share
							// the translucency.
							peds[i].MaxHealth = player.MaxHealth + 200;
							if (Invisibletoggle)
							{
								peds[i].Alpha = 50;
							}
							if (Invisibletoggle == false || StealthTimer > MaxStealthTime - 20)
							{
								peds[i].ResetAlpha();
							}
							MakeWeaponInvisible(peds[i]);
						}
					}
				}
			}
		}
		void RestoreTasks()
		{
			// Restores only peds within 100 units. Peds further away keep the blinded settings.
			Ped[] peds = GTA.World.GetNearbyPeds(player, 100);

			if (peds != null)
			{
				for (int i = 0; i < peds.Length; i++)
				{
					if ((peds[i] != player))
					{
						if (player.RelationshipGroup != peds[i].RelationshipGroup)
						{
							//Restore perception settings
							Function.Call(Hash.SET_PED_VISUAL_FIELD_PERIPHERAL_RANGE, peds[i], 0f);
							Function.Call(Hash.SET_PED_VISUAL_FIELD_MAX_ELEVATION_ANGLE, peds[i], 15f);
							Function.Call(Hash.SET_PED_VISUAL_FIELD_MIN_ELEVATION_ANGLE, peds[i], 15f);
							Function.Call(Hash.SET_PED_VISUAL_FIELD_MAX_ANGLE, peds[i], 45f);
							Function.Call(Hash.SET_PED_ALERTNESS, peds[i], 3);
							Function.Call(Hash.SET_PED_COMBAT_RANGE, peds[i], 2);
							Function.Call(Hash.SET_PED_SEEING_RANGE, peds[i], 1f);
							Function.Call(Hash.SET_PED_HEARING_RANGE, peds[i], 1f);
							Function.Call(Hash.SET_BLOCKING_OF_NON_TEMPORARY_EVENTS, peds[i], 0);
							peds[i].BlockPermanentEvents = false;
							peds[i].AlwaysKeepTask = false;
							if (Game.Player.WantedLevel != 0)
							{
								if (PedIsCop(peds[i]))
								{
									peds[i].Task.FightAgainst(player, 2000);
								}
							}
						}
						else
						{
							if (Invisibletoggle)
							{
								peds[i].Alpha = 50;
							}
							if (Invisibletoggle == false || StealthTimer > MaxStealthTime - 20)
							{
								peds[i].ResetAlpha();
							}
							MakeWeaponInvisible(peds[i]);
						}
					}
				}
			}
		}
		void ModToggle()
		{
			INISettings();
			PlayerLastPosition = Game.Player.Character.Position;
			// Restarting at 0 re-arms the one-shot reactions that fire when the counter reaches 20
			// or 30.
			PedsReactTimer = 0;
			if (StealthMovementOnly)
				Function.Call(GTA.Native.Hash.SET_PED_STEALTH_MOVEMENT, player, 1, "DEFAULT_ACTION");

			if (!Invisibletoggle)
			{
				if (!HadBurnout)
				{
					Invisibletoggle = true;
					UI.Notify("Optical Camo: ~g~On~g~");
				}
				else
				{
					UI.Notify("~b~Optical Camo still cooling down!");
				}
			}
			else if (Invisibletoggle)
			{
				Invisibletoggle = false;
				UI.Notify("Optical Camo: ~r~Off~r~");
			}
		}
		void WalkThruWallsToggle()
		{
			if (Game.CurrentInputMode == InputMode.GamePad)
			{
				if (Game.IsControlPressed(2, WalkThruWallsButton1))
				{
					Game.DisableControl(2, WalkThruWallsButton2);
					if (Game.IsControlJustPressed(2, WalkThruWallsButton2))
					{
						WalkThroughWallsFunction();
					}
				}
			}
			if (Game.CurrentInputMode == InputMode.MouseAndKeyboard)
			{
				if (Game.IsKeyPressed(WalkThroughWallsKey))
				{
					WalkThroughWallsFunction();
					// The same pause as the mod key, because the key state is checked while held
					// rather than on press.
					Script.Wait(100);
				}
			}
		}
		void WalkThroughWallsFunction()
		{
			if (WalkThruWallsNow == false)
			{
				UI.Notify("Walk Through Walls: ~g~On~g~");
				WalkThruWallsNow = true;
			}
			else
				if (WalkThruWallsNow == true)
			{
				UI.Notify("Walk Through Walls: ~r~Off~r~");
				WalkThruWallsNow = false;
			}
		}
		void OverheatFXThisFrame()
		{
			Function.Call(Hash.REQUEST_NAMED_PTFX_ASSET, "scr_familyscenem");
			Function.Call(Hash.USE_PARTICLE_FX_ASSET, "scr_familyscenem");
			// One non-looped smoke burst on the player. It needs no cleanup.
			Function.Call(Hash.START_PARTICLE_FX_NON_LOOPED_ON_ENTITY, "scr_meth_pipe_smoke", Game.Player.Character, 0.0, 0.0, 0.3, 50.0, 0.0, 180.0, 2.0, false, false, false);
		}
		void RayFXTrail()
		{
			Function.Call(Hash.REQUEST_NAMED_PTFX_ASSET, "scr_minigamegolf");
			Function.Call(Hash.USE_PARTICLE_FX_ASSET, "scr_minigamegolf");
			for (int i = 0; i < Bones.Count; i++)
			{
				Trail = Function.Call<int>(Hash.START_PARTICLE_FX_LOOPED_ON_PED_BONE, "scr_golf_ball_trail", Game.Player.Character, 0.0, 0.0, 0.0, 50.0, 0.0, 180.0, Bones[i], 0.3, false, false, false);
				Function.Call(Hash.SET_PARTICLE_FX_LOOPED_COLOUR, Trail, 0f, 0f, 200f, false);
				TrailList.Add(Trail);
			}

		}
		void Speech(Ped ped)
		{
			// The audio flag is set only around the speech call and is switched back off right
			// after.
			Function.Call(Hash.SET_AUDIO_FLAG, "IsDirectorModeActive", 1);
			Function.Call(Hash.STOP_CURRENT_PLAYING_AMBIENT_SPEECH, ped);
			Function.Call(Hash.PLAY_PED_AMBIENT_SPEECH_NATIVE, ped, "GENERIC_SHOCKED_HIGH", "Speech_Params_Force_Shouted_Critical");
			Function.Call(Hash.SET_AUDIO_FLAG, "IsDirectorModeActive", 0);
		}
		void MakeWeaponInvisible(Ped ped)
		{
			// When enemies may see weapons, the weapon keeps its normal look.
			if (!NoWeapons)
			{
				if (Function.Call<bool>(Hash.IS_PED_ARMED, ped, 7))
				{
					Entity entity = Function.Call<Entity>(Hash.GET_CURRENT_PED_WEAPON_ENTITY_INDEX, ped);
					if (entity != null)
					{
						if (Invisibletoggle)
						{
							entity.Alpha = 50;
						}
						// The weapon is made visible again once the camo is off or in its final 20
						// ticks before overheating.
						if (Invisibletoggle == false || StealthTimer > MaxStealthTime - 20)
						{
							entity.ResetAlpha();
						}
					}
				}
			}
		}
		bool PedIsCop(Ped ped)
		{
			if ((Function.Call<int>(Hash.GET_PED_TYPE, ped) == (int)PedType.Cop) || (Function.Call<int>(Hash.GET_PED_TYPE, ped) == (int)PedType.SWAT) || (Function.Call<int>(Hash.GET_PED_TYPE, ped) == (int)PedType.Army))
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		void BulletImpactCoord()
		{
			Vector3 BulletImpactPos = player.GetLastWeaponImpactCoords();
			Ped[] peds = GTA.World.GetNearbyPeds(BulletImpactPos, 15f);
			if (peds != null)
			{
				for (int i = 0; i < peds.Length; i++)
				{
					if (peds[i] != player)
					{
						// A zero vector means no impact recorded yet, so TryAgain makes the caller
						// retry next tick.
						if (!(BulletImpactPos.X == 0 && BulletImpactPos.Y == 0 && BulletImpactPos.Z == 0))
						{
							Function.Call(Hash.SET_BLOCKING_OF_NON_TEMPORARY_EVENTS, peds[i], 0);
							Function.Call(Hash.SET_PED_FLEE_ATTRIBUTES, peds[i], 0, 1);
							TryAgain = false;
						}
						else
						{
							TryAgain = true;
						}
					}
				}
				for (int i = 0; i < peds.Length; i++)
				{
					peds[i] = null;
				}
			}
		}
		void PedDriversDontSeeYou(Ped p)
		{
			if (p.IsInVehicle() && !p.CurrentVehicle.IsStopped)
			{
				// Changes the driving style of moving drivers so they do not stop for the player.
				Function.Call(Hash.SET_DRIVE_TASK_DRIVING_STYLE, p, 129);
				Function.Call(Hash.SET_PED_FLEE_ATTRIBUTES, p, 0, 1);
				if (Function.Call<bool>(Hash.IS_PED_FACING_PED, p, player, 45f))
				{
					Function.Call(Hash.SET_VEHICLE_REDUCE_GRIP, p.CurrentVehicle, true);
					// Nudges drivers facing the player forward by 0.3 per call, up to a speed of
					// 11.
					if (p.CurrentVehicle.Speed < 11)
					{
						p.CurrentVehicle.Speed += 0.3F;
					}
				}
				else
				{
					Function.Call(Hash.SET_VEHICLE_REDUCE_GRIP, p.CurrentVehicle, false);
				}
			}
		}
		void test()
		{
      		player.Task.HandsUp(AnimTime);
		}
		void OnKeyDown(object sender, KeyEventArgs e)
        {
        }
		void OnKeyUp(object sender, KeyEventArgs e)
		{
		}
	}
}
