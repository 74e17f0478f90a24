using System.Collections.Generic;

namespace Agility.Models.Template
{
    /// <summary>
    /// Items tied to a list of runs.
    /// </summary>
    interface IRunDependent
    {
        List<RunModel> Runs { get; }
    }
}
