/*
 * Base for an editing screen that picks a model's children from a pool of candidates. Subclasses
 * fill the _items pool in GrabItems; the chosen children sit in SelectedItems, and Items shows the
 * pool minus anything already chosen, matched by Id. Activation takes a snapshot of the model with
 * ValueInjecter, and deactivating or cancelling without saving restores it. Save writes the chosen
 * children back to the model and saves it.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Agility.Models.Interfaces;
using Caliburn.Micro;
using Omu.ValueInjecter;

namespace Agility.ViewModels
{
    public abstract class SelectableChildrenBase<T, TR> : Screen, IEditableObject 
        where T : class, IDatabaseOps, IHasChildren<TR>, new() 
        where TR : class, IHasId
    {
        protected T _model;
        private T _cache;

        protected ObservableCollection<TR> _items;
        
        protected abstract void GrabItems();

        protected abstract void RefreshProperties();
        
        protected SelectableChildrenBase(T model)
        {
            _items = new ObservableCollection<TR>();
            SelectedItems = new BindableCollection<TR>();

            // A null Children list is replaced with an empty one so that the AddRange below and a
            // later Save have a list to work on.
            if (model.Children == null)
            {
                model.Children = new System.Collections.Generic.List<TR>();
            }
            SelectedItems.AddRange(model.Children);

            _model = model;
        }

        public BindableCollection<TR> SelectedItems { get; private set; }

        public TR CurrentItem { get; set; }
        public TR CurrentSelectedItem { get; set; }

        /// <summary>
        /// Matching is by Id rather than by reference, so a pool object whose Id is already chosen
        /// stays hidden. The filter is rerun on every read.
        /// </summary>
        public virtual System.Collections.Generic.IEnumerable<TR> Items => _items.Where(r =>
            !SelectedItems.Select(s => s.Id).Contains(r.Id));

        public T Model
        {
            get => _model;
            set
            {
                _model = value;
                SelectedItems.Clear();
                // Assigning a model resets the selection to that model's children, or to an empty
                // list when it has none.
                SelectedItems.AddRange(_model.Children ?? new System.Collections.Generic.List<TR>());
                NotifyPropChange();
            }
        }

        public void BeginEdit()
        {
            // The snapshot is a fresh T, which the new() constraint allows, with the model's
            // values injected into it.
            _cache = new T();
            _cache.InjectFrom(_model);
        }

        public void CancelEdit()
        {
            if (_cache != null)
            {
                // The model takes its snapshot back, and the chosen children are its own again.
                _model.InjectFrom(_cache);
                Model = _model;
                _cache = null;
            }
        }

        public void EndEdit()
        {
            _cache = null;
        }

        public void Destroy()
        {
            // The screen is closed first when it is active, and only then is the model destroyed.
            if (IsActive)
            {
                Close();
            }
            _model.Destroy();
        }

        public void Cancel()
        {
            CancelEdit();
            Close();
        }

        public void Close()
        {
            // Clearing the snapshot first means that if closing deactivates the screen,
            // OnDeactivate finds no snapshot and keeps the edits. Cancel restores the snapshot
            // before it reaches this point.
            EndEdit();
            TryClose();
        }

        protected override void OnActivate()
        {
            BeginEdit();
            GrabItems();
            NotifyPropChange();
            base.OnActivate();
        }

        protected override void OnDeactivate(bool close)
        {
            // Leaving without Save or Close rolls the model back to the snapshot taken on
            // activation.
            CancelEdit();
            base.OnDeactivate(close);
        }

        public void Save()
        {
            // The chosen children are copied onto the model before saving. Close then drops the
            // snapshot so the saved state is not rolled back.
            _model.Children = SelectedItems.ToList();
            _model.Save();
            Close();
        }

        public void AddActiveItem()
        {
            AddItem(CurrentItem);
        }
        public void AddItem(TR item)
        {
            if (item != null)
            {
                SelectedItems.Add(item);
            }

            NotifyPropChange();
        }

        public void RemoveActiveItem()
        {
            RemoveItem(CurrentSelectedItem);
        }
        public void RemoveItem(TR item)
        {
            if (item != null)
            {
                // The selected entry is found by Id; First throws if no selected item has that Id.
                SelectedItems.Remove(SelectedItems.First(r => r.Id == item.Id));
            }

            NotifyPropChange();
        }
        
        protected void NotifyPropChange()
        {
            NotifyOfPropertyChange(() => Items);
            NotifyOfPropertyChange(() => SelectedItems);
            // Both lists are announced first, then the subclass refreshes its own properties.
            RefreshProperties();
        }
    }
}
