using System.ComponentModel;

namespace Agility.Utility.Enums
{
    // Stored as integers in the competition file, so the numbers must not change.

    public enum Category
    {
        A1 = 0,
        A2 = 1,
        A3 = 2,
        V = 3
    }

    /// <summary>
    /// Dog size. Teams.Size is stored with these numbers; XS and ML came after S, M and L.
    /// </summary>
    public enum Size
    {
        S = 0,
        M = 1,
        L = 2,
        XS = 3,
        ML = 4
    }

    /// <summary>
    /// The sizes that run together. Schema version 3 renumbered the stored values to these
    /// (old 0..5 = S, M, L, SM, ML, SML).
    /// </summary>
    public enum RunSize
    {
        XS = 0,
        S = 1,
        M = 2,
        [Description("ML")] MedL = 3,
        L = 4,
        [Description("XS+S")] XSS = 5,
        [Description("XS+S+M")] XSSM = 6,
        [Description("S+M")] SM = 7,
        [Description("M+ML+L")] MMedLL = 8,
        [Description("M+L")] ML = 9,
        [Description("ML+L")] MedLL = 10,
        [Description("XS+S+M+ML+L")] SML = 11
    }

    public enum RunStyle
    {
        A = 0,
        J = 1
    }

    /// <summary>
    /// Open (Combined): every category but V runs together. Closed (Trials, Separate): only the
    /// run's own category enters.
    /// </summary>
    public enum RunVariant
    {
        Open = 0,
        Combined = Open,
        Closed = 1,
        Trials = Closed,
        Separate = Closed
    }

    public static class EnumExtensions
    {
        /// <summary>
        /// The text of the value's [Description], or its name when it has none.
        /// </summary>
        public static string Description(this System.Enum value)
        {
            var field = value.GetType().GetField(value.ToString());
            var attribute = field == null ? null : (DescriptionAttribute)System.Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
            return attribute?.Description ?? value.ToString();
        }
    }
}
