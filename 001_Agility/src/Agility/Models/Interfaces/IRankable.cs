/*
 * Exposes a settable disqualification flag and rank on an implementing type.
 */
namespace Agility.Models.Interfaces
{
    interface IRankable
    {
        bool Disq { get; set; }
        int Rank { get; set; }
    }
}
