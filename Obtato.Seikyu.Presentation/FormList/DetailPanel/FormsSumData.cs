/*
 * Holds four nullable decimal totals for forms: total, tax total, consumption tax total and
 * withholding tax total. Each property only reads and writes its own backing field, with no change
 * notification and no calculation. A new instance starts with every total at 0, not null.
 */
namespace Obtato.Seikyu.Presentation.FormList.DetailPanel
{
	using System.Windows;
	using System.Windows.Controls;

	using Obtato.Seikyu.BizLogic.Data.DataSource;
	using Obtato.Seikyu.BizLogic.Data.DataSourceUtlities;
	using Obtato.Seikyu.BizLogic.Data.ServiceAgent;
	using Obtato.Seikyu.Converter;
	using Obtato.Seikyu.Model;
	using Obtato.Seikyu.Presentation.Dialog;
	using Obtato.Seikyu.Presentation.ViewModels;
	using Obtato.Seikyu.PresentationCore.Commands;
	using Obtato.Seikyu.PresentationCore.Controls;

	/// <summary>
	/// フォーム合計値情報
	/// </summary>
	public class FormsSumData
	{
		/// <summary>
		/// 合計
		/// </summary>
		public decimal? TotalSum
		{
			// The getter can return null only after a caller has set null, because the backing
			// field starts at 0.
			get { return _totalSum; }
			set { _totalSum = value; }
		}
	 
		/// <summary>
		/// 税込合計
		/// </summary>
		public decimal? TotalWithoutTaxSum
		{
			get { return _totalWithoutTaxSum; }
			set { _totalWithoutTaxSum = value; }
		}
	    
        /// <summary>
		/// 消費税合計
		/// </summary>
		public decimal? ConsumptionTaxSum
		{
			get { return _consumptionTaxSum; }
			set { _consumptionTaxSum = value; }
		}

        /// <summary>
        /// 源泉税額合計
        /// </summary>
        public decimal? GensenZeigakuSum
        {
            get { return _gensenZeigakuSum; }
            set { _gensenZeigakuSum = value; }
        }

        #region フィールド

        /// <summary>
        /// 合計プロパティ
        /// </summary>
        private decimal? _totalSum = 0;

		/// <summary>
		/// 税込合計プロパティ
		/// </summary>
		private decimal? _totalWithoutTaxSum = 0;

		/// <summary>
		/// 消費税合計プロパティ
		/// </summary>
		private decimal? _consumptionTaxSum = 0;

        /// <summary>
        /// 源泉税額合計プロパティ
        /// </summary>
        private decimal? _gensenZeigakuSum = 0;

        #endregion
	}
}
