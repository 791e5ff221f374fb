/*
 * Saves a numeric text box as a TextBox model: Save writes the value as text marked as a string
 * type, and Load parses that text back and restores the comma, prefix, suffix and negative-number
 * settings.
 */
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Presentation.FormEdit.Helpers;

namespace Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents
{
    /// <summary>
    /// データが数値型のテキストボックス
    /// </summary>
    public class NumTextBoxViewModel : NumInputItemBaseViewModel, IStaticText, IData
    {
        #region コンストラクタ

        public NumTextBoxViewModel()
        { }

        #endregion

        #region データベースやファイルに保存する処理

        public override void Save()
        {
            // モデルがなければ作成する
            if (this.Model == null)
            {
                // The model is created before base.Save runs, so the base class writes its common
                // data into this TextBox.
                _model = new TextBox();
            }

            // 基底クラスを保存する
            base.Save();

            // 項目データを上書きする
            var model = this.Model as TextBox;
            if (model == null)
            {
                return;
            }
            // An empty value is stored as null; otherwise decimal.ToString writes the number in
            // the current culture, keeping its scale, so 1234.50 is saved as "1234.50".
            model.Data.Data = (this.Data.Value.HasValue) ? this.Data.Value.Value.ToString() : null;
            model.Data.DataType = BoxDataType.String;
        }

        #endregion

        #region モデルからデータを取得する処理

        protected override void Load()
        {
            // 基底クラスを読み込む
            base.Load();

            // モデルが数値項目ではないならば何もしない
            var model = this.Model as TextBox;
            if (model == null)
            {
                return;
            }

            // モデルのデータをビューモデルに格納する
            this.LayoutControlType = LayoutControlType.NumberTextbox;
            this.DataType = LayoutControlTypeHelper.ToDisplayString(this.LayoutControlType);
            decimal val;
            // TryParse uses the current culture, matching Save's ToString; null, empty or
            // non-numeric text fails here and leaves Data.Value unchanged.
            bool isDecimal = decimal.TryParse(model.Data.Data, out val);
            // 外のIF分では、textboxのMinCValue属性がうまく働かないので、内部に移動し、isDecimal == true のときとする。移動前はtextboxの2行
            if (isDecimal)
            {
                this.Data.Value = val;
            }
            this.IsDisplayComma = model.Data.NumberDisplayComma;
            this.NumberPrefix = model.Data.NumberPrefix;
            this.NumberSuffix = model.Data.NumberSuffix;
            this.NumberNegate = model.Data.NumberNegate;
        }

        #endregion
    }
}
