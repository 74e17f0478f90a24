/*
 * Holds a fixed, alphabetically sorted list of judges, each with a first name, a surname and a
 * two-letter country code. The list is built once, when JudgeData is first used, and is sorted by
 * FullName, so it runs by surname, then first name, then country. Every read of Judges returns
 * that same list instance.
 */
using System.Collections.Generic;
using System.Linq;

namespace Agility
{
    /// <summary>
    /// Immutable record of one judge: all three properties are get-only and are set only in the
    /// constructor.
    /// </summary>
    class Judge
    {
        public string FirstName { get; }

        public string Surname { get; }

        public string Country { get; }

        /// <summary>
        /// Surname comes first so that sorting by FullName orders judges by surname; for example
        /// FirstName "A", Surname "B" and Country "CC" give "B, A (CC)". Values are inserted
        /// verbatim, so any spaces inside or around them stay in the result and count in the sort.
        /// </summary>
        public string FullName { get => $"{Surname}, {FirstName} ({Country})"; }

        /// <summary>
        /// The parameters share the property names, so the assignments need "this." to reach the
        /// properties; without it each parameter would be assigned to itself and the properties
        /// would stay null.
        /// </summary>
        public Judge(string FirstName, string Surname, string Country)
        {
            this.FirstName = FirstName;
            this.Surname = Surname;
            this.Country = Country;
        }
    }

    /// <summary>
    /// Static holder with no instances; the data lives in the private field and is reached only
    /// through Judges.
    /// </summary>
    static class JudgeData
    {
        /// <summary>
        /// Returns the shared list itself rather than a copy, so an Add, Remove or reorder by any
        /// caller is seen by every later reader and can break the sort order.
        /// </summary>
        public static List<Judge> Judges { get { return _data; } }

        /// <summary>
        /// The initializer runs once, during type initialization, before Judges can return
        /// anything. OrderBy uses the default string comparer, which follows the current culture at
        /// that moment, so where names with accented letters such as á or Š land depends on that
        /// culture. OrderBy is stable, so entries with equal FullName keep their listed order. Many
        /// entries share a first name or a surname, but the sort key joins all three fields, so
        /// such entries are still told apart by the remaining fields.
        /// </summary>
        private static readonly List<Judge> _data = new List<Judge>
        {
            new Judge("Aldo","Holm Fjellstad",      "NO"),
            new Judge("Brann","Ashdown",            "GB"),
            new Judge("Cosimo","Lo Verde",          "IT"),
            new Judge("Dorian","Marchand",          "FR"),
            new Judge("Eliseo","Ortega Lanza",      "ES"),
            new Judge("Fenton","Pembury",           "GB"),
            new Judge("Gerda","Koivisto",           "FI"),
            new Judge("Hedda","Bergmeier",          "DE"),
            new Judge("Ivo","Dieter Hofstadt",      "DE"),
            new Judge("Joren","Wenzler",            "DE"),
            new Judge("Kaja","Obermaier",           "DE"),
            new Judge("Liesl","Dun-Keary",          "DE"),
            new Judge("Milo","Verhulst",            "SE"),
            new Judge("Norbert","Verhulst",         "NL"),
            new Judge("Osvald","Strand",            "NO"),
            new Judge("Quentin","Luc Beaumesnil",   "FR"),
            new Judge("Runa","Vågen",               "NO"),
            new Judge("Sven","Stallmann",           "DE"),
            new Judge("Tilda","Nurmela",            "FI"),
            new Judge("Ulrik","Lunde",              "NO"),
            new Judge("Vera","Zellweger",           "CH"),
            new Judge("Wout","van der Heuvel",      "NL"),
            new Judge("Xenia","Hollersbacher",      "AT"),
            new Judge("Tilda","Kask",               "EE"),
            new Judge("Yorick","Whitcombe",         "GB"),
            new Judge("Zeno","Vandamme",            "BE"),
            new Judge("Albin","Stucki",             "CH"),
            new Judge("Bram-Jasper","Brouwers",     "NL"),
            new Judge("Celina","Kovács",            "HU"),
            new Judge("Dagny","Gruber",             "AT"),
            new Judge("Emrys","van Dijkhuis",       "NL"),
            new Judge("Florian","Lindinger",        "AT"),
            new Judge("Greta","Heikkilä",           "FI"),
            new Judge("Dino","Babić",               "HR"),
            new Judge("Ivar","Sjöberg",             "SE"),
            new Judge("Jordi","Puigvert",           "ES"),
            new Judge("Konrad","Lämmerhirt",        "DE"),
            new Judge("Lutz-Dieter","Ekholm",       "SE"),
            new Judge("Mattis","Pichler",           "AT"),
            new Judge("Nico","van Rossum",          "NL"),
            new Judge("Onni","Kinnunen",            "FI"),
            new Judge("Priya","Venter-Smit",        "ZA"),
            new Judge("Quirin","Moosbrugger",       "AT"),
            new Judge("Reto","Büchel",              "CH"),
            new Judge("Simon","Peeters",            "BE"),
            new Judge("Tadeáš","Beneš",             "CZ"),
            new Judge("Radka","Kolářová",           "CZ"),
            new Judge("Ivo","Auer",                 "AT"),
            new Judge("Vilém","Horváth",            "SK"),
            new Judge("Wendel","Favre",             "CH"),
            new Judge("Yvette","Lindinger",         "AT"),
            new Judge("Zacharie","Weis",            "LU"),
            new Judge("Aurel","Wagner",             "LU"),
            new Judge("Bojan","Kralj",              "SI"),
            new Judge("Cecílie","Horváthová",       "SK"),
            new Judge("Dario","Bellini",            "IT"),
            new Judge("Edin","Jurić",               "HR"),
            new Judge("Frode","Haugland",           "NO"),
            new Judge("Gustav","Mortensen",         "DK"),
            new Judge("Huba","Fekete",              "HU"),
            new Judge("Ingvar","Norling",           "SE"),
            new Judge("Joren","Lechner",            "AT"),
            new Judge("Jacopo","Castelli",          "IT"),
            new Judge("Kirsten","Mulder",           "NL"),
            new Judge("Leandro","Ferrante",         "IT"),
            new Judge("Mathis","Hartley",           "FR"),
            new Judge("Albin T.","Weidemann",       "DE"),
            new Judge("Pelle","Åkesson",            "SE"),
            new Judge("Rhys","Fairbairn",           "GB"),
            new Judge("Silvester","Kováčik",        "SK"),
            new Judge("Tobias","Vermeiren",         "BE"),
            new Judge("Vadim","Smirnov",            "RU"),
            new Judge("Wanda","Sýkorová",           "CZ"),
            new Judge("Xaver","Kühnel",             "DE"),
            new Judge("Yolande","Lefebvre",         "FR"),
            new Judge("Tadeáš","Hrubý",             "CZ"),
            new Judge("Zora","Zemanová",            "CZ"),
            new Judge("Albína","Bartošová",         "CZ"),
            new Judge("Benedikt","Grabner",         "AT"),
            new Judge("Cyrila","Šťastná",           "CZ"),
            new Judge("Delphine","Claes",           "BE"),
            new Judge("Egon","Wouters",             "BE"),
            new Judge("Fabian","Rochat",            "CH"),
            new Judge("Gideon","Botha",             "ZA"),
            new Judge("Hynek","Kučera",             "CZ"),
            new Judge("Ivor","Bramley",             "GB"),
            new Judge("Liesl","Kessler",            "DE"),
            new Judge("Jindřiška","Šťastná",        "CZ"),
            new Judge("Reto","Amstutz",             "CH"),
            new Judge("Huba","Tóth",                "HU"),
            new Judge("Kilian","Reding",            "LU"),
            new Judge("Lachlan","Halloran",         "GB"),
            new Judge("Mikko","Lehtonen",           "FI"),
            new Judge("Noémie","Moreau",            "FR"),
            new Judge("Ottilie","Brandl",           "DE"),
            new Judge("Sven","Rüdiger",             "DE"),
            new Judge("Pankraz","Hinterberger",     "AT"),
            new Judge("Roeland","Hoffmann",         "LU"),
            new Judge("Sieglinde","Leitner",        "AT"),
            new Judge("Tun","Kieffer",              "LU"),
            new Judge("Emese","Molnár",             "HU"),
            new Judge("Réka","Balogh",              "HU"),
            new Judge("Vojtěch","Polák",            "SK"),
            new Judge("Blanka","Vondráčková",       "CZ"),
            new Judge("Dorota","Urbanová",          "CZ"),
            new Judge("Ulf","Seifert",              "DE"),
            new Judge("Veikko","Mäkelä",            "FI"),
            new Judge("Wilma","Rousseau",           "FR"),
            new Judge("Arvid Leif","Dahl",          "NO"),
            new Judge("Joost Ter","Maes",           "BE"),
            new Judge("Xander","Van Hoof",          "BE"),
            new Judge("Torben","Westerlund",        "SE"),
            new Judge("Zsolt","Kovács",             "HU"),
            new Judge("Quentin Amaury","Goossens",  "BE"),
            new Judge("Bas","Bakker",               "NL"),
            new Judge("Ramón Iker Moreau ","Navarro","ES"),
            new Judge("Reto","Visser",              "NL"),
            new Judge("Célestin","Girard",          "FR"),
            new Judge("Jacopo","Galli",             "IT"),
            new Judge("Dunja","Zupan",              "SI"),
            new Judge("Elisa","Pinna",              "IT"),
            new Judge("Ferdl","Brunner",            "AT"),
            new Judge("Tilda","Laine",              "FI"),
            new Judge("Gesine","Keller",            "DE"),
            new Judge("Henrique","Almeida",         "PT"),
            new Judge("Boglárka","Fodor",           "HU"),
            new Judge("Jannik","Pfeiffer",          "DE"),
            new Judge("Joren","Habermann",          "DE"),
            new Judge("Cyrila","Szalai",            "HU"),
            new Judge("Lucien","Perrin",            "FR"),
            new Judge("Tadeáš","Procházka",         "CZ"),
            new Judge("Bořek","Jelínek",            "CZ"),
            new Judge("Radomíra ","Marešová",       "CZ"),
            new Judge("Malte","Eckert",             "DE"),
            new Judge("Radomíra","Kratochvílová",   "CZ"),
            new Judge("Notburga","Brunner",         "AT"),
            new Judge("Tadeáš","Sedláček",          "CZ"),
            new Judge("Flurin","Aebi",              "CH"),
            new Judge("Jeppe","Lauridsen",          "DK"),
            new Judge("Kryštof","Vávra",            "CZ"),
            new Judge("Levente","Kiss",             "HU"),
            new Judge("Aarne","Salonen",            "FI"),
            new Judge("Vilém jun.","Horváth",       "SK"),
            new Judge("Roswitha","Lorenz",          "DE"),
            new Judge("Ettore","Marino",            "IT"),
            new Judge("Libuše","Čermáková",         "CZ"),
            new Judge("Aino","Hakala",              "FI"),
            new Judge("Haruki","Tanabe",            "JP"),
            new Judge("Pontus","Rantanen",          "FI"),
            new Judge("Ljudmila","Volkova",         "EE"),
            new Judge("Sjoerd","van Leeuwen",       "NL"),
            new Judge("Thijs","Bosman",             "NL"),
            new Judge("Nives","Kos",                "SI"),
            new Judge("Inés Rivero","Quintana",     "ES"),
            new Judge("Tjaša","Golob",              "SI"),
            new Judge("Urška","Vidmar",             "SI"),
            new Judge("Norbert","van Dijkhuis",     "NL"),
            new Judge("Silvester","Baláž",          "SK"),
            new Judge("Dirk","van Dijkhuis",        "NL"),
            new Judge("Sylva","Kučerová",           "CZ"),
            new Judge("Gebhard","Wallner",          "AT"),
            new Judge("Milena","Poláková",          "CZ"),
            new Judge("Ottavio","Fontana",          "IT"),
            new Judge("Blanka","Veselá",            "CZ"),
            new Judge("Gerrit","Smits",             "NL"),
            new Judge("Božena","Fialová",           "CZ"),
            new Judge("Piroska","Németh",           "HU"),
            new Judge("Hynek","Pokorný",            "CZ"),
            new Judge("Kilian","Chevalier",         "FR"),
            new Judge("Dorota","Mrázová",           "SK"),
            new Judge("Jouni","Peltonen",           "FI"),
            new Judge("Hedvika","Doležalová",       "CZ"),
            new Judge("Kalle","Lundgren",           "SE"),
            new Judge("Vilém","Gašpar",             "SK"),
            new Judge("Rok","Turk",                 "SI"),
            new Judge("Galina","Orlova",            "RU"),
            new Judge("Corinne","Meier",            "CH"),
            new Judge("Silvan","Schmid",            "CH"),
            new Judge("Tünde","Lakatos",            "HU"),
            new Judge("Adéla","Malá",               "CZ"),
            new Judge("Bohumil","Šimek",            "CZ"),
            new Judge("Ludmila","Kopecká",          "CZ"),
            new Judge("Radka","Holubová",           "CZ"),
            new Judge("Fabian","Rinaldi",           "IT"),
            new Judge("Jarmila","Jirásková",        "CZ"),
            new Judge("Vlasta","Vaňková",           "CZ"),
            new Judge("Zora","Hájková",             "CZ"),
            new Judge("Joris","Jansen",             "NL"),
            new Judge("Femke","Verhulst",           "NL"),
            new Judge("Hannelore","Scholz",         "DE"),
            new Judge("Yolande","Fournier",         "FR")
        }.OrderBy(j => j.FullName).ToList();
    }
}
