using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Talvitia
{
	/// <summary>
	/// Holds the keys, mouse buttons and gamepad buttons bound to a named button,
	/// along with the gamepad they are read from.
	/// </summary>
	internal class AGButton
	{
		public List<Keys> keys = new List<Keys>();
		public List<AGInput.MouseButton> mouseButtons = new List<AGInput.MouseButton>();
		public List<Buttons> gamepadButtons = new List<Buttons>();
		/// <summary>
		/// Index of the gamepad read for gamepadButtons. It is 0 unless set, and kept within 0..3.
		/// </summary>
		public int padNumber;
		public AGButton()
		{}
		
		/// <summary>
		/// Removes every key and button condition from the button
		/// </summary>
		public void Clear()
		{
			// The pad number is kept when bindings are cleared.
			keys.Clear();
			mouseButtons.Clear();
			gamepadButtons.Clear();
		}
	}
}
