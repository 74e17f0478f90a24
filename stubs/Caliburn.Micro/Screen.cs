// Stand-in for Caliburn.Micro's IScreen and Screen: display name, activation, deactivation,
// view loading and closing. Nothing here touches a WPF type; the window or conductor that hosts
// a screen tells it how to close.
using System;
using System.ComponentModel;

namespace Caliburn.Micro
{
    public interface IScreen : INotifyPropertyChanged
    {
        string DisplayName { get; set; }
        bool IsActive { get; }
        void Activate();
        void Deactivate(bool close);
        void TryClose(bool? dialogResult = null);
    }

    public class Screen : PropertyChangedBase, IScreen
    {
        private string _displayName;
        private bool _isActive;
        private bool _isOpen;

        public Screen()
        {
            _displayName = GetType().FullName;
        }

        public virtual string DisplayName
        {
            get => _displayName;
            set
            {
                _displayName = value;
                NotifyOfPropertyChange(nameof(DisplayName));
            }
        }

        public bool IsActive
        {
            get => _isActive;
            private set
            {
                _isActive = value;
                NotifyOfPropertyChange(nameof(IsActive));
            }
        }

        /// <summary>
        /// The conductor holding this screen, if any.
        /// </summary>
        internal object Parent { get; set; }

        /// <summary>
        /// Set by the window manager while the screen is shown in a window: closes that window
        /// with the given dialog result.
        /// </summary>
        internal Action<bool?> CloseView { get; set; }

        /// <summary>
        /// The view last bound to this screen (kept so it is located again, not rebuilt).
        /// </summary>
        internal object View { get; set; }

        public void Activate()
        {
            if (IsActive)
                return;
            _isOpen = true;
            IsActive = true;
            OnActivate();
        }

        /// <summary>
        /// Deactivating an inactive screen does nothing unless it is being closed after it was
        /// opened; a closed screen is not closed twice.
        /// </summary>
        public void Deactivate(bool close)
        {
            if (!IsActive && !(close && _isOpen))
                return;
            IsActive = false;
            if (close)
                _isOpen = false;
            OnDeactivate(close);
        }

        /// <summary>
        /// Asks the conductor to close this screen, or else its window; a screen hosted by
        /// neither is closed (deactivated) directly.
        /// </summary>
        public virtual void TryClose(bool? dialogResult = null)
        {
            if (Parent is IConductor conductor)
                conductor.CloseItem(this);
            else if (CloseView != null)
                CloseView(dialogResult);
            else
                Deactivate(true);
        }

        protected virtual void OnActivate()
        {
        }

        protected virtual void OnDeactivate(bool close)
        {
        }

        protected virtual void OnViewLoaded(object view)
        {
        }

        internal void ViewLoaded(object view)
        {
            OnViewLoaded(view);
        }
    }
}
