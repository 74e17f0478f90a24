/*
 * Exposes a settable list of child items of type T.
 */
using System.Collections.Generic;
using Agility.Utility;

namespace Agility.Models.Interfaces
{
    public interface IHasChildren<T>
    {
        List<T> Children { get; set; }
    }
}
