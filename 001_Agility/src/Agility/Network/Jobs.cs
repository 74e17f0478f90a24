namespace Agility.Network.Jobs
{
    /// <summary>
    /// The mark of a team in the writing list of the run being entered.
    /// </summary>
    public enum CurrentRunTeamState
    {
        None,
        Last,
        Current,
        Next
    }
}
