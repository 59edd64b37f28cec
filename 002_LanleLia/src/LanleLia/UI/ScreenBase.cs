/*
 * Base for screens: each supplies a Name, flips pages when animating, and ignores Back unless
 * overriding it.
 */
namespace LanleLia.UI
{
	public abstract class ScreenBase : AnimatedWindow, IScreen
	{
		public abstract string Name { get; }

		protected override bool PageFlipAnimation { get { return true; } }

		public virtual void Back()
		{
		}
	}
}
