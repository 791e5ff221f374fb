/*
 * Two view models, one for a numeric text box and one for a counting label, that differ only in
 * the model type they persist to. Each Save creates its model if absent, lets the base write the
 * number format, then records the LayoutControlType name as the box's string data. Load parses
 * that name back and restores the format fields.
 */
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Model.Helpers;
using Obtato.Seikyu.Presentation.FormEdit.Arguments;
using Obtato.Seikyu.Presentation.FormEdit.DataEditor;
using Obtato.Seikyu.Presentation.FormEdit.Helpers;

namespace Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents
{
    public class NumBindTextBoxViewModel : NumInputItemBaseViewModel, IBindingData, IData
    {
        /// <summary>
        /// The model must exist before base.Save, which returns without writing anything when Model
        /// is null.
        /// </summary>
        public override void Save()
        {
            if (Model == null)
                _model = new TextBox();

            base.Save();
            var textBoxBase = Model as TextBox;
            if (textBoxBase == null)
                return;

            // Stored as the enum's name. For example, LayoutControlType.ConsumptionTax becomes
            // "ConsumptionTax", which Load turns back into the same value with EnumHelper.Parse.
            textBoxBase.Data.Data = LayoutControlType.ToString();
            textBoxBase.Data.DataType = BoxDataType.String;
        }

        protected override void Load()
        {
            base.Load();
            var textBox = Model as TextBox;
            if (textBox == null)
                return;

            // Restores the control type from the stored name, then derives the DataType text shown
            // for that type.
            LayoutControlType = EnumHelper.Parse<LayoutControlType>(textBox.Data.Data);
            DataType = LayoutControlType.ToDisplayString();
            IsDisplayComma = textBox.Data.NumberDisplayComma;
            NumberPrefix = textBox.Data.NumberPrefix;
            NumberSuffix = textBox.Data.NumberSuffix;
            NumberNegate = textBox.Data.NumberNegate;
        }
    }

    public class NumBindLabelViewModel : NumInputItemBaseViewModel, IBindingData, IData
    {
        public override void Save()
        {
            if (Model == null)
                _model = new CountingLabel();

            base.Save();
            var textBoxBase = Model as CountingLabel;
            if (textBoxBase == null)
                return;

            textBoxBase.Data.Data = LayoutControlType.ToString();
            textBoxBase.Data.DataType = BoxDataType.String;
        }

        /// <summary>
        /// Mirrors NumBindTextBoxViewModel.Load, reading from a CountingLabel model instead of a
        /// TextBox.
        /// </summary>
        protected override void Load()
        {
            base.Load();
            var label = Model as CountingLabel;
            if (label == null)
                return;

            LayoutControlType = EnumHelper.Parse<LayoutControlType>(label.Data.Data);
            DataType = LayoutControlType.ToDisplayString();
            IsDisplayComma = label.Data.NumberDisplayComma;
            NumberPrefix = label.Data.NumberPrefix;
            NumberSuffix = label.Data.NumberSuffix;
            NumberNegate = label.Data.NumberNegate;
        }
    }
}
