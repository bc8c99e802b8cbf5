using System;

namespace SmartGame
{
	/// <summary>
	/// Vecteur 2D compare par valeur, dont les composantes se modifient sur place
	/// </summary>
	public struct Vector2D
	{
		public double X;
		public double Y;

		public static readonly Vector2D Zero = new Vector2D(0, 0);

		public Vector2D(double x, double y)
		{
			X = x;
			Y = y;
		}

		/// <summary>
		/// La longueur du vecteur
		/// </summary>
		public double Norm()
		{
			return Math.Sqrt(X * X + Y * Y);
		}

		public static Vector2D operator +(Vector2D a, Vector2D b)
		{
			return new Vector2D(a.X + b.X, a.Y + b.Y);
		}

		public static Vector2D operator -(Vector2D a, Vector2D b)
		{
			return new Vector2D(a.X - b.X, a.Y - b.Y);
		}

		public static Vector2D operator *(double k, Vector2D v)
		{
			return new Vector2D(k * v.X, k * v.Y);
		}

		public static Vector2D operator /(Vector2D v, double k)
		{
			return new Vector2D(v.X / k, v.Y / k);
		}
	}
}
