/*
 * View model for a date table cell that mirrors the date and format of its input control. When the
 * input control changes, the cell copies the control's wrapper and format while IsLoading is set,
 * so the changing hooks do not write them back. Afterwards, assigning Data or FormatString on the
 * cell pushes the new value to the input control before the cell stores it.
 */
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.Presentation.FormEdit.Arguments;
using System;

namespace Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents
{
    /// <summary>
    /// 日付テーブルセルのViewModel
    /// </summary>
    public class DateTableCellViewModel :
        TableCellViewModel,
        IStaticText,
        IDateFormat,
        IData
    {
        #region ○ プロパティ ※

        /// <summary>
        /// 日付
        /// </summary>
        public ValueWrapper<DateTime?> Data
        {
            get => _data;
            set
            {
                if (_data != value)
                {
                    // The hook runs before the field changes, so the input control receives the
                    // new wrapper first. Because both then hold the same wrapper object, value
                    // edits reach both without further copying.
                    OnDataChanging(_data, value);
                    _data = value;
                    NotifyPropertyChanged(_dataFormChangeArgs);
                }
            }
        }
        private ValueWrapper<DateTime?> _data = new ValueWrapper<DateTime?>();
        static readonly System.ComponentModel.PropertyChangedEventArgs _dataFormChangeArgs =
            ObservableHelper.CreateArgs<DateTableCellViewModel>(x => x.Data);

        /// <summary>
        /// 書式
        /// </summary>
        public string FormatString
        {
            get => _formatString;
            set
            {
                if (_formatString != value)
                {
                    OnFormatStringChanging(_formatString, value);
                    _formatString = value;
                    NotifyPropertyChanged(_formatStringChangeArgs);
                }
            }
        }
        private string _formatString;
        static readonly System.ComponentModel.PropertyChangedEventArgs _formatStringChangeArgs =
            ObservableHelper.CreateArgs<DateTableCellViewModel>(x => x.FormatString);

        #endregion

        #region ○ プロパティ変化イベント

        /// <summary>
        /// 入力コントロール変化時に呼ばれる
        /// </summary>
        protected override void OnInputControlChanged()
        {
            base.OnInputControlChanged();

            // A control that does not implement IDateFormat leaves the cell's current Data and
            // FormatString untouched.
            if (!(InputControl is IDateFormat inputControlModel))
            {
                return;
            }

            // IsLoading suppresses OnDataChanging and OnFormatStringChanging, so copying from the
            // control does not assign the same values straight back to it.
            IsLoading = true;

            // 入力コントロールの値を反映
            Data = inputControlModel.Data;
            FormatString = inputControlModel.FormatString;

            IsLoading = false;
        }

        //--------------------------------------------------
        // Data
        //--------------------------------------------------

        /// <summary>
        /// Data変化時に呼ばれる
        /// </summary>
        /// <param name="oldValue">変更前の値</param>
        /// <param name="newValue">変更後の値</param>
        protected virtual void OnDataChanging(ValueWrapper<DateTime?> oldValue, ValueWrapper<DateTime?> newValue)
        {
            // While loading from the control, the new value is only stored on the cell.
            if (IsLoading)
            {
                return;
            }

            // コントロールへ変更値を通知
            if (InputControl is IDateFormat inputControlModel)
            {
                inputControlModel.Data = newValue;
            }
        }

        //--------------------------------------------------
        // FormatString
        //--------------------------------------------------

        /// <summary>
        /// FormatString変化時に呼ばれる
        /// </summary>
        /// <param name="oldValue">変更前の値</param>
        /// <param name="newValue">変更後の値</param>
        protected virtual void OnFormatStringChanging(string oldValue, string newValue)
        {
            // While loading from the control, the new format is only stored on the cell.
            if (IsLoading)
            {
                return;
            }

            // コントロールへ変更値を通知
            if (InputControl is IDateFormat inputControlModel)
            {
                // When the control is a DateInputItemBaseViewModel, its own setter then rebuilds
                // that control's display string with the new format.
                inputControlModel.FormatString = newValue;
            }
        }

        #endregion
    }
}
