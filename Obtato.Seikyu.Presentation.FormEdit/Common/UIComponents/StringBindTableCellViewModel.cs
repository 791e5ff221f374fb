/*
 * A table cell that mirrors the string data, prefix and suffix of its input control when that
 * control implements IStringFormat. When InputControl changes, the cell copies the control's
 * values in, with IsLoading set. Later changes to the cell's own properties are pushed out to the
 * control by the Changing hooks. When the control does not implement IStringFormat, the cell keeps
 * its own values and nothing is forwarded.
 */
using System.ComponentModel;
using System.Windows;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.Presentation.FormEdit.Arguments;

namespace Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents
{
    /// <summary>
    /// 文字列編集可能な表テーブルセルのViewModel
    /// </summary>
    public class StringBindTableCellViewModel : TableCellViewModel, IBindingData, IStringFormat, IData
    {
        protected override void OnInputControlChanged()
        {
            base.OnInputControlChanged();
            var control = this.InputControl as IStringFormat;
            if (control == null)
            {
                return;
            }

            // IsLoading stops the Changing hooks from writing these same values back into the
            // control they were just read from.
            this.IsLoading = true;
            // After this, the cell holds the wrapper reference returned by the control's Data
            // getter, not a copy of its value.
            this.Data = control.Data;
            this.StringPrefix = control.StringPrefix;
            this.StringSuffix = control.StringSuffix;
            this.IsLoading = false;
        }

        #region Properties

        /// <summary>
        /// 保持するデータを取得します
        /// </summary>
        public ValueWrapper<string> Data
        {
            get
            {
                return this._data;
            }
            set
            {
                if (this._data != value)
                {
                    // The hook runs before the field is replaced, so the control gets the new
                    // wrapper before this property raises its notification.
                    OnDataChanging(this._data, value);
                    this._data = value;
                    this.NotifyPropertyChanged(_dataFormChangeArgs);
                }
            }
        }
        private static PropertyChangedEventArgs _dataFormChangeArgs = ObservableHelper.CreateArgs<StringBindTableCellViewModel>(x => x.Data);
        private ValueWrapper<string> _data = new ValueWrapper<string>();

        private string _stringPrefix;

        /// <summary>
        /// プレフィックス文字列
        /// </summary>
        public string StringPrefix
        {
            get
            {
                return _stringPrefix;
            }
            set
            {
                if (_stringPrefix != value)
                {
                    // Forwarded to the control first, then stored and announced.
                    OnStringPrefixChanging(_stringPrefix, value);

                    _stringPrefix = value;

                    NotifyPropertyChanged(_stringPrefixChangeArgs);
                }
            }
        }
        private static PropertyChangedEventArgs _stringPrefixChangeArgs = ObservableHelper.CreateArgs<StringBindTableCellViewModel>(x => x.StringPrefix);

        private string _stringSuffix;

        /// <summary>
        /// サフィックス文字列
        /// </summary>
        public string StringSuffix
        {
            get
            {
                return _stringSuffix;
            }
            set
            {
                if (_stringSuffix != value)
                {
                    OnStringSuffixChanging(_stringSuffix, value);

                    _stringSuffix = value;

                    NotifyPropertyChanged(_stringSuffixChangeArgs);
                }
            }
        }
        private static PropertyChangedEventArgs _stringSuffixChangeArgs = ObservableHelper.CreateArgs<StringBindTableCellViewModel>(x => x.StringSuffix);

        #endregion Properties

        #region Methods

        /// <summary>
        /// oldValue is not used. Only newValue is passed on to the input control.
        /// </summary>
        protected virtual void OnDataChanging(ValueWrapper<string> oldValue, ValueWrapper<string> newValue)
        {
            if (this.IsLoading)
            {
                return;
            }
            var control = this.InputControl as IStringFormat;
            if (control != null)
            {
                // The same wrapper reference is passed on, so the cell and the control refer to
                // one object after this call.
                control.Data = newValue;
            }
        }

        protected virtual void OnStringPrefixChanging(string oldValue, string newValue)
        {
            if (this.IsLoading)
            {
                return;
            }
            var control = this.InputControl as IStringFormat;
            if (control != null)
            {
                // The hooks for prefix and suffix follow the same rule as Data: they do nothing
                // while loading and nothing when there is no IStringFormat control.
                control.StringPrefix = newValue;
            }
        }

        protected virtual void OnStringSuffixChanging(string oldValue, string newValue)
        {
            if (this.IsLoading)
            {
                return;
            }
            var control = this.InputControl as IStringFormat;
            if (control != null)
            {
                control.StringSuffix = newValue;
            }
        }
        #endregion Methods
    }
}
