// Stand-in for Caliburn.Micro's ConventionManager: which property of each kind of element a
// same-named view model member binds to, and which event of it calls a same-named method.
// The WPF element types are only touched when a view is bound, so setting ApplyValidation from
// code that runs without WPF is safe.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace Caliburn.Micro
{
    public static class ConventionManager
    {
        private static Dictionary<Type, ElementConvention> _conventions;

        /// <summary>
        /// Called for every binding the binder makes by convention, with the view model's type
        /// and the bound property.
        /// </summary>
        public static BindingValidation ApplyValidation;

        public static void AddElementConvention<T>(DependencyProperty bindableProperty, string parameterProperty, string eventName)
        {
            Conventions[typeof(T)] = new ElementConvention(bindableProperty, parameterProperty, eventName);
        }

        /// <summary>
        /// The convention of the element's own type or, failing that, of its nearest base type.
        /// </summary>
        internal static ElementConvention GetElementConvention(Type elementType)
        {
            for (var type = elementType; type != null; type = type.BaseType)
            {
                if (Conventions.TryGetValue(type, out var convention))
                    return convention;
            }
            return null;
        }

        private static Dictionary<Type, ElementConvention> Conventions =>
            _conventions ?? (_conventions = new Dictionary<Type, ElementConvention>
            {
                [typeof(TextBox)] = new ElementConvention(TextBox.TextProperty, "Text", "TextChanged"),
                [typeof(TextBlock)] = new ElementConvention(TextBlock.TextProperty, "Text", "Loaded"),
                [typeof(ToggleButton)] = new ElementConvention(ToggleButton.IsCheckedProperty, "IsChecked", "Click"),
                [typeof(ButtonBase)] = new ElementConvention(ContentControl.ContentProperty, "DataContext", "Click"),
                [typeof(DatePicker)] = new ElementConvention(DatePicker.SelectedDateProperty, "SelectedDate", "SelectedDateChanged"),
                [typeof(Selector)] = new ElementConvention(ItemsControl.ItemsSourceProperty, "SelectedItem", "SelectionChanged"),
                [typeof(ItemsControl)] = new ElementConvention(ItemsControl.ItemsSourceProperty, "DataContext", "Loaded"),
                [typeof(ContentControl)] = new ElementConvention(ContentControl.ContentProperty, "DataContext", "Loaded"),
            });
    }

    /// <summary>
    /// A delegate type of its own (not Action of Binding): code that only sets ApplyValidation
    /// then never loads the WPF Binding type.
    /// </summary>
    public delegate void BindingValidation(Binding binding, Type viewModelType, PropertyInfo property);

    internal class ElementConvention
    {
        public ElementConvention(DependencyProperty bindableProperty, string parameterProperty, string eventName)
        {
            BindableProperty = bindableProperty;
            ParameterProperty = parameterProperty;
            EventName = eventName;
        }

        /// <summary>The property a same-named view model property binds to.</summary>
        public DependencyProperty BindableProperty { get; }

        /// <summary>The element property read when the element's name is a method's parameter.</summary>
        public string ParameterProperty { get; }

        /// <summary>The routed event that calls a same-named view model method.</summary>
        public string EventName { get; }
    }
}
