/*
 * Lists the languages the application offers and turns booleans into localized yes/no text. Each
 * language pairs a short code with a display name read from the localized resources.
 */
using System.Collections.Generic;

namespace Agility.Utility
{
    public static class Languages
    {
        public struct Language
        {
            public string Code { get; set; }
            public string Name { get; set; }
        }

        public static List<Language> GetSupportedLanguages()
        {
            return new List<Language>
            {
                new Language
                {
                    Code = "cs",
                    Name = Properties.Resources.Czech,
                },
                new Language
                {
                    Code = "en",
                    Name = Properties.Resources.English,
                }
            };
        }

        public static Language GetDefaultLanguage()
        {
            // The default is whichever entry comes first in the list, Czech here, so reordering
            // the list changes the default.
            return GetSupportedLanguages()[0];
        }

        public static string ToTranslatedString(this bool value)
        {
            return value ? Properties.Resources.Yes : Properties.Resources.No;
        }
}
}
