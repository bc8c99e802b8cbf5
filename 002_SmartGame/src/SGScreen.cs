/*
 * Defines what every screen provides: its picture lives in mBufferImage, which Init builds and
 * Update and RefreashTotalScreen refresh. Each screen also reacts to mouse events and frees its
 * resources in Dispose. SGGlobals.ChangeScreen disposes the outgoing screen before calling Init on
 * the new one. SGBaseScreen leaves every member empty and never creates a buffer.
 */
using System.Drawing;

namespace SmartGame
{
	public abstract class SGScreen
	{
		public Image mBufferImage;

		public abstract void RefreashTotalScreen();

		public abstract void Init();
		public abstract void Update();
		public abstract void Dispose();

		public abstract void OnMouseDown(Point MousePos);
		public abstract void OnMouseMove(Point MousePos);
		public abstract void OnMouseUp(Point MousePos);


		// A ne pas redéfinir forcément dans la screen Fille
		public virtual void LostFocus()
		{
		}

		// A ne pas redéfinir forcément dans la screen Fille
		public virtual void GotFocus()
		{
		}


	}

	class SGBaseScreen : SGScreen
	{
		#region SGScreen Members

		public SGBaseScreen()
		{
		}

		public override void RefreashTotalScreen()
		{
		}

		public override void Init()
		{
		}

		public override void Update()
		{
		}

		public override void Dispose()
		{
		}

		public override void OnMouseDown(Point MousePos)
		{
		}

		public override void OnMouseMove(Point MousePos)
		{
		}

		public override void OnMouseUp(Point MousePos)
		{
		}

		#endregion
	}
}
