// Stand-in for Xceed.Wpf.Toolkit.Primitives.UpDownBase<T>: a text box with up and down buttons
// editing a Value dependency property, raising the routed ValueChanged event when it changes.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Xceed.Wpf.Toolkit.Primitives
{
    public abstract class UpDownBase<T> : ContentControl
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(T), typeof(UpDownBase<T>),
            new FrameworkPropertyMetadata(default(T), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

        private static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent(
            "ValueChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<object>), typeof(UpDownBase<T>));

        private readonly TextBox _text = new TextBox { VerticalContentAlignment = VerticalAlignment.Center };

        protected UpDownBase()
        {
            var up = new RepeatButton { Content = "\u25B2", FontSize = 7, Padding = new Thickness(2, 0, 2, 0) };
            var down = new RepeatButton { Content = "\u25BC", FontSize = 7, Padding = new Thickness(2, 0, 2, 0) };
            up.Click += (s, e) => Value = Step(Value, 1);
            down.Click += (s, e) => Value = Step(Value, -1);

            var buttons = new UniformGrid { Rows = 2, Columns = 1 };
            buttons.Children.Add(up);
            buttons.Children.Add(down);
            var panel = new DockPanel();
            DockPanel.SetDock(buttons, Dock.Right);
            panel.Children.Add(buttons);
            panel.Children.Add(_text);
            Content = panel;

            // Typed text becomes the value when the box loses focus or Enter is pressed; text
            // that does not parse is put back to the value's text.
            _text.LostFocus += (s, e) => CommitText();
            _text.KeyDown += (s, e) =>
            {
                if (e.Key == Key.Enter)
                    CommitText();
            };
        }

        public T Value
        {
            get => (T)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public event RoutedPropertyChangedEventHandler<object> ValueChanged
        {
            add => AddHandler(ValueChangedEvent, value);
            remove => RemoveHandler(ValueChangedEvent, value);
        }

        /// <summary>The value of the text, false when it is not one.</summary>
        protected abstract bool TryParse(string text, out T value);

        protected abstract string Format(T value);

        /// <summary>The value one step up (direction 1) or down (direction -1).</summary>
        protected abstract T Step(T value, int direction);

        private void CommitText()
        {
            if (TryParse(_text.Text, out var value))
                Value = value;
            _text.Text = Format(Value);
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var box = (UpDownBase<T>)d;
            box._text.Text = box.Format((T)e.NewValue);
            box.RaiseEvent(new RoutedPropertyChangedEventArgs<object>(e.OldValue, e.NewValue, ValueChangedEvent));
        }
    }
}
