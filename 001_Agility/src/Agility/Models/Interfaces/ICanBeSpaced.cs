/*
 * Exposes a spacing key and a flag that excludes an entry from spacing.
 */
namespace Agility.Models.Interfaces
{
    interface ICanBeSpaced
    {
        string SpacingCondition { get; }
        bool IgnoreForSpacing { get; }
    }
}
