/*
 * Holds popup candidates and a selected position for binding: UpdateCandidates gets items from a
 * subclass's GetCandidates, and the Items setter stores them, raises a change, then resets the
 * selection to -1, which raises its own change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obtato.Seikyu.Model;
using System.ComponentModel;
using Obtato.Seikyu.Presentation.FormEdit.Common;

namespace Obtato.Seikyu.Presentation.FormEdit.Common
{
    public abstract class CandidateViewModel : INotifyPropertyChanged
    {
        public LayoutControlType LayoutControlType { get; set; }
        protected IEnumerable<CandidatePopupItem> _items;
        public IEnumerable<CandidatePopupItem> Items
        {
            get { return _items; }
            set
            {
                // Reference comparison: assigning the same sequence object again raises nothing
                // and keeps the selection.
                if (_items != value)
                {
                    this._items = value;
                    this.OnPropertyChanged("Items");
                    // Runs after the Items notification, so listeners see the new items before the
                    // cleared selection.
                    this.SelectedIndex = -1;
                }
            }
        }
        private int _selectedIndex = -1;
        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set
            {
                if (_selectedIndex != value)
                {
                    _selectedIndex = value;
                }
                // Raised even when the value is unchanged, so setting -1 twice notifies twice.
                this.OnPropertyChanged("SelectedIndex");
            }
        }
        /// <summary>
        /// Count() walks the sequence on every read and needs Items to have been set.
        /// </summary>
        public int CandidatesCount { get { return _items.Count(); } }
        protected CandidateViewModel(LayoutControlType clt)
        {
            this.LayoutControlType = clt;
        }
        public void UpdateCandidates(string searchText)
        {
            this.Items = GetCandidates(searchText);
        }
        public abstract IEnumerable<CandidatePopupItem> GetCandidates(string searchText);
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            // The local copy keeps a handler removed after the null check from being lost
            // mid-call.
            var handler = this.PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
