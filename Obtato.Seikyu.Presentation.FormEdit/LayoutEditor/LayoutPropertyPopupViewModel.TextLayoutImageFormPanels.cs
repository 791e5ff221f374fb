/*
 * Fills the layout editor's property popup from the current selection, and also refreshes and
 * checks tables. Each Set method first sets an IsUse flag that says whether its panel applies and
 * returns at once if it does not. For each property it then takes the first item's value and keeps
 * it only if every item matches; otherwise it sets null, so the panel shows a mixed value. The
 * text, layout and image panels read SelectedControls, while the form panel applies only when
 * nothing is selected and reads the pages of ParentContent instead. The table helpers update
 * layouts, sync row and footer counts, and check a footer count against every table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Keys = System.Windows.Forms.Keys;
using Microsoft.Win32;
using Model = Obtato.Seikyu.Model;
using PFTable = Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents.TableViewModel;
using Obtato.Seikyu.BizLogic;
using Obtato.Seikyu.Presentation.FormEdit.Common;
using Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents;
using Obtato.Seikyu.Presentation.Properties;
using Obtato.Seikyu.Presentation.ViewModels;

namespace Obtato.Seikyu.Presentation.FormEdit.LayoutEditor {
	/// <summary>
	/// レイアウトエディタのプロパティポップアップのビューモデル。
	/// </summary>
	public partial class LayoutPropertyPopupViewModel : ChildViewModelBase {


		#region プロパティ

		#region テキスト










		#endregion
		#region レイアウト

		#region 座標










		#endregion
		#endregion
		#region 画像


		#endregion
		#region 伝票













		#endregion

		#endregion

		#region プロパティ設定
		#region テキストスタイル

		private void SetTextPanel() {
			// The Count check matters because All returns true on an empty sequence; it also
			// ensures list[0] exists below.
			this.IsUseTextStyle = this.SelectedControls.Count() > 0
				&& this.SelectedControls.All(c => c is ITextStyle)
				&& this.SelectedControls.OfType<ITextStyle>().All(c => c.IsUseTextStyle);
			if (!this.IsUseTextStyle) return;
			var list = this.SelectedControls.OfType<ITextStyle>().ToList();
			var firstFontFamily = list[0].FontFamily;
			// Font families are compared by Source. Since list[0] is tested first, a null first
			// font family makes All return false before firstFontFamily.Source is read, so the
			// panel gets null.
			if (list.All(c => c.FontFamily != null && c.FontFamily.Source == firstFontFamily.Source))
				this.FontFamily = firstFontFamily;
			else
				this.FontFamily = null;

			var fontSize = list[0].FontSize;
			if (list.All(c => c.FontSize == fontSize))
				this.FontSize = fontSize;
			else
				this.FontSize = null;
			var isBold = list[0].IsBold;
			if (list.All(c => c.IsBold == isBold))
				this.IsBold = isBold;
			else
				this.IsBold = null;
			var isItalic = list[0].IsItalic;
			if (list.All(c => c.IsItalic == isItalic))
				this.IsItalic = isItalic;
			else
				this.IsItalic = null;
			var isUnderline = list[0].IsUnderline;
			if (list.All(c => c.IsUnderline == isUnderline))
				this.IsUnderline = isUnderline;
			else
				this.IsUnderline = null;
			// The property is first set to an out-of-range enum value, so the assignment that
			// follows always differs from the current one, even when it repeats the previous
			// selection's value.
			this.HorizontalAlignment = (Model.HorizontalAlignment)Int32.MinValue;
			var horizontalAlignment = list[0].HorizontalAlignment;
			if (list.All(c => c.HorizontalAlignment == horizontalAlignment))
				this.HorizontalAlignment = horizontalAlignment;
			else
				this.HorizontalAlignment = null;
			this.VerticalAlignment = (Model.VerticalAlignment)Int32.MinValue;
			var verticalAlignment = list[0].VerticalAlignment;
			if (list.All(c => c.VerticalAlignment == verticalAlignment))
				this.VerticalAlignment = verticalAlignment;
			else
				this.VerticalAlignment = null;
			var foreground = list[0].Foreground;
			// Brushes are compared only as SolidColorBrush; `as` turns any other brush type into
			// null before IsBrushEquals sees it.
			if (list.All(c => IsBrushEquals(c.Foreground as SolidColorBrush, foreground as SolidColorBrush)))
				this.Foreground = foreground;
			else
				this.Foreground = null;
			var isUseFontTheme = list[0].IsUseFontTheme;
			if (list.All(c => c.IsUseFontTheme == isUseFontTheme))
				this.IsUseFontTheme = isUseFontTheme;
			else
				this.IsUseFontTheme = null;
		}
		#endregion

		#region レイアウト

		private void SetLayout() {
			this.IsUseLayout = this.SelectedControls.Count() > 0
				&& this.SelectedControls.All(c => c is ILayout)
				&& this.SelectedControls.OfType<ILayout>().All(c => c.IsUseLayout);
			if (!this.IsUseLayout) return;
			var list = this.SelectedControls.OfType<ILayout>().ToList();
			// The coordinate, size and page-only flags are recomputed only when the whole layout
			// panel applies; otherwise they keep their earlier values.
			this.SetCoordinate();
			this.SetHeight();
			this.SetWidth();
			this.SetPageOnly();
		}

		private void SetCoordinate() {
			// Unlike SetLayout, this does not check that every control is ILayout, and relies on
			// being called from SetLayout, where that has already been checked.
			this.IsUseCoordinate = this.SelectedControls.Count() > 0
				&& this.SelectedControls.OfType<ILayout>().All(c => c.IsUseCoordinate);
			if (!this.IsUseCoordinate) return;
			var list = this.SelectedControls.OfType<ILayout>().ToList();
			var x = list[0].X;
			if (list.All(c => c.X == x))
				this.X = x;
			else
				this.X = null;
			var y = list[0].Y;
			if (list.All(c => c.Y == y))
				this.Y = y;
			else
				this.Y = null;
		}
		private void SetHeight() {
			this.IsUseHeight = this.SelectedControls.Count() > 0
				&& this.SelectedControls.OfType<ILayout>().All(c => c.IsUseHeight);
			if (!this.IsUseHeight) return;
			var list = this.SelectedControls.OfType<ILayout>().ToList();
			var height = list[0].Height;
			if (list.All(c => c.Height == height))
				this.Height = height;
			else
				this.Height = null;
		}
		private void SetWidth() {
			this.IsUseWidth = this.SelectedControls.Count() > 0
				&& this.SelectedControls.OfType<ILayout>().All(c => c.IsUseWidth);
			if (!this.IsUseWidth) return;
			var list = this.SelectedControls.OfType<ILayout>().ToList();
			var width = list[0].Width;
			if (list.All(c => c.Width == width))
				this.Width = width;
			else
				this.Width = null;
		}
		private void SetPageOnly() {
			// Page-only options are hidden as soon as any page is a tile page.
			this.IsUsePageOnly = this.SelectedControls.Count() > 0
				&& this.SelectedControls.OfType<ILayout>().All(c => c.IsUsePageOnly)
				&& this.ParentContent.Pages.All(c => !(c is ITile));
			if (!IsUsePageOnly) return;
			var list = this.SelectedControls.OfType<ILayout>().ToList();
			this.IsFirstPageOnly = null;
			var isFirstPageOnly = list[0].IsFirstPageOnly;
			if (list.All(c => c.IsFirstPageOnly == isFirstPageOnly))
				this.IsFirstPageOnly = isFirstPageOnly;
			else
				this.IsFirstPageOnly = null;
			this.IsLastPageOnly = null;
			var isLastPageOnly = list[0].IsLastPageOnly;
			if (list.All(c => c.IsLastPageOnly == isLastPageOnly))
				this.IsLastPageOnly = isLastPageOnly;
			else
				this.IsLastPageOnly = null;
		}
		#endregion

		#region 画像

		private void SetImagePanel() {
			// The image panel checks only the type; there is no per-control IsUse flag as with
			// text and layout.
			this.IsUseImage = this.SelectedControls.Count() > 0
				&& this.SelectedControls.All(c => c is IImage);
			if (!this.IsUseImage) return;
			var list = this.SelectedControls
				.OfType<IImage>().ToList();
			var imageId = list[0].Id;
			if (list.All(c => c.Id == imageId))
				this.ImageId = imageId;
			else
				this.ImageId = null;
		}
		#endregion

		#region 伝票

		private void SetFormPanel() {
			// 用紙のプロパティアイコン押下時は IsUseForm が true で来る。
			// 選択したコントロールは空なので Count が 0
			this.IsUseForm = this.SelectedControls.Count() == 0;
			if (!this.IsUseForm) {
				return;
			}
			var pageList = ParentContent.Pages;
			var layout = this.ParentContent as LayoutViewModel;
			this.IsSupplyForm = layout.IsSupplyForm;
			// Page size and dimensions come from the first page alone, so Pages must hold at least
			// one page.
			this.PageSize = pageList[0].PageSize;
			this.PageHeight = pageList[0].PageHeight;
			this.PageWidth = pageList[0].PageWidth;
			this.SetSection();
			this.SetTile();
		}
		private void SetSection() {
			// All is true for an empty Pages list, in which case list[0] below has nothing to
			// read.
			this.IsUseSection = this.SelectedControls.Count() == 0
				&& this.ParentContent.Pages.All(c => c is IFormSection);
			if (!this.IsUseSection) return;
			var list = this.ParentContent.Pages.OfType<IFormSection>().ToList();
			var layout = this.ParentContent as LayoutViewModel;
			this.IsUseRestPage = layout.IsUseRestPage;
			// The section count is taken from the first page without checking that the other pages
			// agree.
			this.SectionCount = list[0].SectionCount;
		}
		private void SetTile() {
			this.IsUseTile = this.SelectedControls.Count() == 0
				&& this.ParentContent.Pages.All(c => c is ITile);
			if (!this.IsUseTile) return;
			var list = this.ParentContent.Pages.OfType<ITile>().ToList();
			// Margins and the column and row counts are copied from the first tile page only,
			// again with no agreement check.
			this.TopBottomMargin = list[0].TopBottomMargin;
			this.RightLeftMargin = list[0].RightLeftMargin;
			this.ColumnCount = list[0].ColumnCount;
			this.RowCount = list[0].RowCount;
		}
		#endregion
		#endregion
		/// <summary>
		/// 範囲外Valueのメッセージ処理
		/// </summary>
		/// <param name="name"></param>
		/// <param name="min"></param>
		/// <param name="max"></param>
		/// <returns></returns>
		private string GetRangeErrorMessage(string name, string min, string max) {
			// The field name, minimum and maximum fill the resource message's three placeholders
			// in that order.
			return string.Format(Resources.Message004_M027, name, min, max);
		}
		/// <summary>
		/// 選択中の帳票にある全ての表のレイアウトを更新します。
		/// </summary>
		private void UpdateTableLayoutInPage() {
			// Passes false, so tables are laid out again without fetching their data anew.
			this.UpdateTableLayoutInPage(false);
		}
		/// <summary>
		/// 選択中の帳票にある全ての表のレイアウトを更新します。
		/// </summary>
		/// <param name="refreshLayout">データを再取得するかどうか。</param>
		private void UpdateTableLayoutInPage(bool refreshLayout) {
			var layout = this.ParentContent as LayoutViewModel;
			if (layout == null) return;
			// Only the current page's tables are updated, and the popup's isExpand field is passed
			// through to each one.
			foreach (var table in layout.CurrentPage.Controls.OfType<PFTable>())
			{
				table.UpdateLayout(refreshLayout, this.isExpand);
			}
		}
		/// <summary>
		/// 選択中の伝票にある全ての表のレイアウトを更新します。
		/// </summary>
		private void UpdateTableLayoutInForm() {
			var layout = this.ParentContent as LayoutViewModel;
			if (layout == null) return;
			// Covers every table on every page of the form, always with a refresh.
			foreach (var table in layout.GetChildControls().OfType<PFTable>())
			{
				table.UpdateLayout(true);
			}
		}

		/// <summary>
		/// 選択中のテーブルの明細行数を元に明細の行数を設定します。
		/// </summary>
		private void SyncTableItemRowCount() {
			foreach (var selectedControl in this.SelectedControls) {
				// A selected cell resolves to its owning table, and a selected table to itself;
				// other controls leave table null and are skipped. When several cells of one table
				// are selected, that table is synced once per cell.
				PFTable table = null;
				// テーブルのセル
				if (selectedControl is TableContentViewModel)
				{
					table = ((TableContentViewModel)selectedControl).Table;
				}
				// テーブル
				if (selectedControl is PFTable) {
					table = (PFTable)selectedControl;
				}
				if (table != null)
				{
					table.SyncItemRowCount();
				}
			}
		}
		/// <summary>
		/// 表のフッター行数を表の行数と同期させます。
		/// </summary>
		private void SyncTableItemFooterRow()
		{
			foreach (var selectedControl in this.SelectedControls)
			{
				PFTable table = null;
				// テーブルのセル
				if (selectedControl is TableContentViewModel)
				{
					table = ((TableContentViewModel)selectedControl).Table;
				}
				// テーブル
				if (selectedControl is PFTable)
				{
					table = (PFTable)selectedControl;
				}
				if (table != null)
				{
					table.SyncItemFooterRow();
					// The break stops after the first table found, so only one table's footer is
					// synced even when several are selected.
					break;
				}
			}
		}
		/// <summary>
		/// 指定されたフッター行数を設定できるかどうかを返します。
		/// </summary>
		/// <param name="count">確認するフッター行数</param>
		/// <returns>フッター行数を設定できるかどうか</returns>
		public bool CanChangeItemFooterCount(int count)
		{
			// Every table must allow the count. For example, a table with RowCount 3 accepts 0 to
			// 2 and rejects 3. With no tables in the form, the result is true.
			foreach (var table in this.ParentContent.GetChildControls().OfType<PFTable>())
			{
				if (count >= table.TableLayout.RowCount)
				{
					return false;
				}
			}
			return true;
		}

	}
}
