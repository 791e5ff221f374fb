/*
 * Edits the form options. The constructor copies the FormOption into bindable properties, and
 * GetData copies them back into the same instance and returns it. A null option shows defaults,
 * and GetData then returns a new FormOption. The show-tax-warning value is also kept as first
 * loaded so callers can tell whether the user changed it; only ConvertDataToView sets that
 * snapshot, and GetData does not refresh it. The enum arrays feed the choice lists.
 */
using System;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.PresentationCore.Commands;

namespace Obtato.Seikyu.Presentation.Setting
{
    /// <summary>
    /// 設定画面「帳票のオプション」のビューモデル
    /// </summary>
    public class OptionViewModel : UCSettingViewModelBase<FormOption>
    {
        private const string DISPLAY_NAME = "帳票のオプション";

        private FormOption _formOption;

        // 読み込んだときの「消費税の警告を表示する」
        private bool _loadedShowTaxWarning;

        public OptionViewModel(FormOption formOption)
        {
            _formOption = formOption;
            // InitialLoad depends on _formOption already being assigned.
            InitialLoad();
        }

        /// <summary>新規帳票の日付の既定</summary>
        public DefaultFormDate DefaultFormDate { get; set; }

        /// <summary>金額計算の端数処理</summary>
        public FractionHandling BasicFractionHandling { get; set; }

        /// <summary>消費税の端数処理</summary>
        public FractionHandling TaxFractionHandling { get; set; }

        /// <summary>日付の表示に使う元号</summary>
        public Era Era { get; set; }

        /// <summary>新規帳票の税計算区分</summary>
        public TaxCounting DefaultTaxCounting { get; set; }

        /// <summary>次の帳票番号</summary>
        public int FormSerialNo { get; set; }

        /// <summary>帳票の保存時に得意先を台帳に登録する</summary>
        public bool CustomerAutoSave { get; set; }

        /// <summary>帳票の保存時に商品を台帳に登録する</summary>
        public bool ProductAutoSave { get; set; }

        /// <summary>消費税の警告を表示する</summary>
        public bool IsShowTaxWarning { get; set; }

        /// <summary>帳票一覧に合計を表示する</summary>
        public bool ShowFormTotal { get; set; }

        /// <summary>消費税の警告の表示が読み込んだときから変わったか</summary>
        public bool IsChangeShowTaxWarning
        {
            // Example: loaded as true and then unchecked, this gives true; checked again, it gives
            // false. With no FormOption it stays false.
            get { return _formOption != null && _loadedShowTaxWarning != IsShowTaxWarning; }
        }

        /// <summary>選べる日付の既定</summary>
        public Array DefaultFormDates { get { return Enum.GetValues(typeof(DefaultFormDate)); } }

        /// <summary>選べる端数処理</summary>
        public Array FractionHandlings { get { return Enum.GetValues(typeof(FractionHandling)); } }

        /// <summary>選べる元号表示</summary>
        public Array Eras { get { return Enum.GetValues(typeof(Era)); } }

        /// <summary>選べる税計算区分</summary>
        public Array TaxCountings { get { return Enum.GetValues(typeof(TaxCounting)); } }

        public override FormOption GetData()
        {
            if (_formOption == null)
            {
                return new FormOption();
            }

            // Every property is copied back, so all ten fields are written even when the user did
            // not touch them.
            ConvertViewToData();
            return _formOption;
        }

        protected override void InitialLoad()
        {
            DisplayName = DISPLAY_NAME;
            ConvertDataToView();
        }

        protected override void ConvertDataToView()
        {
            if (_formOption == null)
            {
                return;
            }

            DefaultFormDate = _formOption.DefaultFormDate;
            BasicFractionHandling = _formOption.BasicFractionHandling;
            TaxFractionHandling = _formOption.TaxFractionHandling;
            Era = _formOption.Era;
            DefaultTaxCounting = _formOption.DefaultTaxCounting;
            FormSerialNo = _formOption.FormSerialNo;
            CustomerAutoSave = _formOption.CustomerAutoSave;
            ProductAutoSave = _formOption.ProductAutoSave;
            IsShowTaxWarning = _formOption.ShowTaxWarning;
            // The editable value and the snapshot come from the same source, so
            // IsChangeShowTaxWarning starts out false.
            _loadedShowTaxWarning = _formOption.ShowTaxWarning;
            ShowFormTotal = _formOption.ShowFormTotal;
        }

        /// <summary>
        /// GetData calls this only after its null check on _formOption.
        /// </summary>
        protected override void ConvertViewToData()
        {
            _formOption.DefaultFormDate = DefaultFormDate;
            _formOption.BasicFractionHandling = BasicFractionHandling;
            _formOption.TaxFractionHandling = TaxFractionHandling;
            _formOption.Era = Era;
            _formOption.DefaultTaxCounting = DefaultTaxCounting;
            // FormSerialNo is copied as entered; no range or uniqueness check is made here.
            _formOption.FormSerialNo = FormSerialNo;
            _formOption.CustomerAutoSave = CustomerAutoSave;
            _formOption.ProductAutoSave = ProductAutoSave;
            _formOption.ShowTaxWarning = IsShowTaxWarning;
            _formOption.ShowFormTotal = ShowFormTotal;
        }
    }
}
