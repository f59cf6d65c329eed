// Stands in for Google.AR.Core.Pose (Xamarin.Google.ARCore): a rigid transform, a translation and a rotation
// quaternion (x, y, z, w); the maths is ARCore's.
using System;
using global::Android.Runtime;

namespace Google.AR.Core
{
	[Register ("com/google/ar/core/Pose", DoNotGenerateAcw = true)]
	public class Pose : Java.Lang.Object
	{
		public static readonly Pose Identity = new Pose (new float [] { 0, 0, 0 }, new float [] { 0, 0, 0, 1 });

		readonly float [] t;
		readonly float [] q;

		public Pose (float [] translation, float [] rotation)
		{
			t = new [] { translation [0], translation [1], translation [2] };
			q = new [] { rotation [0], rotation [1], rotation [2], rotation [3] };
		}

		public float Tx () => t [0];
		public float Ty () => t [1];
		public float Tz () => t [2];
		public float Qx () => q [0];
		public float Qy () => q [1];
		public float Qz () => q [2];
		public float Qw () => q [3];

		public static Pose MakeTranslation (float tx, float ty, float tz) => new Pose (new [] { tx, ty, tz }, new float [] { 0, 0, 0, 1 });

		public static Pose MakeRotation (float x, float y, float z, float w) => new Pose (new float [] { 0, 0, 0 }, new [] { x, y, z, w });

		static float [] Multiply (float [] a, float [] b) => new [] {
			a [3] * b [0] + a [0] * b [3] + a [1] * b [2] - a [2] * b [1],
			a [3] * b [1] - a [0] * b [2] + a [1] * b [3] + a [2] * b [0],
			a [3] * b [2] + a [0] * b [1] - a [1] * b [0] + a [2] * b [3],
			a [3] * b [3] - a [0] * b [0] - a [1] * b [1] - a [2] * b [2],
		};

		float [] Rotate (float [] v)
		{
			var r = Multiply (Multiply (q, new [] { v [0], v [1], v [2], 0f }), new [] { -q [0], -q [1], -q [2], q [3] });
			return new [] { r [0], r [1], r [2] };
		}

		/// <summary>This pose after the other: the other's transform applied first.</summary>
		public Pose Compose (Pose rhs)
		{
			var rt = Rotate (rhs.t);
			return new Pose (new [] { t [0] + rt [0], t [1] + rt [1], t [2] + rt [2] }, Multiply (q, rhs.q));
		}

		public float [] TransformPoint (float [] point)
		{
			var r = Rotate (point);
			return new [] { r [0] + t [0], r [1] + t [1], r [2] + t [2] };
		}

		public float [] RotateVector (float [] vector) => Rotate (vector);

		public float [] GetXAxis () => Rotate (new float [] { 1, 0, 0 });
		public float [] GetYAxis () => Rotate (new float [] { 0, 1, 0 });
		public float [] GetZAxis () => Rotate (new float [] { 0, 0, 1 });

		/// <summary>Linear interpolation of the translations, spherical of the rotations.</summary>
		public static Pose MakeInterpolated (Pose a, Pose b, float t)
		{
			var translation = new float [3];
			for (int i = 0; i < 3; i++)
				translation [i] = a.t [i] + (b.t [i] - a.t [i]) * t;
			var dot = a.q [0] * b.q [0] + a.q [1] * b.q [1] + a.q [2] * b.q [2] + a.q [3] * b.q [3];
			var sign = dot < 0 ? -1f : 1f;
			dot = Math.Abs (dot);
			float wa, wb;
			if (dot > 0.9995f) {
				wa = 1 - t;
				wb = t;
			} else {
				var theta = Math.Acos (dot);
				var sin = Math.Sin (theta);
				wa = (float) (Math.Sin ((1 - t) * theta) / sin);
				wb = (float) (Math.Sin (t * theta) / sin);
			}
			var rotation = new float [4];
			var length = 0f;
			for (int i = 0; i < 4; i++) {
				rotation [i] = wa * a.q [i] + wb * sign * b.q [i];
				length += rotation [i] * rotation [i];
			}
			length = (float) Math.Sqrt (length);
			for (int i = 0; i < 4; i++)
				rotation [i] /= length;
			return new Pose (translation, rotation);
		}

		public void ToMatrix (float [] dest, int offset)
		{
			float x = q [0], y = q [1], z = q [2], w = q [3];
			dest [offset + 0] = 1 - 2 * (y * y + z * z); dest [offset + 1] = 2 * (x * y + z * w); dest [offset + 2] = 2 * (x * z - y * w); dest [offset + 3] = 0;
			dest [offset + 4] = 2 * (x * y - z * w); dest [offset + 5] = 1 - 2 * (x * x + z * z); dest [offset + 6] = 2 * (y * z + x * w); dest [offset + 7] = 0;
			dest [offset + 8] = 2 * (x * z + y * w); dest [offset + 9] = 2 * (y * z - x * w); dest [offset + 10] = 1 - 2 * (x * x + y * y); dest [offset + 11] = 0;
			dest [offset + 12] = t [0]; dest [offset + 13] = t [1]; dest [offset + 14] = t [2]; dest [offset + 15] = 1;
		}
	}
}
