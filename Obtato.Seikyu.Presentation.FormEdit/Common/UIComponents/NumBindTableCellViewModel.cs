/*
 * Keeps a table cell's numeric formatting in step with its input control when that control
 * implements INumFormat. Changing any of the five properties first pushes the new value to the
 * control through its Changing hook, then stores it and notifies. When the control itself is
 * replaced, OnInputControlChanged copies the control's values into the cell with IsLoading set, so
 * the hooks skip the push-back. If the control isn't an INumFormat, the values are only kept on
 * the cell.
 */
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Presentation.FormEdit.Arguments;

namespace Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents
{
    public class NumBindTableCellViewModel : TableCellViewModel, IBindingData, INumFormat, IData
    {
        private ValueWrapper<decimal?> _data = new ValueWrapper<decimal?>();
        public ValueWrapper<decimal?> Data
        {
            get { return _data; }
            set
            {
                if (_data != value)
                {
                    // The hook runs before the field is assigned, so the input control receives
                    // the new value before bindings on this cell are notified.
                    OnDataChanging(_data, value);
                    _data = value;
                    NotifyPropertyChanged(() => Data);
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
                    OnIsDisplayCommaChanging(_isDisplayComma, value);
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
                    OnNumberPrefixChanging(_numberPrefix, value);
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
                    OnNumberSuffixChanging(_numberSuffix, value);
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
                    OnNumberNegateChanging(_numberNegate, value);
                    _numberNegate = value;
                    NotifyPropertyChanged(() => NumberNegate);
                }
            }
        }

        /// <summary>
        /// Runs after InputControl changes. The base behaviour runs first, and a control that is
        /// not an INumFormat leaves the cell's values untouched.
        /// </summary>
        protected override void OnInputControlChanged()
        {
            base.OnInputControlChanged();
            var inputControl = InputControl as INumFormat;
            if (inputControl == null)
                return;

            // IsLoading must stay true across all five assignments. Each setter calls its Changing
            // hook, and with the flag off every hook would write the value straight back to the
            // control it was just read from.
            IsLoading = true;
            Data = inputControl.Data;
            IsDisplayComma = inputControl.IsDisplayComma;
            NumberPrefix = inputControl.NumberPrefix;
            NumberSuffix = inputControl.NumberSuffix;
            NumberNegate = inputControl.NumberNegate;
            IsLoading = false;
        }

        /// <summary>
        /// Returns without forwarding while IsLoading is set. Otherwise it hands the new wrapper to
        /// the input control if that control is an INumFormat. The hooks below follow the same
        /// pattern, each for its own property.
        /// </summary>
        protected virtual void OnDataChanging(ValueWrapper<decimal?> oldValue, ValueWrapper<decimal?> newValue)
        {
            if (IsLoading)
                return;

            var inputControl = InputControl as INumFormat;
            if (inputControl != null)
            {
                inputControl.Data = newValue;
            }
        }

        protected virtual void OnIsDisplayCommaChanging(bool oldValue, bool newValue)
        {
            if (IsLoading)
                return;

            var inputControl = InputControl as INumFormat;
            if (inputControl != null)
            {
                inputControl.IsDisplayComma = newValue;
            }
        }

        protected virtual void OnNumberPrefixChanging(NumberPrefix oldValue, NumberPrefix newValue)
        {
            if (IsLoading)
                return;

            var inputControl = InputControl as INumFormat;
            if (inputControl != null)
            {
                inputControl.NumberPrefix = newValue;
            }
        }

        protected virtual void OnNumberSuffixChanging(NumberSuffix oldValue, NumberSuffix newValue)
        {
            if (IsLoading)
                return;

            var inputControl = InputControl as INumFormat;
            if (inputControl != null)
            {
                inputControl.NumberSuffix = newValue;
            }
        }

        /// <summary>
        /// Uses the same IsLoading guard and forwarding as the other hooks, targeting the control's
        /// NumberNegate.
        /// </summary>
        protected virtual void OnNumberNegateChanging(NegateFormat oldValue, NegateFormat newValue)
        {
            if (IsLoading)
                return;

            var inputControl = InputControl as INumFormat;
            if (inputControl != null)
            {
                inputControl.NumberNegate = newValue;
            }
        }
    }
}
