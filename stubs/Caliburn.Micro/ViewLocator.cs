// Stand-in for Caliburn.Micro's ViewLocator: finds the view of a view model by name
// (Agility.ViewModels.Runs.XViewModel -> Agility.Views.Runs.XView) in AssemblySource.Instance.
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Caliburn.Micro
{
    public static class ViewLocator
    {
        /// <summary>
        /// A model that is itself an element is its own view. A screen's view that is not placed
        /// anywhere is given again rather than built anew. A model without a view gets a text
        /// saying so.
        /// </summary>
        public static UIElement LocateForModel(object model, DependencyObject displayLocation, object context)
        {
            if (model == null)
                return null;
            if (model is UIElement element)
                return element;
            if (model is Screen screen && screen.View is UIElement cached && !(cached is Window)
                && LogicalTreeHelper.GetParent(cached) == null && VisualTreeHelper.GetParent(cached) == null)
                return cached;

            for (var modelType = model.GetType(); modelType != null && modelType != typeof(object); modelType = modelType.BaseType)
            {
                var viewType = FindViewType(modelType);
                if (viewType != null)
                    return (UIElement)Activator.CreateInstance(viewType);
            }
            return new TextBlock { Text = "Cannot find view for " + model.GetType() + "." };
        }

        private static Type FindViewType(Type modelType)
        {
            var name = modelType.FullName;
            if (name == null || !name.EndsWith("ViewModel"))
                return null;
            name = name.Substring(0, name.Length - "Model".Length).Replace(".ViewModels.", ".Views.");

            var assemblies = AssemblySource.Instance.ToList();
            if (!assemblies.Contains(modelType.Assembly))
                assemblies.Add(modelType.Assembly);
            return assemblies
                .Select(a => a.GetType(name))
                .FirstOrDefault(t => t != null && typeof(UIElement).IsAssignableFrom(t) && !t.IsAbstract);
        }
    }
}
