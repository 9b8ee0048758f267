// Stand-in for the game's entities: they hold what the host sets, and each ped records the tasks it is given.
using System;
using System.Collections.Generic;
using GTA.Math;

namespace GTA
{
	public enum VehicleSeat
	{
		/// <summary>
		/// 0 and up are the other seats.
		/// </summary>
		Driver = -1
	}

	public class Entity
	{
		public Vector3 Position { get; set; }
		public Vector3 ForwardVector { get; set; }
		public Vector3 RightVector { get; set; }
		public bool IsAlive { get; set; } = true;
		public int MaxHealth { get; set; }
		public int Alpha { get; set; } = 255;

		public void ResetAlpha()
		{
			Alpha = 255;
		}
	}

	public class Ped : Entity
	{
		/// <summary>
		/// Every task given through Task, in order.
		/// </summary>
		public readonly List<string> TasksGiven = new List<string>();

		public Ped()
		{
			Task = new Tasks(this);
		}

		public Tasks Task { get; private set; }
		public Vehicle CurrentVehicle { get; set; }
		public Vector3 LastWeaponImpact { get; set; }
		public int RelationshipGroup { get; set; }
		public VehicleSeat SeatIndex { get; set; }
		public bool IsStopped { get; set; }
		public bool IsWalking { get; set; }
		public bool IsRunning { get; set; }
		public bool IsSprinting { get; set; }
		public bool IsInMeleeCombat { get; set; }
		public bool IsShooting { get; set; }
		public bool IsInCombat { get; set; }
		public bool IsFleeing { get; set; }
		public bool WasKilledByStealth { get; set; }
		public bool IsReloading { get; set; }
		public bool IsInHeli { get; set; }
		public bool IsInPoliceVehicle { get; set; }
		public bool AlwaysKeepTask { get; set; }
		public bool BlockPermanentEvents { get; set; }

		public bool IsOnFoot
		{
			get { return CurrentVehicle == null; }
		}

		public bool IsInVehicle()
		{
			return CurrentVehicle != null;
		}

		public Vector3 GetLastWeaponImpactCoords()
		{
			return LastWeaponImpact;
		}
	}

	public class Vehicle : Entity
	{
		public float Speed { get; set; }
		public Model Model { get; set; }
		public bool IsStopped { get; set; }
	}

	/// <summary>
	/// A model known by its name; names compare without regard to case.
	/// </summary>
	public struct Model
	{
		readonly string name;

		public Model(string name)
		{
			this.name = name;
		}

		public static implicit operator Model(string name)
		{
			return new Model(name);
		}

		public static bool operator ==(Model left, Model right)
		{
			return string.Equals(left.name, right.name, StringComparison.OrdinalIgnoreCase);
		}

		public static bool operator !=(Model left, Model right)
		{
			return !(left == right);
		}

		public override bool Equals(object obj)
		{
			return obj is Model && this == (Model)obj;
		}

		public override int GetHashCode()
		{
			return name == null ? 0 : name.ToUpperInvariant().GetHashCode();
		}
	}

	/// <summary>
	/// The tasks a ped can be given; each is written to the ped's TasksGiven as its name and arguments.
	/// </summary>
	public class Tasks
	{
		readonly Ped ped;

		public Tasks(Ped ped)
		{
			this.ped = ped;
		}

		void Give(string task, params object[] arguments)
		{
			ped.TasksGiven.Add((task + " " + string.Join(", ", arguments)).TrimEnd());
		}

		/// <summary>
		/// This stub writes only the word ped for the target, and it drops the target or vehicle
		/// given to CruiseWithVehicle, DriveTo, VehicleShootAtPed, ReactAndFlee and FightAgainst,
		/// so recorded tasks never show what they aim at; ScriptHookVDotNet's Tasks pass that ped
		/// or vehicle on to the game.
		/// </summary>
		public void ShootAt(Ped target, int duration)
		{
			Give("ShootAt", "ped", duration);
		}

		public void ShootAt(Vector3 position, int duration)
		{
			Give("ShootAt", position, duration);
		}

		public void RunTo(Vector3 position, bool ignorePaths)
		{
			Give("RunTo", position, ignorePaths);
		}

		public void AimAt(Vector3 position, int duration)
		{
			Give("AimAt", position, duration);
		}

		public void CruiseWithVehicle(Vehicle vehicle, float speed)
		{
			Give("CruiseWithVehicle", speed);
		}

		public void DriveTo(Vehicle vehicle, Vector3 position, float radius, float speed)
		{
			Give("DriveTo", position, radius, speed);
		}

		public void ReloadWeapon()
		{
			Give("ReloadWeapon");
		}

		public void VehicleShootAtPed(Ped target)
		{
			Give("VehicleShootAtPed");
		}

		public void LeaveVehicle()
		{
			Give("LeaveVehicle");
		}

		public void ClearAll()
		{
			Give("ClearAll");
		}

		public void ReactAndFlee(Ped target)
		{
			Give("ReactAndFlee");
		}

		public void FightAgainst(Ped target, int duration)
		{
			Give("FightAgainst", duration);
		}

		public void HandsUp(int duration)
		{
			Give("HandsUp", duration);
		}
	}
}
