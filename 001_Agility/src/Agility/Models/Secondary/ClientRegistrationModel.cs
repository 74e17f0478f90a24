/*
 * Pairs a client's Guid string with the name it registered under.
 */
namespace Agility.Models.Secondary
{
    public class ClientRegistrationModel {
        public string Guid { set; get; }
        public string Name { set; get; }
    }
}
