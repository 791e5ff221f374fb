/*
 * Stores and restores a date item whose box data holds the name of a layout control type rather
 * than a date. Save writes that enum name with the Set data type after the base class has written
 * the date format. Load parses the name back and derives the displayed DataType and FormatString
 * from it.
 */
namespace Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents
{
    /// <summary>
    /// 日付項目入力ControlのViewModel
    /// </summary>
    public class DateBindTextBoxViewModel :
        DateInputItemBaseViewModel,
        IBindingData,
        IData
    {
        #region ○ 保存・読込

        /// <summary>
        /// 保存
        /// </summary>
        public override void Save()
        {
            if (Model == null)
            {
                // The model is created before base.Save because the base Save returns early when
                // Model is null and would otherwise write no format.
                _model = new Model.TextBox();
            }

            base.Save();

            if (!(Model is Model.TextBox textBox))
            {
                return;
            }

            // データの設定
            textBox.Data.Data = LayoutControlType.ToString();
            textBox.Data.DataType = Seikyu.Model.BoxDataType.Set;
        }

        /// <summary>
        /// 読込
        /// </summary>
        protected override void Load()
        {
            base.Load();

            if (!(Model is Model.TextBox textBox))
            {
                return;
            }

            // 保持している情報から詳細を取得
            LayoutControlType = Seikyu.Model.Helpers.EnumHelper.Parse<Model.LayoutControlType>(textBox.Data.Data);
            DataType = Helpers.LayoutControlTypeHelper.ToDisplayString(LayoutControlType);
            FormatString = textBox.Data.FormatString;
        }

        #endregion
    }
}
