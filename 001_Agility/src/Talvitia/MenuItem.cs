/*
 * Defines a menu entry: a status, a rectangle that Menu.Update tests against the mouse position
 * minus the menu's Bounds location, a free float Value, and three private events that only the
 * constructor can subscribe to. Menu calls OnUpdate every frame, OnDraw from its Draw, and OnClick
 * for the selected item; each call wraps the menu and the item's index in fresh MenuItemEventArgs,
 * with the item as sender.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace Talvitia
{
    /// <summary>
    /// Enum representing how an menu item should be.
    /// </summary>
    public enum MENUITEMSTATUS
    {
        /// <summary>
        /// Menu.Update only assigns Idle and Selected; the other two values are left to handlers.
        /// </summary>
        Disabled, Idle, Selected, Clicked
    }

    /// <summary>
    /// Class representing an item in a menu.
    /// </summary>
    public class MenuItem
    {
        public MENUITEMSTATUS status;
        public Rectangle Bounds;
        public float Value;

        private event EventHandler<MenuItemEventArgs> Click, Draw, Update;

        public MenuItem(Rectangle Bounds, EventHandler<MenuItemEventArgs> onClick = null, EventHandler<MenuItemEventArgs> onDraw = null, EventHandler<MenuItemEventArgs> onUpdate = null)
        {
            if (onClick != null)
            {
                Click += onClick;
            }
            if (onDraw != null)
            {
                Draw += onDraw;
            }
            if (onUpdate != null)
            {
                Update += onUpdate;
            }
            this.Bounds = Bounds;
        }

        public void OnClick(Menu menu, int index)
        {
            Click?.Invoke(this, new MenuItemEventArgs(menu, index));
        }

        public void OnDraw(Menu menu, int Index)
        {
            Draw?.Invoke(this, new MenuItemEventArgs(menu, Index));
        }

        public void OnUpdate(Menu menu, int Index)
        {
            Update?.Invoke(this, new MenuItemEventArgs(menu, Index));
        }
    }

    /// <summary>
    /// EventArgs for menu items.
    /// </summary>
    public class MenuItemEventArgs : EventArgs
    {
        public int Index;
        public Menu menu;

        public MenuItemEventArgs(Menu menu, int Index)
        {
            this.Index = Index;
            this.menu = menu;
        }
    }
}
