/*
 * A label bound to a data field, not one with typed text. It stores only which field it shows, as
 * a LayoutControlType name, and displays the bound value or, until a value arrives, the field's
 * display name. It derives from StaticLabelViewModel, so the base Save and Load run first and
 * their results are then overwritten.
 */
using System;
using System.Windows;
using System.ComponentModel;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.Presentation.FormEdit.Arguments;

namespace Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents
{
    /// <summary>
    /// 文字列バインド固定値ラベルコントロールViewModel
    /// </summary>
    public class StringBindLabelViewModel : StaticLabelViewModel, IBindingData, IData
    {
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
                    this._data = value;
                    this.NotifyPropertyChanged(_dataChangeArgs);
                    // Replacing the wrapper refreshes the text at once. Changes made later to the
                    // same wrapper's Value are not watched here.
                    this.UpdateDisplayString();
                }
            }
        }
        private static PropertyChangedEventArgs _dataChangeArgs = ObservableHelper.CreateArgs<StringInputItemBaseViewModel>(x => x.Data);
        private ValueWrapper<string> _data = new ValueWrapper<string>();

        #endregion Properties

        public override void Initialize(LayoutControlType controlType)
        {
            base.Initialize(controlType);
            this.HorizontalAlignment = Obtato.Seikyu.Model.HorizontalAlignment.Left;
            this.VerticalAlignment = Obtato.Seikyu.Model.VerticalAlignment.Center;
            this.Data.Value = null;
            // The field's display name acts as a placeholder caption until UpdateDisplayString
            // replaces it with the bound value.
            this.DisplayString = Helpers.LayoutControlTypeHelper.ToDisplayString(controlType);
        }

        /// <summary>
        /// 保存
        /// </summary>
        public override void Save()
        {
            if (Model == null)
            {
                _model = new Obtato.Seikyu.Model.Label();
            }

            base.Save();

            var label = Model as Obtato.Seikyu.Model.Label;
            if (label == null)
            {
                return;
            }
            // This overwrites the text that StaticLabelViewModel.Save has just stored. The saved
            // data is the enum member name, which Load parses back.
            label.Data.Data = this.LayoutControlType.ToString();
            label.Data.FormatType = Obtato.Seikyu.Model.BoxFormatType.UserDefined;
            label.Data.DataType = Obtato.Seikyu.Model.BoxDataType.String;
        }

        protected override void Load()
        {
            base.Load();
            var label = Model as Obtato.Seikyu.Model.Label;
            if (label == null)
            {
                return;
            }

            // The base Load has just forced Label and copied the stored text. Both are replaced
            // with the stored control type and its display name.
            this.LayoutControlType = Obtato.Seikyu.Model.Helpers.EnumHelper.Parse<LayoutControlType>(label.Data.Data);
            DataType = Helpers.LayoutControlTypeHelper.ToDisplayString(this.LayoutControlType);
            DisplayString = Helpers.LayoutControlTypeHelper.ToDisplayString(this.LayoutControlType);
        }

        /// <summary>
        /// 表示文字列を更新します
        /// </summary>
        public void UpdateDisplayString()
        {
            // Unlike the text box version, the bound value is shown without prefix or suffix, and
            // an empty value shows nothing rather than the placeholder.
            if (this.Data == null || string.IsNullOrEmpty(this.Data.Value))
            {
                this.DisplayString = string.Empty;
            }
            else
            {
                this.DisplayString = this.Data.Value;
            }
        }
    }
}
