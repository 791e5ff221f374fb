/*
 * A text box bound to a data field. It saves which field it shows as a LayoutControlType name,
 * with the Set data type, on top of the prefix and suffix saved by its base class. Load parses the
 * name back and restores the prefix and suffix, and that refreshes the display text.
 */
using System.Windows;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Presentation.FormEdit.Arguments;

namespace Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents
{
    /// <summary>
    /// 文字列バインドコントロールのViewModel
    /// </summary>
    public class StringBindTextBoxViewModel : StringInputItemBaseViewModel, IBindingData, IData
    {
        /// <summary>
        /// 保存
        /// </summary>
        public override void Save()
        {
            if (Model == null)
            {
                // A TextBox model is created first because the base Save returns early and does
                // nothing when there is no model.
                _model = new Obtato.Seikyu.Model.TextBox();
            }

            base.Save();

            var text = Model as Obtato.Seikyu.Model.TextBox;
            if (text == null)
            {
                return;
            }
            // The enum member name is stored, and Load reads it back with EnumHelper.Parse.
            text.Data.Data = this.LayoutControlType.ToString();
            text.Data.DataType = Obtato.Seikyu.Model.BoxDataType.Set;
        }

        protected override void Load()
        {
            base.Load();
            var text = Model as Obtato.Seikyu.Model.TextBox;
            if (text == null)
            {
                return;
            }

            // Setting StringPrefix and StringSuffix here triggers UpdateDisplayString in the base
            // class.
            this.LayoutControlType = Obtato.Seikyu.Model.Helpers.EnumHelper.Parse<LayoutControlType>(text.Data.Data);
            DataType = Helpers.LayoutControlTypeHelper.ToDisplayString(this.LayoutControlType);
            StringPrefix = text.Data.StringPrefix;
            StringSuffix = text.Data.StringSuffix;
        }
    }

}
