/*
 * A WPF user control that edits an invoice's tax settings in a popup. It exposes those settings as
 * dependency properties for the host view to bind: the tax counting mode and its choices,
 * rounding, the withholding-tax type and amount, a flag for the special reconstruction income tax,
 * consumption tax, the tax date and whether it is used, and the form's item rows. The button's
 * Click handler opens the popup and the popup's Closed handler works alongside it. Before opening,
 * Click decides whether the counting mode may change by scanning the rows for a consumption-tax
 * row. Closed sets a one-shot flag so that a press which closes the popup does not reopen it at
 * once.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Obtato.Seikyu.Presentation.FormEdit.Common;
using Obtato.Seikyu.Model;

namespace Obtato.Seikyu.Presentation.FormEdit.DataEditor.UIComponents
{
	/// <summary>
	/// TaxPanel.xaml の相互作用ロジック
	/// </summary>
    [global::Obtato.Common.Core.CoverageExclusive("Viewクラスのため")]
	public sealed partial class TaxPanel : UserControl
	{
        public TaxPanel()
        {
            this.InitializeComponent();

            // The list fixes the combo box choices and their order. The default TaxType is one of
            // these entries, so the selection starts on a listed value.
            this.TaxTypeList = new List<TaxCounting>();
            this.TaxTypeList.Add(TaxCounting.TaxIncluded);
            this.TaxTypeList.Add(TaxCounting.TaxExcluded);
            this.TaxTypeList.Add(TaxCounting.DontAlwaysFractionCalculate);
            this.TaxType = TaxCounting.DontAlwaysFractionCalculate;

            // Starts false so that the first button click opens the popup.
            this._closeByButtonClick = false;
        }



        public bool IsExpanded
        {
            get { return (bool)this.GetValue(IsExpandedProperty); }
            set { this.SetValue(IsExpandedProperty, value); }
        }
        /// <summary>
        /// Registered without metadata, so it defaults to false and the popup starts collapsed.
        /// </summary>
        public static readonly DependencyProperty IsExpandedProperty =
            DependencyProperty.Register("IsExpanded", typeof(bool), typeof(TaxPanel));





        public List<TaxCounting> TaxTypeList
        {
            get { return (List<TaxCounting>)this.GetValue(TaxTypeListProperty); }
            set { this.SetValue(TaxTypeListProperty, value); }
        }
        public static readonly DependencyProperty TaxTypeListProperty =
            DependencyProperty.Register("TaxTypeList", typeof(List<TaxCounting>), typeof(TaxPanel));


        /// <summary>
        /// 消費税ダイアログ内で編集する集計単位
        /// </summary>
        public TaxCounting TaxType
        {
            get { return (TaxCounting)this.GetValue(TaxTypeProperty); }
            set { this.SetValue(TaxTypeProperty, value); }
        }
        public static readonly DependencyProperty TaxTypeProperty =
            DependencyProperty.Register("TaxType", typeof(TaxCounting), typeof(TaxPanel));

        public FractionHandling Rounding
        {
            get { return (FractionHandling)this.GetValue(RoundingProperty); }
            set { this.SetValue(RoundingProperty, value); }
        }
        public static readonly DependencyProperty RoundingProperty =
            DependencyProperty.Register("Rounding", typeof(FractionHandling), typeof(TaxPanel));



        public GensenZeigakuType GensenZeigakuType
        {
            get { return (GensenZeigakuType)this.GetValue(GensenZeigakuTypeProperty); }
            set { this.SetValue(GensenZeigakuTypeProperty, value); }
        }
        public static readonly DependencyProperty GensenZeigakuTypeProperty =
            DependencyProperty.Register("GensenZeigakuType", typeof(GensenZeigakuType), typeof(TaxPanel));


        public bool FukkoTokubetsuShototokuZei
        {
            get { return (bool)this.GetValue(FukkoTokubetsuShototokuZeiProperty); }
            set { this.SetValue(FukkoTokubetsuShototokuZeiProperty, value); }
        }
        public static readonly DependencyProperty FukkoTokubetsuShototokuZeiProperty =
            DependencyProperty.Register("FukkoTokubetsuShototokuZei", typeof(bool), typeof(TaxPanel), new PropertyMetadata(false));



        public decimal GensenZeigaku
        {
            get { return (decimal)this.GetValue(GensenZeigakuProperty); }
            set { this.SetValue(GensenZeigakuProperty, value); }
        }
        public static readonly DependencyProperty GensenZeigakuProperty =
            DependencyProperty.Register("GensenZeigaku", typeof(decimal), typeof(TaxPanel));



        public decimal ConsumptionTax
        {
            get { return (decimal)this.GetValue(ConsumptionTaxProperty); }
            set { this.SetValue(ConsumptionTaxProperty, value); }
        }
        public static readonly DependencyProperty ConsumptionTaxProperty =
            DependencyProperty.Register("ConsumptionTax", typeof(decimal), typeof(TaxPanel));




        // LeftContainerのコレクション
        public ObservableCollection<FormItemRowDataViewModel> FormItems
        {
            get { return (ObservableCollection<FormItemRowDataViewModel>)this.GetValue(FormItemsProperty); }
            set { this.SetValue(FormItemsProperty, value); }
        }
        public static readonly DependencyProperty FormItemsProperty =
            DependencyProperty.Register("FormItems", typeof(ObservableCollection<FormItemRowDataViewModel>), typeof(TaxPanel));



        /// <summary>
        /// 消費税明細行があるかどうかに応じて「集計単位」コンボボックスを使用不可にする
        /// </summary>
        public bool CanTaxTypeChenge
        {
            get { return (bool)this.GetValue(CanTaxTypeChengeProperty); }
            set { this.SetValue(CanTaxTypeChengeProperty, value); }
        }
        /// <summary>
        /// Recomputed only when Button_Click opens the popup. Rows added or removed while the popup
        /// is open do not update it.
        /// </summary>
        public static readonly DependencyProperty CanTaxTypeChengeProperty =
            DependencyProperty.Register("CanTaxTypeChenge", typeof(bool), typeof(TaxPanel));


        public DateTime TaxDate
        {
            get { return (DateTime)this.GetValue(TaxDateProperty); }
            set { this.SetValue(TaxDateProperty, value); }
        }
        public static readonly DependencyProperty TaxDateProperty =
            DependencyProperty.Register("TaxDate", typeof(DateTime), typeof(TaxPanel));



        public bool UseTaxDate
        {
            get { return (bool)this.GetValue(UseTaxDateProperty); }
            set { this.SetValue(UseTaxDateProperty, value); }
        }
        public static readonly DependencyProperty UseTaxDateProperty =
            DependencyProperty.Register("UseTaxDate", typeof(bool), typeof(TaxPanel));


        /// <summary>
        /// Scans a snapshot of FormItems and returns true as soon as any row's ItemType is BillTax.
        /// An empty collection returns false. A null FormItems makes ToArray throw
        /// ArgumentNullException.
        /// </summary>
        private bool IsExistsConsumptionTaxRow()
        {
            return this.FormItems.ToArray().Where(x => x.ItemType == ItemType.BillTax).Any();
        }


        #region フィールド
        /// <summary>
        /// True when the popup has just closed because the tax button was being pressed.
        /// Button_Click reads it and then clears it.
        /// </summary>
        private bool _closeByButtonClick;
private void Button_Click(object sender, RoutedEventArgs e)
{
	// Pressing the button while the popup is open closes the popup first, and
	// TaxChangePanel_Closed sets the flag to true. Click then arrives, finds the flag true, skips
	// reopening, and clears it. The next press opens the popup as usual.
	if (IsExpanded == false && _closeByButtonClick == false)
	{
		// 変更後の CanTaxTypeChenge を決定する
		this.CanTaxTypeChenge = IsExistsConsumptionTaxRow() == false ;
		this.IsExpanded = true;
	}
	// Cleared on every click, so the suppression covers only the single click that caused the
	// close.
	_closeByButtonClick = false;
}

private void TaxChangePanel_Closed(object sender, EventArgs e)
{
	// ボタン押下の結果ポップアップが閉じた時は、再度ポップアップを開かないようにするフラグを立てる
	_closeByButtonClick = taxButton.IsPressed;
}
		#endregion
    }
}
