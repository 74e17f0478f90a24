using Microsoft.Xna.Framework;

namespace Talvitia
{
	/// <summary>
	/// Phases a menu moves through while shown, entering or leaving.
	/// </summary>
	public enum MENUSTATUS
	{
		Idle, Entering, Exiting
	}

	public enum MENUITEMSTATUS
	{
		Idle, Selected
	}
}
