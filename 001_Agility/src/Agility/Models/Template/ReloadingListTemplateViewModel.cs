/*
 * Extends the list template so that Reload refreshes Data from the supplied loader and rebuilds
 * Runs from RunIds, in RunIds order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static Agility.Network.Services;

namespace Agility.Models.Template
{
    public class ReloadingListTemplateViewModel<T> : ListTemplateViewModel<T>
    {
        private readonly Func<List<T>> _dataLoader;

        public ReloadingListTemplateViewModel(Func<List<T>> dataLoader, bool loadImmediately = false)
        {
            _dataLoader = dataLoader;
            // RunIds is still empty here, so an immediate load leaves Runs empty until the next
            // Reload.
            if (loadImmediately) Reload();
        }

        public override void Reload()
        {
            Data = _dataLoader();

            var runData = Client.GetRuns();
            // First throws when an Id has no matching run.
            Runs = RunIds.Select(rid => runData.First(d => d.Id == rid)).ToList();
        }
    }
}
