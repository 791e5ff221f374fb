/*
 * Base view model for numeric form items. It holds the decimal value plus comma, prefix, suffix
 * and negative-sign settings, saves them into a FormTextBoxBase model, and turns them into the
 * text shown in the editor. The value lives in a ValueWrapper whose ValueChanged event triggers
 * UpdateDisplayString, and the Data setter moves that subscription when the wrapper is replaced.
 * Changes to the display string are passed up to a LeftAlignPanelViewModel parent, and OnDispose
 * drops the subscription and the parent references.
 */
using System;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Model.Helpers;
using Obtato.Seikyu.Presentation.FormEdit.Arguments;
using System.Text;
using Obtato.Seikyu.Presentation.FormEdit.DataEditor;

namespace Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents
{
    public class NumInputItemBaseViewModel : InputFormItemViewModel, INumFormat, IData, IDisplayString
    {
        private ValueWrapper<decimal?> _data = new ValueWrapper<decimal?>();
        public ValueWrapper<decimal?> Data
        {
            get { return _data; }
            set
            {
                if (_data != value)
                {
                    // Unsubscribing from the old wrapper stops its later changes from rewriting
                    // this item's display string. It also stops the old wrapper from holding a
                    // reference to this view model through the handler.
                    if (_data != null)
                    {
                        _data.ValueChanged -= DataValueChanged;
                    }
                    _data = value;
                    NotifyPropertyChanged(() => Data);
                    _data.ValueChanged += DataValueChanged;
                    UpdateDisplayString();
                }
            }
        }

        private bool _isDisplayComma;

        public bool IsDisplayComma
        {
            get { return _isDisplayComma; }
            set
            {
                if (_isDisplayComma != value)
                {
                    _isDisplayComma = value;
                    NotifyPropertyChanged(() => IsDisplayComma);
                }
            }
        }

        private NumberPrefix _numberPrefix;

        public NumberPrefix NumberPrefix
        {
            get { return _numberPrefix; }
            set
            {
                if (_numberPrefix != value)
                {
                    _numberPrefix = value;
                    NotifyPropertyChanged(() => NumberPrefix);
                }
            }
        }

        private NumberSuffix _numberSuffix;

        public NumberSuffix NumberSuffix
        {
            get { return _numberSuffix; }
            set
            {
                if (_numberSuffix != value)
                {
                    _numberSuffix = value;
                    NotifyPropertyChanged(() => NumberSuffix);
                }
            }
        }

        private NegateFormat _numberNegate;

        public NegateFormat NumberNegate
        {
            get { return _numberNegate; }
            set
            {
                if (_numberNegate != value)
                {
                    _numberNegate = value;
                    NotifyPropertyChanged(() => NumberNegate);
                }
            }
        }

        /// <summary>
        /// New items are right-aligned and vertically centred. They start with no value, comma
        /// grouping on, no prefix or suffix, and a minus sign for negatives.
        /// </summary>
        public override void Initialize(LayoutControlType controlType)
        {
            base.Initialize(controlType);

            HorizontalAlignment = HorizontalAlignment.Right;
            VerticalAlignment = VerticalAlignment.Center;

            Data.Value = null;
            IsDisplayComma = true;
            NumberPrefix = NumberPrefix.None;
            NumberSuffix = NumberSuffix.None;
            NumberNegate = NegateFormat.Minus;
        }

        /// <summary>
        /// Returns early when there is no model, because the subclasses create one before calling
        /// here. The format type is set to Num for every item saved.
        /// </summary>
        public override void Save()
        {
            if (Model == null)
                return;

            base.Save();
            var textBoxBase = Model as FormTextBoxBase;
            if (textBoxBase == null)
                return;

            textBoxBase.Data.FormatType = BoxFormatType.Num;
            textBoxBase.Data.NumberDisplayComma = IsDisplayComma;
            textBoxBase.Data.NumberPrefix = NumberPrefix;
            textBoxBase.Data.NumberSuffix = NumberSuffix;
            textBoxBase.Data.NumberNegate = NumberNegate;
        }

        protected override void Load()
        {
            base.Load();
        }

        /// <summary>
        /// When this item's text changes and the item sits in a LeftAlignPanelViewModel, the panel
        /// recomputes its own display string.
        /// </summary>
        protected override void OnDisplayStringChanged()
        {
            var leftAlignPanel = Parent as LeftAlignPanelViewModel;
            if (leftAlignPanel != null)
            {
                leftAlignPanel.UpdateDisplayString();
            }
        }

        /// <summary>
        /// Overridable hooks that each recompute the display string.
        /// </summary>
        protected virtual void OnDataChanged()
        {
            UpdateDisplayString();
        }

        protected virtual void OnIsDisplayCommaChanged()
        {
            UpdateDisplayString();
        }

        protected virtual void OnNumberPrefixChanged()
        {
            UpdateDisplayString();
        }

        protected virtual void OnNumberSuffixChanged()
        {
            UpdateDisplayString();
        }

        protected virtual void OnNumberNegateChanged()
        {
            UpdateDisplayString();
        }

        /// <summary>
        /// Shown in place of a number for sum and consumption-tax items when the form's TaxCounting
        /// is DontAlwaysFractionCalculate.
        /// </summary>
        private const string ExcludedDetailedString = "請求時に合算";
        public void UpdateDisplayString()
        {
            // Items whose matching visibility flag on ParentContent is off show nothing, whatever
            // their value. This check runs before any check of the value.
            if ((LayoutControlType == LayoutControlType.PageNumberLabel && !ParentContent.IsPageIndexVisible) ||
                (LayoutControlType == LayoutControlType.ReceiptConsumptionTax && !ParentContent.IsRecieptIncludedTaxVisible) ||
                (LayoutControlType == LayoutControlType.AfterTaxFee && !ParentContent.IsTotalWithoutTaxVisible) ||
                (LayoutControlType == LayoutControlType.ConsumptionTax && !ParentContent.IsConsumptionTaxVisible))
            {
                DisplayString = string.Empty;
                return;
            }

            if ((LayoutControlType == LayoutControlType.SumAmountNum ||
                LayoutControlType == LayoutControlType.ConsumptionTax) &&
                ParentContent is FormViewModel)
            {
                var fvm = ParentContent as FormViewModel;
                if (fvm.TaxCounting.Value == TaxCounting.DontAlwaysFractionCalculate)
                {
                    DisplayString = ExcludedDetailedString;
                    return;
                }
            }

            if (LayoutControlType == LayoutControlType.T2_Title ||
                LayoutControlType == LayoutControlType.P2_ReceiptName)
            {
                // For these two types, a magnitude of one billion or more, such as 1000000000 or
                // -1000000000, is masked with nine asterisks. A null Value compares false both
                // ways and falls through to the empty-string case below.
                if (Data.Value >= 1000000000 ||
                    Data.Value <= -1000000000)
                {
                    DisplayString = "*********";
                    return;
                }
            }

            if (Data == null || Data.Value == null)
            {
                DisplayString = string.Empty;
                return;
            }

            StringBuilder displayString = new StringBuilder();

            // The text is built as prefix, opening sign, absolute value, closing bracket, then
            // suffix. For example, -1234.5 with a Yen prefix, Bracket negation, commas on and a
            // Yen suffix gives a backslash, then (1,234.5), then 円, under a culture that groups
            // digits with commas.
            displayString.Append(NumberPrefix == NumberPrefix.Yen ? "\\" : string.Empty);

            if (Data.Value < 0)
                displayString.Append(NumberNegate == NegateFormat.Minus ? "-" : NumberNegate == NegateFormat.Bracket ? "(" : string.Empty);

            // The comma format keeps at most four decimal places and drops trailing zeros, so
            // 1234.50 becomes 1,234.5 and 0.123456 becomes 0.1235. Without commas,
            // decimal.ToString keeps the value's own scale, so 1234.50 stays 1234.50.
            displayString.Append(IsDisplayComma ? string.Format("{0:#,0.####}", Math.Abs(Data.Value.Value)) : Math.Abs(Data.Value.Value).ToString());

            // Only Bracket adds a closing character. Minus puts its sign before the digits, and
            // any other NegateFormat shows no sign at all.
            if (Data.Value < 0)
                displayString.Append(NumberNegate == NegateFormat.Bracket ? ")" : string.Empty);

            displayString.Append(NumberSuffix == NumberSuffix.Yen ? "円" : NumberSuffix == NumberSuffix.Hyphen ? "-" : string.Empty);

            DisplayString = displayString.ToString();
        }

        private void DataValueChanged(object sender, ValueChangedEventArgs<decimal?> e)
        {
            UpdateDisplayString();
        }

        /// <summary>
        /// Detaching the handler stops the wrapper from referring to this view model after
        /// disposal. The parent links are cleared before the base class disposes.
        /// </summary>
        protected override void OnDispose()
        {
            if (_data != null)
            {
                _data.ValueChanged -= DataValueChanged;
            }
            Parent = null;
            ParentContent = null;
            base.OnDispose();
        }
    }
}
