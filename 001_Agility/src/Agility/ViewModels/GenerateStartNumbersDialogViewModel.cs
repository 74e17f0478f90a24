/*
 * Asks whether start numbers should be generated by category. Yes and No record the answer in
 * UseCategories and close with a true result, while Cancel closes with false. MinimumSpacing
 * starts at 15.
 */
using Caliburn.Micro;
using System.ComponentModel.Composition;
using Agility.Properties;
using System.Windows;

namespace Agility.ViewModels
{
    class GenerateStartNumbersDialogViewModel : Screen
    {
        public bool UseCategories { get; set; }
        public int MinimumSpacing { get; set; } = 15;

        public override string DisplayName { get => Resources.GenerateStartNumbers; set { } }

        public void Cancel()
        {
            TryClose(false);
        }

        public void Yes()
        {
            UseCategories = true;
            TryClose(true);
        }

        public void No()
        {
            UseCategories = false;
            TryClose(true);
        }
    }
}
