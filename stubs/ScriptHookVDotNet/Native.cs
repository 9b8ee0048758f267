// Stand-in for ScriptHookVDotNet's native calls: each is recorded, and the host answers those that return a value.
using System;
using System.Collections.Generic;

namespace GTA.Native
{
	/// <summary>
	/// The natives the script calls.
	/// </summary>
	public enum Hash
	{
		CLEAR_ENTITY_LAST_DAMAGE_ENTITY,
		GET_CURRENT_PED_WEAPON_ENTITY_INDEX,
		GET_PED_STEALTH_MOVEMENT,
		GET_PED_TYPE,
		HAS_ENTITY_BEEN_DAMAGED_BY_ENTITY,
		IS_PED_ARMED,
		IS_PED_FACING_PED,
		IS_PED_SHOOTING,
		IS_PED_WEAPON_READY_TO_SHOOT,
		PLAY_PED_AMBIENT_SPEECH_NATIVE,
		REMOVE_PARTICLE_FX,
		REQUEST_NAMED_PTFX_ASSET,
		SET_AUDIO_FLAG,
		SET_BLOCKING_OF_NON_TEMPORARY_EVENTS,
		SET_DISPATCH_COPS_FOR_PLAYER,
		SET_DRIVE_TASK_DRIVING_STYLE,
		SET_PARTICLE_FX_LOOPED_COLOUR,
		SET_PED_ALERTNESS,
		SET_PED_CAPSULE,
		SET_PED_COMBAT_RANGE,
		SET_PED_FLEE_ATTRIBUTES,
		SET_PED_HEARING_RANGE,
		SET_PED_SEEING_RANGE,
		SET_PED_STEALTH_MOVEMENT,
		SET_PED_VISUAL_FIELD_MAX_ANGLE,
		SET_PED_VISUAL_FIELD_MAX_ELEVATION_ANGLE,
		SET_PED_VISUAL_FIELD_MIN_ELEVATION_ANGLE,
		SET_PED_VISUAL_FIELD_PERIPHERAL_RANGE,
		SET_VEHICLE_REDUCE_GRIP,
		START_PARTICLE_FX_LOOPED_ON_PED_BONE,
		START_PARTICLE_FX_NON_LOOPED_ON_ENTITY,
		STOP_CURRENT_PLAYING_AMBIENT_SPEECH,
		TASK_SEEK_COVER_FROM_PED,
		USE_PARTICLE_FX_ASSET
	}

	public static class Function
	{
		/// <summary>
		/// Every native called, in order, with its arguments.
		/// </summary>
		public static readonly List<(Hash Hash, object[] Arguments)> Calls = new List<(Hash Hash, object[] Arguments)>();

		/// <summary>
		/// Set by the host to answer natives that return a value; null, or no answer of type T, gives default(T).
		/// </summary>
		public static Func<Hash, object[], object> Answer { get; set; }

		public static void Call(Hash hash, params object[] arguments)
		{
			Calls.Add((hash, arguments));
		}

		public static T Call<T>(Hash hash, params object[] arguments)
		{
			Call(hash, arguments);
			object answer = Answer == null ? null : Answer(hash, arguments);
			return answer is T ? (T)answer : default(T);
		}
	}
}
