/*
 * Holds the tax type chosen for one product row, together with its name, display order, the list
 * of choices and whether the tax-inclusive price may be edited. Changing the selection through
 * either the TaxTypeId setter or SetTaxType refreshes the name and order from ITaxTypeUtility. It
 * also recomputes the editable flag against the tax-exempt type and drops the previous choice from
 * TaxList when that choice is deleted and has an empty display name. The setter always raises
 * TaxTypeChanged, while SetTaxType raises it only when asked, which lets model-driven updates
 * avoid triggering a save in the owning row.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using Unity;
using Obtato.Seikyu.BizLogic.Data.DataSourceUtlities;
using Obtato.Seikyu.BizLogic.DI;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.Presentation.ViewModels;
using Obtato.Seikyu.PresentationCore.Commands;

namespace Obtato.Seikyu.Presentation.List.ProductList
{
    /// <summary>
    /// 税区分リストアイテムビューモデル
    /// </summary>
    public class TaxTypeListItem : ViewModelBaseEX
    {
        /// <summary>
        /// Readonly and exposed only through a getter, so bindings keep one collection instance
        /// that the owner fills.
        /// </summary>
        private readonly ObservableCollection<TaxTypeItem> _taxList = new ObservableCollection<TaxTypeItem>();
        /// <summary>
        /// 税区分データソースユーティリティ
        /// </summary>
        [Dependency]
        public ITaxRateTypeUtility TaxRateTypeUtility { get; set; }

        private Guid _taxTypeId;
        private static PropertyChangedEventArgs _taxClassChangeArgs = ObservableHelper.CreateArgs<TaxTypeListItem>(x => x.TaxTypeId);
        /// <summary>
        /// 税区分Id
        /// </summary>
        public Guid TaxTypeId
        {
            get
            {
                return _taxTypeId;
            }
            set
            {
                if (_taxTypeId == value)
                {
                    return;
                }
                // The previous id is kept so the old choice can be found and removed after the
                // change.
                Guid oldTaxId = _taxTypeId;
                _taxTypeId = value;
                NotifyPropertyChanged(_taxClassChangeArgs);
                var taxTypeUtility = UnitySingleton.Instance.Container.Resolve<ITaxTypeUtility>();
                // Refreshes TaxTypeName and OrderNo for the new id.
                SetTaxTypeListItem(_taxTypeId);
                // False only for the tax-exempt type; any other id leaves the tax-inclusive price
                // editable.
                IsEditableEachWithTax = _taxTypeId != taxTypeUtility.GetTaxExemptionTaxType().ID;
                if (_taxTypeChanged != null)
                {
                    // Raised before the old item is removed, so handlers still find it in TaxList.
                    _taxTypeChanged(this, EventArgs.Empty);
                }
                TaxTypeItem oldTaxItem = TaxList.AsEnumerable().FirstOrDefault(x => x.TaxTypeId == oldTaxId);
                // A previous choice is dropped only if it is deleted in the model and has an empty
                // display name; an ordinary previous choice stays selectable.
                if(oldTaxItem != null && string.IsNullOrEmpty(oldTaxItem.DisplayName) && oldTaxItem.Model.Deleted)
                {
                    if (Application.Current != null)
                    {
                        // Invoke runs the removal synchronously on the UI thread, where a bound
                        // ObservableCollection must be changed. Without a WPF Application the item
                        // is removed directly.
                        Application.Current.Dispatcher.Invoke((Action)(() => TaxList.Remove(oldTaxItem)));
                    }
                    else
                    {
                        TaxList.Remove(oldTaxItem);
                    }
                }
            }
        }

        private string _taxTypeName;
        private static PropertyChangedEventArgs _taxTypeNameChangeArgs = ObservableHelper.CreateArgs<TaxTypeListItem>(x => x.TaxTypeName);
        /// <summary>
        /// 税区分名
        /// </summary>
        public string TaxTypeName
        {
            get
            {
                return _taxTypeName;
            }
            set
            {
                if (_taxTypeName == value)
                {
                    return;
                }
                _taxTypeName = value;
                NotifyPropertyChanged(_taxTypeNameChangeArgs);
            }
        }

        private int _orderNo;
        private static PropertyChangedEventArgs _orderNoChangeArgs = ObservableHelper.CreateArgs<TaxTypeListItem>(x => x.OrderNo);
        /// <summary>
        /// 税区分表示順
        /// </summary>
        public int OrderNo
        {
            get
            {
                return _orderNo;
            }
            set
            {
                if (_orderNo == value)
                {
                    return;
                }
                _orderNo = value;
                NotifyPropertyChanged(_orderNoChangeArgs);
            }
        }

        /// <summary>
        /// 税区分リスト
        /// </summary>
        public ObservableCollection<TaxTypeItem> TaxList
        {
            get { return _taxList; }
        }

        private bool _isEditableEachWithTax;
        private static PropertyChangedEventArgs _isEditableEachWithTaxChangeArgs = ObservableHelper.CreateArgs<TaxTypeListItem>(x => x.IsEditableEachWithTax);
        /// <summary>
        /// 単価(税込)入力可能フラグ
        /// </summary>
        public bool IsEditableEachWithTax
        {
            get
            {
                return _isEditableEachWithTax;
            }
            set
            {
                if (_isEditableEachWithTax == value)
                {
                    return;
                }
                _isEditableEachWithTax = value;
                NotifyPropertyChanged(_isEditableEachWithTaxChangeArgs);
            }
        }

        private EventHandler<EventArgs> _taxTypeChanged;
        /// <summary>
        /// 税区分変更時通知
        /// </summary>
        public event EventHandler<EventArgs> TaxTypeChanged
        {
            // Backed by a private delegate so the class can check it for null and invoke it
            // directly.
            add {  _taxTypeChanged += value; }
            remove { _taxTypeChanged -= value; }
        }

        /// <summary>
        /// 表示名をセットする
        /// </summary>
        /// <param name="newValue">新しい値</param>
        /// <param name="isRaseEvent">イベントを発生させるかどうか</param>
        public void SetTaxType(Guid newValue, bool isRaseEvent)
        {
            
            // Like the setter, this path also updates the editable flag for the tax-inclusive
            // price.
            if (_taxTypeId == newValue)
            {
                // The same id changes nothing and raises no event.
                return;
            }
            // Runs before _taxTypeId is updated, so the next line still looks up the old
            // selection.
            SetTaxTypeListItem(newValue);
            // First throws if the current id is not in TaxList, unlike the setter, which uses
            // FirstOrDefault.
            TaxTypeItem oldSelectedItem = TaxList.First(x => x.TaxTypeId == _taxTypeId);
            _taxTypeId = newValue;
            IsEditableEachWithTax = _taxTypeId != UnitySingleton.Instance.Container.Resolve<ITaxTypeUtility>().GetTaxExemptionTaxType().ID;
            if (string.IsNullOrEmpty(oldSelectedItem.DisplayName) && oldSelectedItem.Model.Deleted)
            {
                if (Application.Current != null)
                {
                    Application.Current.Dispatcher.Invoke((Action)(() => TaxList.Remove(oldSelectedItem)));
                }
                else
                {
                    TaxList.Remove(oldSelectedItem);
                }
            }

            // Notifies after the list is updated, whereas the setter notifies first.
            NotifyPropertyChanged(_taxClassChangeArgs);
            if (isRaseEvent && _taxTypeChanged != null)
            {
                _taxTypeChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// 税区分関連プロパティをセットする
        /// </summary>
        /// <param name="taxTypeId">税区分ID</param>
        private void SetTaxTypeListItem(Guid taxTypeId)
        {
            ITaxTypeUtility taxTypeUtility = UnitySingleton.Instance.Container.Resolve<ITaxTypeUtility>();
            TaxType selectedTaxType = taxTypeUtility.GetTaxType(taxTypeId);
            // An unknown id leaves the previous name and order in place.
            if (selectedTaxType != null)
            {
                TaxTypeName = selectedTaxType.Name;
                OrderNo = selectedTaxType.OrderNo;
            }
        }

    }
}
