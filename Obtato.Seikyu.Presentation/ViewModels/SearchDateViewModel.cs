/*
 * Holds the date condition for the form-list search as five bindable values: the method, the
 * absolute from and to dates, and the relative count and unit. Each setter returns early when the
 * value is unchanged and otherwise raises PropertyChanged with a cached argument object. Values
 * for modes that are not chosen are kept, so switching SelectedMethod back restores what was
 * entered.
 */
using System;
using System.ComponentModel;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Presentation.Dialog;

namespace Obtato.Seikyu.Presentation.ViewModels
{
    /// <summary>
    /// 帳票一覧の検索パネルの日付条件(指定しない・絶対指定の期間・相対指定の今日からさかのぼる長さ)。
    /// </summary>
    public class SearchDateViewModel : ChildViewModelBase
    {
        /// <summary>
        /// The event argument objects are static, so they are created once and shared by every
        /// instance.
        /// </summary>
        private static readonly PropertyChangedEventArgs _selectedMethodChangeArgs =
            ObservableHelper.CreateArgs<SearchDateViewModel>(x => x.SelectedMethod);
        private static readonly PropertyChangedEventArgs _dateFromChangeArgs =
            ObservableHelper.CreateArgs<SearchDateViewModel>(x => x.DateFrom);
        private static readonly PropertyChangedEventArgs _dateToChangeArgs =
            ObservableHelper.CreateArgs<SearchDateViewModel>(x => x.DateTo);
        private static readonly PropertyChangedEventArgs _relativeCountChangeArgs =
            ObservableHelper.CreateArgs<SearchDateViewModel>(x => x.RelativeCount);
        private static readonly PropertyChangedEventArgs _selectedDateUnitChangeArgs =
            ObservableHelper.CreateArgs<SearchDateViewModel>(x => x.SelectedDateUnit);

        private SearchDateMethod _selectedMethod;
        private DateTime? _dateFrom;
        private DateTime? _dateTo;
        private int? _relativeCount;
        private SearchDateUnit _selectedDateUnit;

        /// <summary>指定方法。</summary>
        public SearchDateMethod SelectedMethod
        {
            get { return _selectedMethod; }
            set
            {
                // The early return avoids telling listeners about a change that did not happen.
                if (_selectedMethod == value) return;
                _selectedMethod = value;
                NotifyPropertyChanged(_selectedMethodChangeArgs);
            }
        }

        /// <summary>絶対指定の開始日。</summary>
        public DateTime? DateFrom
        {
            get { return _dateFrom; }
            set
            {
                // For nullable values, == is true when both are null, so clearing an already empty
                // date raises nothing.
                if (_dateFrom == value) return;
                _dateFrom = value;
                NotifyPropertyChanged(_dateFromChangeArgs);
            }
        }

        /// <summary>絶対指定の終了日。</summary>
        public DateTime? DateTo
        {
            get { return _dateTo; }
            set
            {
                // Nothing here checks that DateTo is not earlier than DateFrom.
                if (_dateTo == value) return;
                _dateTo = value;
                NotifyPropertyChanged(_dateToChangeArgs);
            }
        }

        /// <summary>相対指定の数。</summary>
        public int? RelativeCount
        {
            get { return _relativeCount; }
            set
            {
                // RelativeCount is stored as entered; zero, negative numbers and null are all
                // accepted here.
                if (_relativeCount == value) return;
                _relativeCount = value;
                NotifyPropertyChanged(_relativeCountChangeArgs);
            }
        }

        /// <summary>相対指定の単位。</summary>
        public SearchDateUnit SelectedDateUnit
        {
            get { return _selectedDateUnit; }
            set
            {
                if (_selectedDateUnit == value) return;
                _selectedDateUnit = value;
                NotifyPropertyChanged(_selectedDateUnitChangeArgs);
            }
        }
    }
}
