/*
 * Snapshot of the run in progress: mistake and refusal counts, disqualification, the run, current
 * and last Ids, a refresh flag and the sender's registration.
 */
namespace Agility.Models.Secondary
{
    public class CurrentRunDataModel {
        public int Mistakes { set; get; }
        public int Refusals { set; get; }
        public bool Disq { set; get; }
        public int RunId { set; get; }
        public int CurrentId { set; get; }
        public int LastId { set; get; }
        public bool ForceRefresh { set; get; }
        public ClientRegistrationModel Registration { set; get; }
    }
}
