/*
 * Exposes sort data and a settable real order for an item.
 */
namespace Agility.Models.Interfaces
{
    public interface IHasSort
    {
        SortModel Sort { get; set; }
        long RealOrder { get; set; }
    }
}
