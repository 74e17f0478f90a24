using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Talvitia
{
    /// <summary>
    /// Integration methods for the different input methods, including mouse, keyboard, and gamepads, along with methods relying on all three: buttons, and mouse emulation.
    /// </summary>
    public static class AGInput
    {
		/// <summary>
		/// Mouse buttons held this frame. MouseUpdate swaps this list into mLastDown, so pressed
		/// and released checks compare two frames.
		/// </summary>
		private static List<MouseButton> mCurrentDown = new List<MouseButton>();
		private static List<MouseButton> mLastDown = new List<MouseButton>();
		private static int lastWheel=0;
		private static int currentWheel=0;
		private static bool mouseEmulationBool = false;
		/// <summary>
		/// Screen position where the cursor was recentred last frame. Emulated movement is measured
		/// from it.
		/// </summary>
		private static Point msLastPos=Point.Zero;
		/// <summary>
		/// Emulated cursor in camera space, clamped to the camera size. It is only used while
		/// emulation is on and the game window is active.
		/// </summary>
		private static Vector2 mousePos;
		private static List<Keys> currentDown = new List<Keys>();
		private static List<Keys> lastDown = new List<Keys>();
		/// <summary>
		/// Four fixed slots. Gamepad index arguments outside 0..3 throw.
		/// </summary>
		private static GamePadState[] currentStateGamepad = new GamePadState[4];
		private static GamePadState[] lastStateGamepad = new GamePadState[4];
		private static Dictionary<string,AGButton> buttons = new Dictionary<string,AGButton>();
	
		/// <summary>
		/// Whether the mouse position is emulated by the mouse
		/// </summary>
		/// <value><c>true</c> if the mouse is emulated; otherwise, <c>false</c>.</value>
		public static bool mouseEmulation
		{
			get { return mouseEmulationBool;}
			set
			{
				// The emulated position is seeded from the real cursor, in camera space, only on
				// an off-to-on switch, so turning emulation on again while it is already on keeps
				// the current position. Movement is measured from where the cursor is then.
				if (!mouseEmulationBool)
				{
					if (value)
					{
						mousePos = MouseGetPosition().ToVector2();
						msLastPos = Mouse.GetState().Position;
					}
				}
				mouseEmulationBool = value;
			}
		}
			
			/// <summary>
			/// Defines the various possible mouse buttons
			/// </summary>
			public enum MouseButton
			{
				/// <summary>
				/// The left mouse button.
				/// </summary>
			    Left=0,
				/// <summary>
				/// The right mouse button.
				/// </summary>
			    Right=1,
				/// <summary>
				/// The middle mouse button.
				/// </summary>
			    Middle=2,
				/// <summary>
				/// The first X button of the mouse (used commonly for the back button)
				/// </summary>
			    XButton1=3,
				/// <summary>
				/// The second X button of the mouse (used commonly for the forward button).
				/// </summary>
			    XButton2=4
			}
			
        //MOUSE
		/// <summary>
		/// Updates the mouse input and must be called (and is, by default) in the Update function
		/// </summary>
        public static void MouseUpdate()
        {
			MouseState mState = Mouse.GetState();
			// This reassigns the list rather than copying it. A new list is then created, so the
			// previous frame's list stays intact.
			mLastDown = mCurrentDown;
			mCurrentDown = new List<MouseButton>();
			lastWheel = currentWheel;
			currentWheel = mState.ScrollWheelValue;
			if (mState.LeftButton == ButtonState.Pressed)
				mCurrentDown.Add(MouseButton.Left);
			if (mState.RightButton == ButtonState.Pressed)
				mCurrentDown.Add(MouseButton.Right);
			if (mState.MiddleButton == ButtonState.Pressed)
				mCurrentDown.Add(MouseButton.Middle);
			if (mState.XButton1  == ButtonState.Pressed)
				mCurrentDown.Add(MouseButton.XButton1);
			if (mState.XButton2 == ButtonState.Pressed)
				mCurrentDown.Add(MouseButton.XButton2);
        }
		
		/// <summary>
		/// Emulates the mouse position relative to cursor device movement, and must be called in Update if AGTalvitia.talvitia.mouseEmulation is set to true
		/// </summary>
		public static void VirtualMouse()
		{
			MouseState mState = Mouse.GetState();
			Rectangle dispRect = AGTalvitia.talvitia.Window.ClientBounds;
			if (mouseEmulation && AGTalvitia.talvitia.IsActive)
			{
			Camera camera = AGTalvitia.talvitia.gameCamera;
			Point mouseDif = mState.Position-msLastPos;
			// Raw pixel movement is divided by the zoom to convert it into camera units, then
			// clamped to 0..Width and 0..Height. For example, a 10 px move at zoom 2 moves the
			// cursor 5.
			mousePos = new Vector2(Math.Max(Math.Min(mousePos.X + mouseDif.X/camera.Zoom,camera.Width),0),Math.Max(Math.Min(mousePos.Y + mouseDif.Y/camera.Zoom,camera.Height),0));
			// The system cursor is hidden only when a default font is set.
			if (AGTalvitia.talvitia.defaultFont != null)
				AGTalvitia.talvitia.IsMouseVisible = false;
			// The real cursor is recentred every frame so the next movement delta is not cut off
			// at the window edges.
			Mouse.SetPosition(dispRect.Width/2,dispRect.Height/2);
			msLastPos = new Point(dispRect.Width/2,dispRect.Height/2);
			}
			else
				AGTalvitia.talvitia.IsMouseVisible = true;
		}
		/// <summary>
		/// Returns true if the given mouse button is currently pressed
		/// </summary>
		/// <returns><c>true</c>, if currently pressed, <c>false</c> otherwise.</returns>
		/// <param name="button">Button.</param>
		public static bool MouseButtonDown(MouseButton button)
        {
            return mCurrentDown.Contains(button);
        }
		
		/// <summary>
		/// Returns true if the given mouse button was released in the past frame
		/// </summary>
		/// <returns><c>true</c>, if the button was released on the current frame, <c>false</c> otherwise.</returns>
		/// <param name="button">Button.</param>
		public static bool MouseButtonReleased(MouseButton button)
        {
        	return !mCurrentDown.Contains(button)&& mLastDown.Contains(button);
        }
		
		/// <summary>
		/// Returns true if the given mouse button has been pressed on this frame
		/// </summary>
		/// <returns><c>true</c>, if the button was just pressed, <c>false</c> otherwise.</returns>
		/// <param name="button">Button.</param>
		public static bool MouseButtonPressed(MouseButton button)
        {
			return mCurrentDown.Contains(button) && !mLastDown.Contains(button);
        }
			
		/// <summary>
		/// Gets the position of the mouse on the x coordinate (scaled back automatically)
		/// </summary>
		/// <returns>The x position of the mouse.</returns>
		public static int MouseGetX()
        {
            Camera camera = AGTalvitia.talvitia.gameCamera;
			Rectangle dispRect = AGTalvitia.talvitia.screenRectangle;
			// Window pixels are converted to camera space, then offset by the camera position to
			// get room coordinates.
			int windowX = (int)((Mouse.GetState().X-dispRect.X) / camera.Zoom) + camera.position.X;
			if (mouseEmulation && AGTalvitia.talvitia.IsActive)
				windowX = (int)mousePos.X + camera.position.X;
			return windowX;
        }
		
		/// <summary>
		/// Gets the position of the mouse on the y coordinate
		/// </summary>
		/// <returns>The y position of the mouse.</returns>
		public static int MouseGetY()
        {
            Camera camera = AGTalvitia.talvitia.gameCamera;
			Rectangle dispRect = AGTalvitia.talvitia.screenRectangle;
			int windowY = (int)((Mouse.GetState().Y-dispRect.Y) / camera.Zoom) + camera.position.Y;
			if (mouseEmulation && AGTalvitia.talvitia.IsActive)
				windowY = (int)mousePos.Y + camera.position.Y;
			return windowY;
        }
		
		/// <summary>
		/// Gets the position of the mouse as a vector2 relative to the game level
		/// </summary>
		/// <returns>The position of the mouse.</returns>
		public static Point MouseGetRoomPosition()
        {
			Camera camera = AGTalvitia.talvitia.gameCamera;
			Rectangle dispRect = AGTalvitia.talvitia.screenRectangle;
			// This has the same conversion as MouseGetX and MouseGetY, but X and Y come from two
			// separate Mouse.GetState calls.
			Point windowPos = new Point((int)((Mouse.GetState().X-dispRect.X) / camera.Zoom), (int)((Mouse.GetState().Y-dispRect.Y) / camera.Zoom)) + camera.position;
			if (mouseEmulation && AGTalvitia.talvitia.IsActive)
				windowPos = mousePos.ToPoint() + camera.position;
            return windowPos;
        }
		
		/// <summary>
		/// Gets the position relative to the camera object
		/// </summary>
		/// <returns>The camera position.</returns>
		public static Point MouseGetPosition()
        {
			Camera camera = AGTalvitia.talvitia.gameCamera;
			Rectangle dispRect = AGTalvitia.talvitia.screenRectangle;
			// Camera-space position without the camera offset, clamped just below. The lower bound
			// is -1, so one unit outside the left or top edge can be told apart from the edge
			// itself.
			Point windowPos = new Point((int)((Mouse.GetState().X-dispRect.X) / camera.Zoom), (int)((Mouse.GetState().Y-dispRect.Y) / camera.Zoom));
			if (mouseEmulation && AGTalvitia.talvitia.IsActive)
				windowPos = mousePos.ToPoint();
			if (windowPos.X < -1)
				windowPos.X = -1;
			if (windowPos.X > camera.Width)
				windowPos.X = camera.Width;
			if (windowPos.Y < -1)
				windowPos.Y = -1;
			if (windowPos.Y > camera.Height)
				windowPos.Y = camera.Height;
            return windowPos;
        }
		
		/// <summary>
		/// Gets the mouse wheel position
		/// </summary>
		/// <returns>The mouse wheel position.</returns>
		public static int MouseWheel()
        {
            return currentWheel;
        }
		
		/// <summary>
		/// Gets the mouse wheel position difference since last frame
		/// </summary>
		/// <returns>The mouse wheel position difference.</returns>
		public static int MouseWheelDifference()
        {
            return currentWheel - lastWheel;
        }
		
		/// <summary>
		/// Returns whether the mouse wheel increased on this frame
		/// </summary>
		/// <returns><c>true</c> if increased; otherwise, <c>false</c>.</returns>
		public static bool MouseWheelUp()
        {
			// These comparisons use the raw cumulative wheel value, so any change in that value
			// counts, however small.
			return currentWheel > lastWheel;
        }
		
		/// <summary>
		/// Returns whether the mouse wheel decreased on this frame
		/// </summary>
		/// <returns><c>true</c> if decreased; otherwise, <c>false</c>.</returns>
		public static bool MouseWheelDown()
        {
            return currentWheel < lastWheel;
        }
        //KEYBOARD
		/// <summary>
		/// Returns true if the given key is currently being pressed
		/// </summary>
		/// <returns><c>true</c>, if down, <c>false</c> otherwise.</returns>
		/// <param name="key">Key.</param>
        public static bool KeyDown(Keys key)
        {
            return currentDown.Contains(key);
        }
       
        /// <summary>
        /// Checks if any key is pressed and returns true if so
        /// </summary>
        /// <returns><c>true</c>, if any key is pressed, <c>false</c> otherwise.</returns>
        public static bool KeyDown()
        {
            return currentDown.Count>0;
        }
		/// <summary>
		/// Returns true if the given key has just been pressed down on this frame
		/// </summary>
		/// <returns><c>true</c>, if key was just pressed, <c>false</c> otherwise.</returns>
		/// <param name="key">Key.</param>
        public static bool KeyPressed(Keys key)
        {
            return currentDown.Contains(key) && !lastDown.Contains(key);
        }
        
        /// <summary>
		/// Returns true if any key has just been pressed down on this frame
        /// </summary>
        /// <returns><c>true</c>, if any key was just pressed, <c>false</c> otherwise.</returns>
        public static bool KeyPressed()
        {
            foreach (Keys s in currentDown)
            {
                if (!lastDown.Contains(s))
                    return true;
            }
            return false;
        }
		
		/// <summary>
		/// Returns true if the given key has been released this frame
		/// </summary>
		/// <returns><c>true</c>, if the key was released, <c>false</c> otherwise.</returns>
		/// <param name="key">Key.</param>
        public static bool KeyReleased(Keys key)
        {
            return !currentDown.Contains(key) && lastDown.Contains(key);
        }
		
        /// <summary>
        /// Returns true if any key has just been released this frame
        /// </summary>
        /// <returns><c>true</c>, if any key has been released, <c>false</c> otherwise.</returns>
        public static bool KeyReleased()
        {
            foreach (Keys s in lastDown)
            {
                if (!currentDown.Contains(s))
                    return true;
            }
            return false;
        }
		/// <summary>
		/// Updates the keyboard state, and must be called (and is, by default) in the Update function.
		/// </summary>
        public static void KeyboardUpdate()
        {
            lastDown = currentDown;
            KeyboardState kState = Keyboard.GetState();
            // The pressed keys are copied into a new list, so lastDown keeps the previous frame's
            // keys.
            Keys[] keys = kState.GetPressedKeys();
            currentDown = new List<Keys>();
            foreach (Keys key in keys)
            {
                currentDown.Add(key);
            }
        }
        //GAMEPAD
		
		/// <summary>
		/// Updates the gamepad state, and must be called in the Update function if any of the gamepad functions are going to be used.
		/// </summary>
        public static void GamepadUpdate()
        {
			for (int i = 0; i < 4; i++)
				lastStateGamepad[i] = currentStateGamepad[i];
			for (int i = 0; i < 4; i++)
			{
				// Slots beyond what the platform supports get a default, disconnected state, so
				// they read as released and centred.
				if(i < GamePad.MaximumGamePadCount)
					currentStateGamepad[i] = GamePad.GetState(i);
				else
					currentStateGamepad[i] = new GamePadState();
			}
            
        }
		
		/// <summary>
		/// Gets the left trigger of the given gamepad
		/// </summary>
		/// <returns>The left trigger position.</returns>
		/// <param name="index">Which gamepad, as a number from 0 to 3.</param>
		public static float GamepadLeftTrigger(int index)
        {
             return currentStateGamepad[index].Triggers.Left;
        }
		
		/// <summary>
		/// Gets the difference in position of the left trigger since last frame
		/// </summary>
		/// <returns>The left trigger position difference.</returns>
		/// <param name="index">Which gamepad, as a number from 0 to 3.</param>
		public static float GamepadLeftTriggerDifference(int index)
        {
            return currentStateGamepad[index].Triggers.Left-lastStateGamepad[index].Triggers.Left;
        }
		
		/// <summary>
		/// Gets the position of the right trigger of the given gamepad
		/// </summary>
		/// <returns>The right trigger position.</returns>
		/// <param name="index">Which gamepad, as a number from 0 to 3.</param>
		public static float GamepadRightTrigger(int index)
        {
           return currentStateGamepad[index].Triggers.Right;
        }
		
		/// <summary>
		/// Gets the difference in position of the right trigger since last frame
		/// </summary>
		/// <returns>The right trigger position difference.</returns>
		/// <param name="index">Which gamepad, as a number from 0 to 3.</param>
		public static float GamepadRightTriggerDifference(int index)
        {
            return currentStateGamepad[index].Triggers.Right-lastStateGamepad[index].Triggers.Right;
        }
		
		/// <summary>
		/// Gets the position of the left stick of the given gamepad
		/// </summary>
		/// <returns>The left stick position.</returns>
		/// <param name="index">Which gamepad, as a number from 0 to 3.</param>
		public static Vector2 GamepadLeftStick( int index)
        {
            return currentStateGamepad[index].ThumbSticks.Left;
        }
		
		/// <summary>
		/// Gets the difference in position of the left stick of the given gamepad since last frame
		/// </summary>
		/// <returns>The left stick position difference.</returns>
		/// <param name="index">Which gamepad, as a number from 0 to 3.</param>
		public static Vector2 GamepadLeftStickDifference(int index)
        {
            return currentStateGamepad[index].ThumbSticks.Left-lastStateGamepad[index].ThumbSticks.Left;
        }
		
		/// <summary>
		/// Gets the position of the right stick of the given gamepad
		/// </summary>
		/// <returns>The right stick position.</returns>
		/// <param name="index">Which gamepad, as a number from 0 to 3.</param>
		public static Vector2 GamepadRightStick(int index)
        {
           return currentStateGamepad[index].ThumbSticks.Right;
        }
		
		/// <summary>
		/// Gets the difference in position of the right stick of the given gamepad since last frame
		/// </summary>
		/// <returns>The right stick position difference.</returns>
		/// <param name="index">Which gamepad, as a number from 0 to 3.</param>
		public static Vector2 GamepadRightStickDifference(int index)
        {
             return currentStateGamepad[index].ThumbSticks.Right-lastStateGamepad[index].ThumbSticks.Right;
        }
		
		/// <summary>
		/// Gets whether the given gamepad button is currently pressed
		/// </summary>
		/// <returns><c>true</c>, if button is pressed, <c>false</c> otherwise.</returns>
		/// <param name="index">Which gamepad, as a number from 0 to 3.</param>
		/// <param name="button">The button to get its status from.</param>
		public static bool GamepadDown(int index, Buttons button)
        {
            return (currentStateGamepad[index].IsButtonDown(button));
        }
		
		/// <summary>
		/// Gets whether the given gamepad button has been pressed on this frame
		/// </summary>
		/// <returns><c>true</c>, if button was pressed, <c>false</c> otherwise.</returns>
		/// <param name="index">Which gamepad, as a number from 0 to 3.</param>
		/// <param name="button">The button to get its status from.</param>
		public static bool GamepadPressed(int index, Buttons button)
        {
             return (currentStateGamepad[index].IsButtonDown(button)) && !(lastStateGamepad[index].IsButtonDown(button));
        }
		
		/// <summary>
		/// Gets whether the given gamepad button has been released on this frame
		/// </summary>
		/// <returns><c>true</c>, if button was released, <c>false</c> otherwise.</returns>
		/// <param name="index">Which gamepad, as a number from 0 to 3.</param>
		/// <param name="button">The button to get its status from.</param>
		public static bool GamepadReleased(int index, Buttons button)
        {
              return !(currentStateGamepad[index].IsButtonDown(button)) && (lastStateGamepad[index].IsButtonDown(button));
        }
		//BUTTONS
		
		/// <summary>
		/// Defines a button with the given integer value to the given controller
		/// </summary>
		/// <param name="identifier">The string identifier to use to identify the button</param>
		/// <param name="type">Type: 0 for mouse, 1 for key, 2 for gamepad</param>
		/// <param name="value">Actual value to assign: either a MouseButton, a Key, or a Button</param>
		/// <param name="overwrite">Whether the previously defined keys on the given identifier will be overwritten</param>
		/// <param name="controllerNumber">The number of the controller that will use that key</param>
		private static void DefineButton(string identifier, int type, int value, bool overwrite, int controllerNumber)
		{
			// An identifier is created on first use. Without overwrite, further bindings add to
			// the existing ones.
			if (!buttons.ContainsKey(identifier))
				buttons.Add(identifier,new AGButton());
			if (overwrite)
				buttons[identifier].Clear();
			// Any other type, such as the -1 used by ButtonChangeController, adds no binding and
			// only updates the pad number.
			switch (type)
			{
				case 0:
					buttons[identifier].mouseButtons.Add((MouseButton)value);
					break;
				case 1:
					buttons[identifier].keys.Add((Keys)value);
					break;
				case 2:
					buttons[identifier].gamepadButtons.Add((Buttons)value);
					break;
			}
			// A negative controller number keeps the current pad. Otherwise it wraps into 0..3, so
			// 5 maps to 1.
			if (controllerNumber >=0)
				buttons[identifier].padNumber = controllerNumber%4;
		}
		
		/// <summary>
		/// Gets whether a button with the given name is currently down 
		/// </summary>
		/// <returns><c>true</c>, if the button is down, <c>false</c> otherwise.</returns>
		/// <param name="identifier">String identifier for the button</param>
		public static bool ButtonDown(string identifier)
		{
			if (buttons.ContainsKey(identifier))
			{
				// Any one binding being active is enough. Mouse is checked first, then keys, then
				// the gamepad.
				foreach (MouseButton mButton in buttons[identifier].mouseButtons)
				{
					if (MouseButtonDown(mButton))
						return true;
				}
				foreach (Keys key in buttons[identifier].keys)
				{
					if (KeyDown(key))
						return true;
				}
				foreach (Buttons buttoninput in buttons[identifier].gamepadButtons)
				{
					// All gamepad bindings of one identifier share a single pad number.
					if (GamepadDown(buttons[identifier].padNumber, buttoninput))
						return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// Gets whether a button with the given name was just pressed
		/// </summary>
		/// <returns><c>true</c>, if the button was just pressed <c>false</c> otherwise.</returns>
		/// <param name="identifier">String identifier for the button</param>
		public static bool ButtonPressed(string identifier)
		{
			if (buttons.ContainsKey(identifier))
			{
				foreach (MouseButton mButton in buttons[identifier].mouseButtons)
				{
					if (MouseButtonPressed(mButton))
						return true;
				}
				foreach (Keys key in buttons[identifier].keys)
				{
					if (KeyPressed(key))
						return true;
				}
				foreach (Buttons buttoninput in buttons[identifier].gamepadButtons)
				{
					if (GamepadPressed(buttons[identifier].padNumber, buttoninput))
						return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// Gets whether a button with the given name has been released this frame
		/// </summary>
		/// <returns><c>true</c>, if the button was released, <c>false</c> otherwise.</returns>
		/// <param name="identifier">String identifier for the button</param>
		public static bool ButtonReleased(string identifier)
		{
			if (buttons.ContainsKey(identifier))
			{
				foreach (MouseButton mButton in buttons[identifier].mouseButtons)
				{
					if (MouseButtonReleased(mButton))
						return true;
				}
				foreach (Keys key in buttons[identifier].keys)
				{
					if (KeyReleased(key))
						return true;
				}
				foreach (Buttons buttoninput in buttons[identifier].gamepadButtons)
				{
					if (GamepadReleased(buttons[identifier].padNumber, buttoninput))
						return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// Links the given button identifier (string) to a keyboard key
		/// </summary>
		/// <param name="identifier">The string identifier for the button.</param>
		/// <param name="key">The key to define the button with.</param>
		/// <param name="overwrite">Whether old buttons on the given identifier will be overwritten</param>
		public static void DefineButton(string identifier, Keys key, bool overwrite = false)
        {
			// The mouse and key overloads pass -1, so they never change the pad number, which
			// defaults to 0.
			DefineButton(identifier, 1, (int)key, overwrite, -1);
        }
		
		/// <summary>
		/// Links the given button identifier (string) to a mouse button
		/// </summary>
		/// <param name="identifier">The string identifier for the button.</param>
		/// <param name="mouseButton">The mouse button to define the button with.</param>
		/// <param name="overwrite">Whether old buttons on the given identifier will be overwritten</param>
		public static void DefineButton(string identifier, MouseButton mouseButton, bool overwrite = false)
        {
			DefineButton(identifier, 0, (int)mouseButton, overwrite, -1);
        }
		
		/// <summary>
		/// Links the given button identifier (string) to a gamepad on the controller with the specified number
		/// </summary>
		/// <param name="identifier">The string identifier for the button.</param>
		/// <param name="button">The gamepad button to map to the button</param>
		/// <param name="controllerNumber">The number of the controller that has this button on it</param>
		/// <param name="overwrite">Whether old buttons on the given identifier will be overwritten</param>
		public static void DefineButton(string identifier, Buttons button, int controllerNumber, bool overwrite = false)
		{
			DefineButton(identifier, 2, (int)button, overwrite, controllerNumber);
		}
		
		/// <summary>
		/// Changes the controller that the buttons defined with the given identifier are defined in
		/// </summary>
		/// <param name="identifier">String identifier for the button(s)</param>
		/// <param name="controllerNumber">Controller number.</param>
		public static void ButtonChangeController(string identifier, int controllerNumber)
		{
			// The values 0 and false are ignored because the type is -1, so existing bindings are
			// kept.
			DefineButton(identifier, -1, 0, false, controllerNumber);
		}
		
    }
}
