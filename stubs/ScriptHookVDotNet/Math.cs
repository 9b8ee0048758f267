// Stand-in for ScriptHookVDotNet's GTA.Math.Vector3, with the operators the script uses.
namespace GTA.Math
{
	public struct Vector3
	{
		public float X;
		public float Y;
		public float Z;

		public Vector3(float x, float y, float z)
		{
			X = x;
			Y = y;
			Z = z;
		}

		public static Vector3 operator +(Vector3 left, Vector3 right)
		{
			return new Vector3(left.X + right.X, left.Y + right.Y, left.Z + right.Z);
		}

		public static Vector3 operator -(Vector3 left, Vector3 right)
		{
			return new Vector3(left.X - right.X, left.Y - right.Y, left.Z - right.Z);
		}

		public static Vector3 operator *(Vector3 vector, float scale)
		{
			return new Vector3(vector.X * scale, vector.Y * scale, vector.Z * scale);
		}

		/// <summary>
		/// ScriptHookVDotNet writes X:0 Y:0 Z:0 instead; the tests' task strings expect this form.
		/// </summary>
		public override string ToString()
		{
			return "(" + X + ", " + Y + ", " + Z + ")";
		}
	}
}
