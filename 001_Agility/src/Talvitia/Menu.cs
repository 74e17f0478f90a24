using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Collections.Generic;

namespace Talvitia
{
    /// <summary>
    /// Enum representing the different status a menu can have.
    /// </summary>
    public enum MENUSTATUS
    {
        Idle, Entering, Exiting
    }

    /// <summary>
    /// A class representing menus, can be used without a manager.
    /// </summary>
    public class Menu
    {
        private event EventHandler onDraw;

        private List<MenuItem> menuItems = new List<MenuItem>();
        public MENUSTATUS Status = MENUSTATUS.Idle;
        private event EventHandler onCancel;
        /// <summary>
        /// Index selected before the last assignment to selected. -1 means nothing is selected.
        /// </summary>
        public int previous = -1;
        private int selectedIndex;

        /// <summary>
        /// The currently selected item.
        /// </summary>
        public int selected { get { return selectedIndex; } set { previous = selectedIndex; selectedIndex = value; } }
        /// <summary>
        /// Transition progress: 0 is hidden and 1 is fully shown. MenuManager moves it by
        /// enterSpeed and exitSpeed each update.
        /// </summary>
        public float Value;
        public Rectangle Bounds;
        public float enterSpeed = 1;
        public float exitSpeed = 1;
        public bool MouseControl = true, KeyboardControl = true;
        public Menu ParentMenu;
        public MenuManager Manager;
        public Keys Positive = Keys.Down, Negative = Keys.Up, Accept = Keys.Enter, Cancel = Keys.Escape;
        public string Name = "";

        /// <summary>
        /// A class representing menus, can be used without a manager.
        /// </summary>
        /// <param name="Name">The name of the menu for identifying it.</param>
        /// <param name="Bounds">The bounds of the menu, where menu items will be relative to it.</param>
        /// <param name="MouseControl">Defines if the menu will use the mouse to control</param>
        /// <param name="KeyboardControl">Defines if the menu will use the keyboard to control</param>
        /// <param name="onDraw">An event handler representing the drawing behaviour of the menu.</param>
        /// <param name="onCancel">An event handler called when the player calls to cancel it.</param>
        public Menu(string Name, Rectangle Bounds, bool MouseControl = true, bool KeyboardControl = true, EventHandler onDraw = null, EventHandler onCancel = null)
        {
            if (onCancel != null)
            {
                this.onCancel += onCancel;
            }
            else
            {
                // Without a custom handler, cancel returns to ParentMenu or exits the manager.
                // Without a manager it does nothing.
                this.onCancel = DefaultCancel;
            }
            if (onDraw != null)
            {
                this.onDraw += onDraw;
            }
            this.Name = Name;
            this.Bounds = Bounds;
            this.MouseControl = MouseControl;
            this.KeyboardControl = KeyboardControl;
        }

        /// <summary>
        /// Add an item to the menu.
        /// </summary>
        /// <param name="item">The MenuItem object to add.</param>
        public void AddItem(MenuItem item)
        {
            menuItems.Add(item);
        }

        /// <summary>
        /// Draws the menu and its buttons.
        /// </summary>
        public void Draw()
        {
            onDraw?.Invoke(this, EventArgs.Empty);
            for (int i = 0; i < menuItems.Count; i++)
            {
                menuItems[i].OnDraw(this, i);
            }
        }

        /// <summary>
        /// Updates the menu
        /// </summary>
        public void Update()
        {
            // Input is handled only while Idle; during transitions only the item update handlers
            // run.
            if (Status == MENUSTATUS.Idle)
            {
                if (MouseControl && Bounds.Contains(AGInput.MouseGetPosition()))
                {
                    int select = -1;
                    for (int i = 0; i < menuItems.Count; i++)
                    {
                        // Item bounds are relative to the menu bounds, so the mouse is converted
                        // into menu-local coordinates first.
                        if (menuItems[i].Bounds.Contains(AGInput.MouseGetPosition() - Bounds.Location))
                        {
                            // With overlapping items, the last matching item wins.
                            select = i;
                        }
                    }
                    // When the keyboard is enabled, hovering empty space keeps the current
                    // keyboard selection. With the mouse only, hovering empty space clears the
                    // selection to -1.
                    if (select != -1 || !KeyboardControl)
                    {
                        selected = select;
                    }
                }

                if (KeyboardControl)
                {
                    if (AGInput.KeyPressed(Positive))
                    {
                        selected++;
                        // Wraps from the last item to the first. With no items, nothing is
                        // selected.
                        if (selected >= menuItems.Count)
                        {
                            selected = menuItems.Count > 0 ? 0 : -1;
                        }
                    }
                    if (AGInput.KeyPressed(Negative))
                    {
                        selected--;
                        // Wraps from the first item to the last. Going down from -1 to -2 also
                        // lands on the last item.
                        if (selected < 0)
                        {
                            selected = menuItems.Count - 1;
                        }
                    }
                }

                // Escape or a right click cancels, even when keyboard or mouse control is turned
                // off.
                if (AGInput.KeyPressed(Cancel) || AGInput.MouseButtonPressed(AGInput.MouseButton.Right))
                {
                    onCancel?.Invoke(this, EventArgs.Empty);
                }

                for (int i = 0; i < menuItems.Count; i++)
                {
                    if (i == selected)
                    {
                        menuItems[i].status = MENUITEMSTATUS.Selected;
                    }
                    else
                    {
                        menuItems[i].status = MENUITEMSTATUS.Idle;
                    }
                }
                // selected can change inside the cancel handler above and is used as is here.
                if (MouseControl && AGInput.MouseButtonPressed(AGInput.MouseButton.Left) && selected != -1)
                {
                    menuItems[selected].OnClick(this, selected);
                }
                if (KeyboardControl && AGInput.KeyPressed(Accept) && selected != -1)
                {
                    menuItems[selected].OnClick(this, selected);
                }
            }

            // Runs in every status so items can animate during transitions.
            for (int i = 0; i < menuItems.Count; i++)
            {
                menuItems[i].OnUpdate(this, i);
            }
        }

        /// <summary>
        /// Default cancel behaviour for menus.
        /// </summary>
        private void DefaultCancel(object sender, EventArgs e)
        {
            // The sender must be a Menu; one without a Manager has nothing to return to.
            Menu menu = sender as Menu;
            if (menu.ParentMenu != null)
            {
                menu.Manager?.SetCurrent(menu.ParentMenu.Name);
                return;
            }
            menu.Manager?.Exit();
        }
    }
}
