/*
 * Holds one text condition of the document-list search panel together with the IME mode its input
 * box should use, raising change notification for each. Both setters compare first and return
 * early, so assigning the current value again raises nothing.
 */
using System.ComponentModel;
using Obtato.Seikyu.PresentationCore.AttachedBehaviours;
using Obtato.Seikyu.Presentation.Dialog;

namespace Obtato.Seikyu.Presentation.ViewModels
{
    /// <summary>
    /// 帳票一覧の検索パネルの文字列条件(帳票番号・得意先担当者など)。
    /// </summary>
    public class SearchTextViewModel : ChildViewModelBase
    {
        /// <summary>
        /// Both event args objects are static readonly, so they are built once and the same
        /// instance is reused for every notification of that property.
        /// </summary>
        private static readonly PropertyChangedEventArgs _searchTextChangeArgs =
            ObservableHelper.CreateArgs<SearchTextViewModel>(x => x.SearchText);
        private static readonly PropertyChangedEventArgs _imeTypeChangeArgs =
            ObservableHelper.CreateArgs<SearchTextViewModel>(x => x.ImeType);

        private string _searchText;
        private IMEType _imeType;

        /// <summary>検索する文字列。</summary>
        public string SearchText
        {
            get { return _searchText; }
            set
            {
                // Strings compare by value here, so setting an equal string from a new instance
                // also returns early without notifying.
                if (_searchText == value)
                {
                    return;
                }
                _searchText = value;
                NotifyPropertyChanged(_searchTextChangeArgs);
            }
        }

        /// <summary>入力欄の IME の種類。</summary>
        public IMEType ImeType
        {
            get { return _imeType; }
            set
            {
                if (_imeType == value)
                {
                    return;
                }
                _imeType = value;
                NotifyPropertyChanged(_imeTypeChangeArgs);
            }
        }
    }
}
