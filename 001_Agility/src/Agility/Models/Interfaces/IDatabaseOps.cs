/*
 * Declares save and destroy operations for an implementing object.
 */
using Agility.ViewModels;

namespace Agility.Models.Interfaces
{
    public interface IDatabaseOps
    {
        void Save();
        void Destroy();
    }
}
