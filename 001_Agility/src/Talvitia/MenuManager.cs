using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;

namespace Talvitia
{
    /// <summary>
    /// A class that manages menus.
    /// </summary>
    public class MenuManager
    {
        public bool active = false;
        public string currentName { get; private set; }
        /// <summary>
        /// Null when the current name is "null" or is not a registered menu.
        /// </summary>
        public Menu current
        {
            get
            {
                if (menus.ContainsKey(currentName))
                {
                    return menus[currentName];
                }
                else
                {
                    return null;
                }
            }
        }
        public Dictionary<string, Menu> menus = new Dictionary<string, Menu>();
        public MenuManager(string initial)
        {
            this.initial = initial;
        }

        /// <summary>
        /// The name of the menu to display first.
        /// </summary>
        public string initial
        {
            get; set;
        }

        /// <summary>
        /// The name of the last menu displayed.
        /// </summary>
        public string lastName
        {
            get; private set;
        }

        /// <summary>
        /// The last menu object.
        /// </summary>
        public Menu last
        {
            get
            {
                if (menus.ContainsKey(lastName))
                {
                    return menus[lastName];
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Starts the manager, also automatically calls SetCurrent using the initial name.
        /// </summary>
        public void Start()
        {
            if (!active)
            {
                active = true;
                // "null" is the string that means no menu, so menu names must never be "null". A
                // dictionary lookup with a real null key would throw.
                lastName = "null";
                currentName = "null";
                SetCurrent(initial);
            }
        }

        /// <summary>
        /// Adds a new menu to the manager system, automatically sets its Manager property to the manager being used.
        /// </summary>
        /// <param name="menu">The menu to add.</param>
        public void Add(Menu menu)
        {
            // Throws if a menu with the same name is already registered.
            menus.Add(menu.Name, menu);
            menu.Manager = this;
        }

        /// <summary>
        /// Close the menu system.
        /// </summary>
        public void Exit()
        {
            // Starts the current menu's exit transition. Once it finishes and no current menu
            // remains, Update sets active to false.
            SetCurrent("null");
        }

        /// <summary>
        /// Sets the current menu to the one specified.
        /// </summary>
        /// <param name="name">The name of the new current menu.</param>
        public void SetCurrent(string name)
        {
            // Unknown names are ignored, so the current menu stays as it is.
            if (menus.ContainsKey(name) || name == "null")
            {
                lastName = currentName;
                if (last != null)
                {
                    // The outgoing menu starts fully shown and counts down to 0.
                    last.Value = 1;
                    last.Status = MENUSTATUS.Exiting;
                }

                currentName = name;
                if (current != null)
                {
                    current.Value = 0;
                    current.Status = MENUSTATUS.Entering;
                }
            }
        }

        /// <summary>
        /// Update the current menu.
        /// </summary>
        public void Update()
        {
            if(!active)
            {
                return;
            }

            // The exit transition runs first; the new menu starts entering only after the old one
            // has finished.
            if (last != null && last.Status == MENUSTATUS.Exiting)
            {
                last.Update();
                last.Value -= last.exitSpeed;
                if (last.Value <= 0)
                {
                    last.Value = 0;
                    last.Status = MENUSTATUS.Idle;
                    // Returning here delays the next transition step by one update.
                    return;
                }
            }
            else if (current != null && current.Status == MENUSTATUS.Entering)
            {
                current.Update();
                current.Value += current.enterSpeed;
                if (current.Value >= 1)
                {
                    current.Value = 1;
                    current.Status = MENUSTATUS.Idle;
                    return;
                }
            }
            else
            {
                if (current != null)
                {
                    current.Update();
                }
                else
                {
                    // No current menu and no transition in progress means the menu system shuts
                    // itself down.
                    active = false;
                }
            }
        }

        /// <summary>
        /// Draws the current menu.
        /// </summary>
        public void Draw()
        {
            if(!active)
            {
                return;
            }

            // While the old menu exits, only it is drawn; the entering menu is hidden until then.
            if (last != null && last.Status == MENUSTATUS.Exiting)
            {
                last.Draw();
                return;
            }
            if (current != null)
            {
                current.Draw();
            }
        }
    }
}
