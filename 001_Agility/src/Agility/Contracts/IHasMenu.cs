/*
 * Exposes a list of menu definitions for a type that has a menu.
 */
using System.Collections.Generic;
using Agility.Utility;

namespace Agility.Contracts
{
    interface IHasMenu
    {
        List<MenuDefinition> MenuItems { get; }
    }
}
