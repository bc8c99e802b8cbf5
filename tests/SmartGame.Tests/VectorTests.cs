/*
 * Checks Vector2D norm, scalar products, addition, subtraction, division, the X setter and
 * equality.
 */
using SmartGame;
using Xunit;

namespace SmartGame.Tests
{
	public class VectorTests
	{
		[Fact]
		public void ArithmeticAsBallUsesIt()
		{
			Vector2D lSpeed = new Vector2D(-5, 0);
			Vector2D lVector = new Vector2D(30, 40);
			Assert.Equal(5, new Vector2D(3, 4).Norm());
			// Scaling by 1/50 turns (30,40) into the unit vector (0.6,0.8).
			Assert.Equal(new Vector2D(0.6, 0.8), 1.0 / lVector.Norm() * lVector);
			Assert.Equal(new Vector2D(-4.5, 0), lSpeed + 0.1 * new Vector2D(5, 0));
			Assert.Equal(new Vector2D(15, 20), (lVector - Vector2D.Zero) / 2);
			lSpeed.X = lSpeed.X - 1;
			Assert.Equal(new Vector2D(-6, 0), lSpeed);
			Assert.True(new Vector2D(0, 0).Equals(Vector2D.Zero));
			Assert.False(lSpeed.Equals(new Vector2D(-1, -1)));
		}
	}
}
