/*
 * Exposes a read-only numeric identifier for an implementing object.
 */
namespace Agility.Models.Interfaces
{
    public interface IHasId
    {
        long Id { get; }
    }
}
