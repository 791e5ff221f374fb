/*
 * Adds a candidate list to a text search condition and raises PropertyChanged whenever a list is
 * assigned.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Obtato.Seikyu.Presentation.Dialog;

namespace Obtato.Seikyu.Presentation.ViewModels
{
    /// <summary>
    /// 帳票一覧の検索パネルの、候補から選べる文字列条件(得意先・商品)。
    /// </summary>
    public class SearchListViewModel : SearchTextViewModel
    {
        private static readonly PropertyChangedEventArgs _selectTextCollectionChangeArgs =
            ObservableHelper.CreateArgs<SearchListViewModel>(x => x.SelectTextCollection);

        private List<string> _selectTextCollection;

        /// <summary>候補(よく使うものから順)。</summary>
        public List<string> SelectTextCollection
        {
            get { return _selectTextCollection; }
            set
            {
                // There is no equality check, so assigning the same list again still notifies.
                // List<string> raises no change events itself, so edits made in place are seen
                // only when the property is set again.
                _selectTextCollection = value;
                NotifyPropertyChanged(_selectTextCollectionChangeArgs);
            }
        }
    }
}
