/*
 * A data grid whose sort order is driven by the ListFormOrder dependency property. A change of
 * that property and initialization both call SortExecute. SortExecute replaces the sorted fields
 * of the first field layout with a descending sort on a month field and, for two of the orders,
 * adds an ascending DateUpdated tie-breaker. The call in OnInitialized covers the default value
 * MonthInserted, for which the property-changed callback does not fire.
 */
using System.ComponentModel;
using Infragistics.Windows.DataPresenter;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.PresentationCore.Controls;
using System;

namespace Obtato.Seikyu.Presentation.FormList.DetailList
{
    /// <summary>
    /// 帳票一覧グリッドコントロールクラス
    /// </summary>
    public class FormListDataGrid : ElvevioDataGrid
    {
        /// <summary>
        /// 一覧並び順を表す依存プロパティ
        /// </summary>
        public static readonly System.Windows.DependencyProperty ListFormOrderProperty =
            System.Windows.DependencyProperty.Register("ListFormOrder",
                                                typeof(FormOrder),
                                                typeof(FormListDataGrid),
                                                new System.Windows.UIPropertyMetadata(FormOrder.MonthInserted, OnListFormOrderChanged));

        /// <summary>
        /// 並び順プロパティ
        /// </summary>
        public FormOrder ListFormOrder
        {
            get
            {
                return (FormOrder)this.GetValue(ListFormOrderProperty);
            }
            set
            {
                this.SetValue(ListFormOrderProperty, value);
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public FormListDataGrid()
        {
        }

        /// <summary>
        /// 初期化時に実施するイベントハンドラ
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // Applies the current order, including the default MonthInserted, which never reaches
            // OnListFormOrderChanged unless the value is changed.
            SortExecute(this, this.ListFormOrder);
        }

        /// <summary>
        /// 並び順プロパティ変更時イベントハンドラ
        /// </summary>
        /// <param name="d">イベント発生元オブジェクト</param>
        /// <param name="e">イベント発生時の情報</param>
        private static void OnListFormOrderChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            FormListDataGrid grid = d as FormListDataGrid;
            FormOrder formOrder = (FormOrder)e.NewValue;
            SortExecute(grid, formOrder);
        }

        /// <summary>
        /// 並び替え実行処理
        /// </summary>
        /// <param name="grid">グリッド</param>
        /// <param name="formOrder">一覧並び順種別</param>
        private static void SortExecute(FormListDataGrid grid, FormOrder formOrder)
        {
            FieldSortDescription desc = new FieldSortDescription();
            FieldSortDescription descBase = new FieldSortDescription();

            //降順
            desc.Direction = ListSortDirection.Descending;
            // The second description breaks ties in ascending order, so for FormDate, rows with
            // the same FormMonth list the oldest DateUpdated first.
            descBase.Direction = ListSortDirection.Ascending;

            switch (formOrder)
            {
                case FormOrder.FormDate:
                    //作成日
                    desc.FieldName = "FormMonth";
                    descBase.FieldName = "DateUpdated";
                    break;
                case FormOrder.DateUpdated:
                    //更新日
                    desc.FieldName = "MonthUpdated";
                    // No tie-breaker field is set here, so descBase stays unused for this order.
                    break;
                case FormOrder.MonthInserted:
                    // 挿入日
                    desc.FieldName = "MonthCreated";
                    descBase.FieldName = "DateUpdated";
                    break;
                default:
                    // Any other value returns before the grid is touched, leaving the previous
                    // sort in place.
                    return;
            }
            // Only the first field layout is re-sorted, so the grid needs at least one layout by
            // now; clearing first keeps earlier orders from piling up.
            grid.FieldLayouts[0].SortedFields.Clear();
            grid.FieldLayouts[0].SortedFields.Add(desc);
            if (formOrder == FormOrder.FormDate || formOrder == FormOrder.MonthInserted)
            {
                grid.FieldLayouts[0].SortedFields.Add(descBase);
            }
        }
    }
}
