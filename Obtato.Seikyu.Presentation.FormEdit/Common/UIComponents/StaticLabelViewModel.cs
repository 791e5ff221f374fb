/*
 * A form label whose text the user types in. Save writes DisplayString into the Label model's data
 * as a user-defined string, and Load reads it back. Each change to the text also refreshes the
 * combined text of a left-aligned panel parent.
 */
using System;
using System.Windows;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Presentation.FormEdit.Arguments;

namespace Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents
{
    /// <summary>
    /// 固定値ラベルコントロールViewModel
    /// </summary>
    public class StaticLabelViewModel : InputFormItemViewModel, IStaticText, IData
    {

        /// <summary>
        /// コントロールを初期化します
        /// </summary>
        /// <param name="controlType"></param>
        public override void Initialize(LayoutControlType controlType)
        {
            base.Initialize(controlType);
            // These values are set after the base class's Initialize, so they replace whatever
            // alignment it chose.
            this.HorizontalAlignment = Obtato.Seikyu.Model.HorizontalAlignment.Left;
            this.VerticalAlignment = Obtato.Seikyu.Model.VerticalAlignment.Center;
        }

        /// <summary>
        /// 保存
        /// </summary>
        public override void Save()
        {
            if (Model == null)
            {
                // The field is set directly rather than Model, so creating the Label does not
                // start a Load.
                _model = new Obtato.Seikyu.Model.Label();
            }

            base.Save();

            var label = Model as Obtato.Seikyu.Model.Label;
            if (label == null)
            {
                // If the model is some other type, base.Save has already run and only the
                // Label-specific data is skipped.
                return;
            }
            // The label's text is stored as the data value itself, with a user-defined format and
            // the string data type.
            label.Data.Data = DisplayString;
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

            // The control type is forced to Label whatever was stored, so DataType always shows
            // the Label display name.
            this.LayoutControlType = LayoutControlType.Label;
            DataType = Helpers.LayoutControlTypeHelper.ToDisplayString(this.LayoutControlType);
            DisplayString = label.Data.Data;
        }

        protected override void OnDisplayStringChanged()
        {
            // Any other kind of parent is not told about the change.
            if (this.Parent is LeftAlignPanelViewModel)
            {
                ((LeftAlignPanelViewModel)this.Parent).UpdateDisplayString();
            }
        }
    }
}
