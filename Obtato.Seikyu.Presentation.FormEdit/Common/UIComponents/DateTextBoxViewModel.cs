using Obtato.Seikyu.Presentation.FormEdit.Helpers;
using System;
using System.Globalization;

namespace Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents
{
    /// <summary>
    /// 日付項目入力ControlのViewModel
    /// </summary>
    public class DateTextBoxViewModel :
        DateInputItemBaseViewModel,
        IStaticText,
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
                // A fixed-date box may be saved before any model exists, so a TextBox model is
                // created first.
                _model = new Model.TextBox();
            }

            base.Save();

            if (!(Model is Model.TextBox textBox))
            {
                return;
            }

            // データの設定
            textBox.Data.Data = Data.Value.HasValue ? Data.Value.Value.ToString("F") : null;
            textBox.Data.DataType = Seikyu.Model.BoxDataType.String;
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
            LayoutControlType = Seikyu.Model.LayoutControlType.DateTextbox;
            DataType = LayoutControlTypeHelper.ToDisplayString(LayoutControlType);
            // The format comes first: setting the date rebuilds the display text with it.
            FormatString = textBox.Data.FormatString;
            // The stored text is parsed with the en-US culture, then with the current culture that
            // Save formats it in; if neither can parse it, Data keeps the value it had before.
            if (DateTime.TryParse(
                textBox.Data.Data,
                new CultureInfo("en-US"),
                DateTimeStyles.None,
                out DateTime dateTime)
                || DateTime.TryParse(
                textBox.Data.Data,
                CultureInfo.CurrentCulture,
                DateTimeStyles.None,
                out dateTime))
            {
                Data.Value = dateTime;
            }
        }

        #endregion
    }
}
