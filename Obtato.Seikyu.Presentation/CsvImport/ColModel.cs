/*
 * Holds one CSV column's item choice and its duplicate-highlight flag for binding. Changing the
 * selected item raises PropertyChanged and then SelectedItemChanged, in that order. A listener
 * reading SelctedItem in the second event therefore already sees the new value. DuplicatedColor is
 * only stored and announced here, so any duplicate check must set it from outside.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Obtato.Seikyu.Presentation.Dialog;

namespace Obtato.Seikyu.Presentation.CsvImport
{
    /// <summary>
    /// CSV 取り込みの項目割り当てで、CSV の 1 列に付くコンボボックス。
    /// 選んだ項目(SelctedItem)が変わると SelectedItemChanged を起こす。
    /// </summary>
    public class ColModel : INotifyPropertyChanged
    {
        /// <summary>
        /// The event args are built once per type and shared by every instance, so no args object
        /// is allocated for each change.
        /// </summary>
        private static readonly PropertyChangedEventArgs _selctedItemArgs = ObservableHelper.CreateArgs<ColModel>(x => x.SelctedItem);
        private static readonly PropertyChangedEventArgs _duplicatedColorArgs = ObservableHelper.CreateArgs<ColModel>(x => x.DuplicatedColor);

        private string _selctedItem;
        private bool _duplicatedColor;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>選んだ項目が変わったときに発生する。</summary>
        public event EventHandler SelectedItemChanged;

        /// <summary>列の番号。</summary>
        public int ColName { get; set; }

        /// <summary>選べる項目。</summary>
        public List<string> items { get; set; }

        /// <summary>選んだ項目。</summary>
        public string SelctedItem
        {
            get { return _selctedItem; }
            set
            {
                // Re-assigning the current value raises neither event, so listeners run only on a
                // real change.
                if (_selctedItem == value) return;
                _selctedItem = value;
                OnPropertyChanged(_selctedItemArgs);
                // The delegate is copied to a local first, so a handler removed between the null
                // check and the call cannot cause a null reference.
                var handler = SelectedItemChanged;
                if (handler != null) handler(this, EventArgs.Empty);
            }
        }

        /// <summary>ほかの列と同じ項目を選んでいるかどうか(重複の色で示す)。</summary>
        public bool DuplicatedColor
        {
            get { return _duplicatedColor; }
            set
            {
                // The same no-change guard applies, so setting the flag repeatedly to the same
                // value makes no notification.
                if (_duplicatedColor == value) return;
                _duplicatedColor = value;
                OnPropertyChanged(_duplicatedColorArgs);
            }
        }

        private void OnPropertyChanged(PropertyChangedEventArgs args)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, args);
        }
    }
}
