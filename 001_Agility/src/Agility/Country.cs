/*
 * Immutable pair of a country name and its code.
 */
namespace Agility
{
    class Country
    {
        public string Name { get; }
        public string Code { get; }

        public Country(string Name, string Code)
        {
            this.Name = Name;
            this.Code = Code;
        }
    }
}
