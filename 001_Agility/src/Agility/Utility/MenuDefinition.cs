/*
 * Describes one menu entry: a header, an optional command built from an action, and child entries
 * that together form a menu tree.
 */
using System;
using System.Collections.Generic;

namespace Agility.Utility
{
    public class MenuDefinition
    {
        public MenuDefinition(string header, Action action = null)
        {
            Header = header;
            // Without an action Command stays null, so an entry that only holds children carries
            // no command.
            if (action != null)
            {
                Command = new MenuCommand(action);
            }
        }

        public List<MenuDefinition> Contents { get; set; } = new List<MenuDefinition>();

        public string Header { get; set; }
        public MenuCommand Command { get; set; }
    }
}
