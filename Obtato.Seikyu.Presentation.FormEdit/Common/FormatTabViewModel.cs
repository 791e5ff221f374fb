/*
 * Builds the format tab's list of format-change items and the serial-print option from the
 * founder's form type. Update empties FormatChangeItems and refills it with one child view model
 * per item type the current form type supports, also setting whether the serial-print option is
 * shown and its label. OnFounderChanged calls Update, so the list is rebuilt whenever the founder
 * is replaced. Each item is created through InitializeChild before its item type is assigned.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq.Expressions;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.Presentation.FormEdit.Arguments;

namespace Obtato.Seikyu.Presentation.FormEdit.Common
{
    public sealed class FormatTabViewModel : FormEditChildViewModel
    {
        /// <summary>
        /// Readonly and never replaced, so anything bound to FormatChangeItems keeps the same
        /// collection while Update clears and refills it.
        /// </summary>
        private readonly ObservableCollection<FormatChangeItemViewModel> _formatChangeItems = new ObservableCollection<FormatChangeItemViewModel>();

        public FormatTabViewModel()
        {
            // Fixed tab caption shown for this child view model.
            DisplayName = "書式";
        }

        public ObservableCollection<FormatChangeItemViewModel> FormatChangeItems
        {
            get { return _formatChangeItems; }
        }

        private bool _isSerialPrintVisible;
        /// <summary>
        /// Built once per class from the property expression and reused on every change
        /// notification, so no new event args are made per set.
        /// </summary>
        private static readonly PropertyChangedEventArgs _isSerialPrintVisibleChangeArgs = ObservableHelper.CreateArgs<FormatTabViewModel>(x => x.IsSerialPrintVisible);
        public bool IsSerialPrintVisible
        {
            get { return _isSerialPrintVisible; }
            set
            {
                // Notification is raised only when the value actually changes, so setting the same
                // value twice raises nothing.
                if (_isSerialPrintVisible != value)
                {
                    _isSerialPrintVisible = value;
                    NotifyPropertyChanged(_isSerialPrintVisibleChangeArgs);
                }
            }
        }

        private bool _isSerialPrintChecked;
        private static readonly PropertyChangedEventArgs _isSerialPrintCheckedChangeArgs = ObservableHelper.CreateArgs<FormatTabViewModel>(x => x.IsSerialPrintChecked);
        /// <summary>
        /// Update never assigns this property, so the user's check state is kept across form-type
        /// changes even when the option is hidden.
        /// </summary>
        public bool IsSerialPrintChecked
        {
            get { return _isSerialPrintChecked; }
            set
            {
                if (_isSerialPrintChecked != value)
                {
                    _isSerialPrintChecked = value;
                    NotifyPropertyChanged(_isSerialPrintCheckedChangeArgs);
                }
            }
        }

        private string _serialPrintDisplayText;
        private static readonly PropertyChangedEventArgs _serialPrintDisplayTextChangeArgs = ObservableHelper.CreateArgs<FormatTabViewModel>(x => x.SerialPrintDisplayText);
        public string SerialPrintDisplayText
        {
            get { return _serialPrintDisplayText; }
            set
            {
                // String comparison is by value, so assigning an equal label raises no
                // notification; null and empty count as different.
                if (_serialPrintDisplayText != value)
                {
                    _serialPrintDisplayText = value;
                    NotifyPropertyChanged(_serialPrintDisplayTextChangeArgs);
                }
            }
        }

        public void Update()
        {
            // Clearing first means no items from the previous form type survive; the insertion
            // order below is the order items appear in the collection.
            FormatChangeItems.Clear();
            switch (Founder.FormType)
            {
                // Unlisted form types leave the list empty and keep IsSerialPrintVisible and
                // SerialPrintDisplayText at whatever they were before.
                default:
                    break;
                // These three form types share the fullest set: twelve items, from CustomerCode
                // through TotalWithoutTax.
                case FormType.Quote:
                case FormType.DeliveryInvoice:
                case FormType.Detailed:
                    FormatChangeItems.Add(CreateFormatChangeItem(FormatChangeItemType.CustomerCode));
                    FormatChangeItems.Add(CreateFormatChangeItem(FormatChangeItemType.CustomerDepartment));
                    FormatChangeItems.Add(CreateFormatChangeItem(FormatChangeItemType.CustomerPosition));
                    FormatChangeItems.Add(CreateFormatChangeItem(FormatChangeItemType.CustomerTitle));
                    FormatChangeItems.Add(CreateFormatChangeItem(FormatChangeItemType.CustomerTel));
                    FormatChangeItems.Add(CreateFormatChangeItem(FormatChangeItemType.CustomerFax));
                    FormatChangeItems.Add(CreateFormatChangeItem(FormatChangeItemType.ProductCode));
                    FormatChangeItems.Add(CreateFormatChangeItem(FormatChangeItemType.TaxTypeString));
                    FormatChangeItems.Add(CreateFormatChangeItem(FormatChangeItemType.PageIndex));
                    FormatChangeItems.Add(CreateFormatChangeItem(FormatChangeItemType.MailingHouse));
                    FormatChangeItems.Add(CreateFormatChangeItem(FormatChangeItemType.ConsumptionTax));
                    FormatChangeItems.Add(CreateFormatChangeItem(FormatChangeItemType.TotalWithoutTax));
                    // Serial print is hidden and its label cleared for these form types.
                    IsSerialPrintVisible = false;
                    SerialPrintDisplayText = null;
                    break;
                // Nine items: the same set as above without ProductCode, TaxTypeString and
                // PageIndex, with serial print shown.
                case FormType.集計表:
                    FormatChangeItems.Add(CreateFormatChangeItem(FormatChangeItemType.CustomerCode));
                    FormatChangeItems.Add(CreateFormatChangeItem(FormatChangeItemType.CustomerDepartment));
                    FormatChangeItems.Add(CreateFormatChangeItem(FormatChangeItemType.CustomerPosition));
                    FormatChangeItems.Add(CreateFormatChangeItem(FormatChangeItemType.CustomerTitle));
                    FormatChangeItems.Add(CreateFormatChangeItem(FormatChangeItemType.CustomerTel));
                    FormatChangeItems.Add(CreateFormatChangeItem(FormatChangeItemType.CustomerFax));
                    FormatChangeItems.Add(CreateFormatChangeItem(FormatChangeItemType.MailingHouse));
                    FormatChangeItems.Add(CreateFormatChangeItem(FormatChangeItemType.ConsumptionTax));
                    FormatChangeItems.Add(CreateFormatChangeItem(FormatChangeItemType.TotalWithoutTax));
                    IsSerialPrintVisible = true;
                    SerialPrintDisplayText = "一枚のシートに同じ合計請求書を印刷する。";
                    break;
                // Receipts get only two items, MailingHouse and RecieptIncludedTax, plus the
                // serial-print option.
                case FormType.Receipt:
                    FormatChangeItems.Add(CreateFormatChangeItem(FormatChangeItemType.MailingHouse));
                    FormatChangeItems.Add(CreateFormatChangeItem(FormatChangeItemType.RecieptIncludedTax));
                    IsSerialPrintVisible = true;
                    SerialPrintDisplayText = "一枚のシートに同じ領収証を印刷する。";
                    break;
                // Address labels get a single item, CustomerCode, plus the serial-print option.
                case FormType.AddressList6:
                    FormatChangeItems.Add(CreateFormatChangeItem(FormatChangeItemType.CustomerCode));
                    IsSerialPrintVisible = true;
                    SerialPrintDisplayText = "一枚のシートに同じ宛名ラベルを印刷する。";
                    break;
            }
        }

        protected override void OnFounderChanged()
        {
            base.OnFounderChanged();
            // Runs after the base handler so the rebuild reads FormType from the newly assigned
            // founder.
            Update();
        }

        private FormatChangeItemViewModel CreateFormatChangeItem(FormatChangeItemType formatChangeItemType)
        {
            FormatChangeItemViewModel child = new FormatChangeItemViewModel();
            // The child is set up through the overridable InitializeChild before its type is set,
            // so whatever that initialization copies onto it is in place first.
            InitializeChild(child);
            child.FormatChangeItemType = formatChangeItemType;
            return child;
        }
    }
}
