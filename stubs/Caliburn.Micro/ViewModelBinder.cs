// Stand-in for Caliburn.Micro's ViewModelBinder: joins a view to its view model by the x:Name
// conventions the views rely on. A button (or other element) named like a public method calls
// it on its event, enabled by a Can<Name> property if there is one; an element named like a
// property binds its default property to it; a list named X shows X and selects
// Active/Selected/Current<singular of X>.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace Caliburn.Micro
{
    public static class ViewModelBinder
    {
        private static readonly ConditionalWeakTable<FrameworkElement, object> BoundTo = new ConditionalWeakTable<FrameworkElement, object>();

        /// <summary>
        /// A view already bound to this view model (a screen's view shown again) is left as it is.
        /// </summary>
        public static void Bind(object viewModel, DependencyObject view, object context)
        {
            if (viewModel == null || ReferenceEquals(viewModel, view) || !(view is FrameworkElement root))
                return;
            if (BoundTo.TryGetValue(root, out var bound) && ReferenceEquals(bound, viewModel))
                return;
            BoundTo.AddOrUpdate(root, viewModel);

            root.DataContext = viewModel;
            var viewModelType = viewModel.GetType();
            var elements = NamedElements(root).ToList();
            foreach (var element in elements)
            {
                if (!BindAction(viewModel, viewModelType, element, elements))
                    BindProperty(viewModelType, element);
            }

            if (viewModel is Screen screen)
            {
                screen.View = view;
                RoutedEventHandler loaded = null;
                loaded = (s, e) =>
                {
                    root.Loaded -= loaded;
                    screen.ViewLoaded(view);
                };
                root.Loaded += loaded;
            }
        }

        /// <summary>
        /// Named elements of this view, without looking inside nested views (user controls and
        /// windows), which bind on their own.
        /// </summary>
        private static IEnumerable<FrameworkElement> NamedElements(FrameworkElement root)
        {
            var pending = new Stack<DependencyObject>(LogicalTreeHelper.GetChildren(root).OfType<DependencyObject>());
            while (pending.Count > 0)
            {
                var current = pending.Pop();
                if (current is FrameworkElement element && !string.IsNullOrEmpty(element.Name))
                    yield return element;
                if (current is UserControl || current is Window)
                    continue;
                foreach (var child in LogicalTreeHelper.GetChildren(current).OfType<DependencyObject>())
                    pending.Push(child);
            }
        }

        private static bool BindAction(object viewModel, Type viewModelType, FrameworkElement element, List<FrameworkElement> elements)
        {
            var method = viewModelType.GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .Where(m => m.Name == element.Name && !m.IsSpecialName && !m.ContainsGenericParameters)
                .OrderBy(m => m.GetParameters().Length)
                .FirstOrDefault();
            var convention = ConventionManager.GetElementConvention(element.GetType());
            if (method == null || convention == null)
                return false;
            var routedEvent = EventManager.GetRoutedEvents()
                .FirstOrDefault(r => r.Name == convention.EventName && r.OwnerType.IsAssignableFrom(element.GetType()));
            if (routedEvent == null)
                return false;

            // Only the element's own event counts, not one bubbling up from an element inside it.
            element.AddHandler(routedEvent, new RoutedEventHandler((s, e) =>
            {
                if (!ReferenceEquals(e.OriginalSource, element))
                    return;
                var arguments = method.GetParameters().Select(p => ParameterValue(p, e, elements)).ToArray();
                try
                {
                    method.Invoke(viewModel, arguments);
                }
                catch (TargetInvocationException x) when (x.InnerException != null)
                {
                    ExceptionDispatchInfo.Capture(x.InnerException).Throw();
                }
            }));

            // Only a Can<Name> property guards the action in this stub, and only through the
            // element's IsEnabled binding; Caliburn.Micro also accepts a Can<Name> method as the
            // guard.
            var guard = FindProperty(viewModelType, "Can" + element.Name);
            if (guard != null && BindingOperations.GetBindingBase(element, UIElement.IsEnabledProperty) == null)
                element.SetBinding(UIElement.IsEnabledProperty, new Binding(guard.Name) { Mode = BindingMode.OneWay });
            return true;
        }

        /// <summary>
        /// A parameter takes the value of the element named like it, else the event's arguments
        /// when their type fits, else its default.
        /// </summary>
        private static object ParameterValue(ParameterInfo parameter, RoutedEventArgs eventArgs, List<FrameworkElement> elements)
        {
            var source = elements.FirstOrDefault(x => string.Equals(x.Name, parameter.Name, StringComparison.OrdinalIgnoreCase));
            var convention = source == null ? null : ConventionManager.GetElementConvention(source.GetType());
            if (convention != null)
            {
                var property = source.GetType().GetProperty(convention.ParameterProperty);
                var value = property?.GetValue(source);
                if (value == null || parameter.ParameterType.IsInstanceOfType(value))
                    return value;
                try
                {
                    var target = Nullable.GetUnderlyingType(parameter.ParameterType) ?? parameter.ParameterType;
                    return Convert.ChangeType(value, target);
                }
                catch (Exception x) when (x is InvalidCastException || x is FormatException || x is OverflowException)
                {
                    return parameter.ParameterType.IsValueType ? Activator.CreateInstance(parameter.ParameterType) : null;
                }
            }
            if (parameter.ParameterType.IsInstanceOfType(eventArgs))
                return eventArgs;
            if (parameter.HasDefaultValue)
                return parameter.DefaultValue;
            return parameter.ParameterType.IsValueType ? Activator.CreateInstance(parameter.ParameterType) : null;
        }

        private static void BindProperty(Type viewModelType, FrameworkElement element)
        {
            var property = FindProperty(viewModelType, element.Name);
            var convention = ConventionManager.GetElementConvention(element.GetType());
            if (property == null || convention == null)
                return;

            if (element is ItemsControl list && convention.BindableProperty == ItemsControl.ItemsSourceProperty)
            {
                BindList(viewModelType, list, property);
                return;
            }
            if (element is ContentControl content && convention.BindableProperty == ContentControl.ContentProperty
                && content.Content is DependencyObject)
                return;
            SetBinding(viewModelType, element, convention.BindableProperty, property);
        }

        /// <summary>
        /// A list property fills the list. A single value (a combo box named after a plain
        /// property) is its selection instead, chosen from the plural property (Country from
        /// Countries) or else, for an enumeration, from all its values.
        /// </summary>
        private static void BindList(Type viewModelType, ItemsControl list, PropertyInfo property)
        {
            var type = property.PropertyType;
            if (typeof(IEnumerable).IsAssignableFrom(type) && type != typeof(string))
            {
                SetBinding(viewModelType, list, ItemsControl.ItemsSourceProperty, property, BindingMode.OneWay);
                if (!(list is Selector))
                    return;
                var singular = Singularize(property.Name);
                var selected = new[] { "Active", "Selected", "Current" }
                    .Select(prefix => FindProperty(viewModelType, prefix + singular))
                    .FirstOrDefault(p => p != null);
                if (selected != null)
                    SetBinding(viewModelType, list, Selector.SelectedItemProperty, selected);
                return;
            }

            if (!(list is Selector))
                return;
            var choices = FindProperty(viewModelType, Pluralize(property.Name));
            var valueType = Nullable.GetUnderlyingType(type) ?? type;
            if (choices != null && typeof(IEnumerable).IsAssignableFrom(choices.PropertyType))
                SetBinding(viewModelType, list, ItemsControl.ItemsSourceProperty, choices, BindingMode.OneWay);
            else if (valueType.IsEnum && list.ItemsSource == null && list.Items.Count == 0)
                list.ItemsSource = Enum.GetValues(valueType);
            var target = list is ComboBox combo && combo.IsEditable ? ComboBox.TextProperty : Selector.SelectedItemProperty;
            SetBinding(viewModelType, list, target, property);
        }

        /// <summary>
        /// Two-way where the view model's property has a public setter, unless a mode is given.
        /// </summary>
        private static void SetBinding(Type viewModelType, FrameworkElement element, DependencyProperty target, PropertyInfo property, BindingMode? mode = null)
        {
            if (target.ReadOnly || BindingOperations.GetBindingBase(element, target) != null)
                return;
            var writable = property.CanWrite && property.GetSetMethod() != null;
            var binding = new Binding(property.Name) { Mode = mode ?? (writable ? BindingMode.TwoWay : BindingMode.OneWay) };
            // This stub gives ApplyValidation no default, so a binding made here gets no
            // validation unless code sets it; Caliburn.Micro's default turns on
            // ValidatesOnDataErrors when the view model implements IDataErrorInfo.
            ConventionManager.ApplyValidation?.Invoke(binding, viewModelType, property);
            element.SetBinding(target, binding);
        }

        private static PropertyInfo FindProperty(Type type, string name)
        {
            return type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.Name == name && p.GetIndexParameters().Length == 0)
                .OrderByDescending(p => p.DeclaringType == type)
                .FirstOrDefault();
        }

        private static string Pluralize(string name)
        {
            if (name.EndsWith("y") && !name.EndsWith("ay") && !name.EndsWith("ey") && !name.EndsWith("oy"))
                return name.Substring(0, name.Length - 1) + "ies";
            return name.EndsWith("s") ? name + "es" : name + "s";
        }

        private static string Singularize(string name)
        {
            if (name.EndsWith("ies"))
                return name.Substring(0, name.Length - 3) + "y";
            if (name.EndsWith("s") && !name.EndsWith("ss"))
                return name.Substring(0, name.Length - 1);
            return name;
        }
    }
}
