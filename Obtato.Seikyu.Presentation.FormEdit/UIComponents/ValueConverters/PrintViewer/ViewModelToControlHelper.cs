/*
 * Builds the WPF elements that show a form layout control view model in the print viewer: an outer
 * Border, a RichBorder frame, an AdjustText label and, for data editing, a Grid that swaps a
 * display label for an input control. Text is either computed once from the view model (GetValue
 * and the Create...Text methods) or bound through Bindings and MultiBindings whose value path
 * comes from GetTextBindingPath, with SetDisplayText choosing per LayoutControlType.
 * AddVisibleFormatStyle adds a DataTrigger to a Style so a control hides, or turns transparent in
 * table cells, when its form-level visibility flag is false. Converters are shared static
 * instances, and the Unloaded handlers detach the events and bindings this helper attached.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Presentation.FormEdit.Common;
using Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents;
using Obtato.Seikyu.Presentation.FormEdit.DataEditor;
using Obtato.Seikyu.Presentation.FormEdit.Helpers;
using Obtato.Seikyu.PresentationCore.Controls;
using LayoutControlType = Obtato.Seikyu.Model.LayoutControlType;

namespace Obtato.Seikyu.Presentation.FormEdit.UIComponents.ValueConverters.PrintViewer
{
	public class ViewModelToControlHelper
	{
        /// <summary>
        /// Resolved once from the Unity container singleton when the type is first used, and shared
        /// by all instances.
        /// </summary>
        private static readonly Slf.ILogger _logger = Unity.UnityContainerExtensions.Resolve<Slf.ILogger>(
            BizLogic.DI.UnitySingleton.Instance.Container);

        //定数
        private static readonly NumFormatWithTaxCountingToDisplayTextConverter _numFormatWithTaxCountinToDisplayTextConverter = new NumFormatWithTaxCountingToDisplayTextConverter();
        /// <summary>
        /// Shared converter instances reused by every binding this helper creates; this one backs
        /// CreateNumTextBinding, and the one above backs the tax-counting variant.
        /// </summary>
        private static readonly NumFormatToDisplayTextConverter _numFormatToDisplayTextConverter = new NumFormatToDisplayTextConverter();
        /// <summary>
        /// Horizontal padding of 5 on the left and right, with none on top or bottom, given to
        /// every AdjustText.
        /// </summary>
        private static readonly Thickness _adjustTextMargin = new Thickness(5d, 0d, 5d, 0d);
        /// <summary>
        /// Converter for the TwoWay DisplayString binding made in CreateDisplayTextBinding.
        /// </summary>
        private static readonly DisplayStringToDisplayTextConverter _displayStringToDisplayTextConverter = new DisplayStringToDisplayTextConverter();

        //明細除外文字列
        private const string ExcludedDetailedString = "請求時に合算";

        //サプライフォームかどうか
        public bool IsSupplyForm(LayoutControlViewModel control)
        {
            // A missing control counts as not a supply form rather than throwing.
            if (control == null)
                return false;

            return control.IsSupplyForm;
        }

		//源泉徴収対象表示形式の判定
		public bool IsVisibleGensenZeigakuTypeStyle(FormItemViewModel item)
		{
			// Only IData items carry HideIfGensenEmpty; any other item, or one whose flag is off,
			// stays visible.
			var data = item as IData;
			if (data == null || data.HideIfGensenEmpty == false)
				return true;

			// With the flag on, the item is shown unless the parent FormViewModel's
			// GensenZeigakuType is Non.
			var parent = item.ParentContent as FormViewModel;
			return parent.GensenZeigakuType.Value != GensenZeigakuType.Non;
		}

		//ページ限定表示形式の判定
		public bool IsVisiblePageOnlyStyle(FormItemViewModel item)
		{
			// Items with neither page flag are visible on every page.
			if (item.IsFirstPageOnly == false &&
				item.IsLastPageOnly == false)
				return true;

			PageViewModel itemParent;
			// A control inside a table cell has the cell as Parent, so its page is found through
			// cell, table and the table's parent; other controls sit directly on a page.
			if (IsInTableCell(item))
				itemParent = ((TableContentViewModel)item.Parent).Table.Parent as PageViewModel;
			else
				itemParent = item.Parent as PageViewModel;


			// IsFirstPageOnly is checked first and wins when both flags are set. For example, with
			// PageCount 3 a last-page-only item is visible only when PageIndex is 2.
			if (item.IsFirstPageOnly)
				return itemParent.PageIndex == 0;

			if (item.IsLastPageOnly)
				return itemParent.PageIndex == (item.ParentContent.PageCount - 1);


			return true;
		}

		/// <summary>
		/// 枠線を使用しているかどうか
		/// </summary>
		/// <returns></returns>
		public bool IsUseBorder(IBoxBorder boxBorder)
		{
			// No box-border data at all means no border is drawn.
			if (boxBorder == null || boxBorder.BoxBorder == null) return false;

			// A line counts as drawn only when it exists, its LineType is not No and its brush is
			// not fully transparent; an opacity of 0 counts as no line.
			Func<LineArgsViewModel, bool> LineStyleAndOpacityEnable = (LineArgsViewModel l) =>
			{
				if (l == null) return false;
				if (l.LineType == LineType.No) return false;
				if (l.LineBrush.Opacity == 0d) return false;
				return true;
			};

			// Returns true at the first drawn line among the four sides, four corners and the
			// vertical line; false only when all nine are undrawn.
			if (LineStyleAndOpacityEnable(boxBorder.BoxBorder.LeftLineArgs)) return true;
			if (LineStyleAndOpacityEnable(boxBorder.BoxBorder.RightLineArgs)) return true;
			if (LineStyleAndOpacityEnable(boxBorder.BoxBorder.TopLineArgs)) return true;
			if (LineStyleAndOpacityEnable(boxBorder.BoxBorder.ButtomLineArgs)) return true;
			if (LineStyleAndOpacityEnable(boxBorder.BoxBorder.TopLeftCornerLineArgs)) return true;
			if (LineStyleAndOpacityEnable(boxBorder.BoxBorder.TopRightCornerLineArgs)) return true;
			if (LineStyleAndOpacityEnable(boxBorder.BoxBorder.ButtomRightCornerLineArgs)) return true;
			if (LineStyleAndOpacityEnable(boxBorder.BoxBorder.ButtomLeftCornerLineArgs)) return true;
			if (LineStyleAndOpacityEnable(boxBorder.BoxBorder.VerticalLineArgs)) return true;

			return false;
		}

		/// <summary>
		/// 左詰パネルに属しているかどうか
		/// </summary>
		public bool IsInLeftAlignPanel(FormChildViewModel viewModel)
		{
			if (viewModel == null)
				return false;

			// Only the direct parent is checked, so a control nested deeper under a left-align
			// panel returns false.
			return viewModel.Parent is LeftAlignPanelViewModel;
		}

		/// <summary>
		/// 表形式に属しているかどうか
		/// </summary>
		public bool IsInTableCell(FormChildViewModel viewModel)
		{
			if (viewModel == null)
				return false;

			// Direct parent only; table-cell controls get a row-derived height in CreateAdjustText
			// and are made transparent instead of collapsed in AddVisibleFormatStyle.
			return viewModel.Parent is TableCellViewModel;
		}

		/// <summary>
		/// 見出しかどうか
		/// </summary>
		/// <param name="viewModel"></param>
		/// <returns></returns>
		public bool IsLabel(LayoutControlViewModel viewModel)
		{
			if (viewModel == null)
				return false;

			// Delegates the type check to LayoutControlTypeHelper.
			return LayoutControlTypeHelper.IsLabel(viewModel.LayoutControlType);
		}

		/// <summary>
		/// ValueConverterで使用できるコントロールの値を取得する
		/// </summary>
		/// <returns></returns>
		public object GetValue(object dataContext)
		{
			// このメソッドでGetValueが取得できないレイアウトを除外
			LayoutControlViewModel layout = dataContext as LayoutControlViewModel;
			// Non-layout contexts return null, and so do layouts that match none of the cases or
			// interfaces below.
			if (layout == null)
				return null;

			//商品情報取得用メソッド
			Func<FormItemRowDataViewModel> getRowInfo = () =>
			{
				// Assumes the control sits in a TableCellViewModel whose Row is a
				// TableItemRowViewModel; only the detail cases below invoke it, so other controls
				// never walk this path.
				TableCellViewModel parent = layout.Parent as TableCellViewModel;
				TableItemRowViewModel row = parent.Row as TableItemRowViewModel;
				return row.Data as FormItemRowDataViewModel;
			};

			switch (layout.LayoutControlType)
			{
				case LayoutControlType.ProductCode:
					return getRowInfo().ProductCode;
				case LayoutControlType.ProductName:
					return getRowInfo().ProductName;
				case LayoutControlType.DetailUnit:
					return getRowInfo().Unit;
				case LayoutControlType.DetailRemarks:
					return getRowInfo().Note;
				case LayoutControlType.DetailTaxKbnString:
					return getRowInfo().TaxTypeString;
				case LayoutControlType.DetailNo:
					// The row number and date live on the detailed row subtype, so the row is cast
					// to FormDetailedItemRowDataViewModel for these two cases.
					var tempRow = getRowInfo() as FormDetailedItemRowDataViewModel;
					return tempRow.FormNo;
				case LayoutControlType.DetailPrice:
					return getRowInfo().Each;
				case LayoutControlType.DetailQuantity:
					return getRowInfo().Quantity;
				case LayoutControlType.DetailFee:
					return getRowInfo().Price;
				case LayoutControlType.DetailDate:
					var tempRow2 = getRowInfo() as FormDetailedItemRowDataViewModel;
					return tempRow2.FormDate;

                ////文字列の場合
                case LayoutControlType.NoticeLetter:
				// These two types return DisplayString rather than Data.Value, matching the path
				// GetTextBindingPath gives them.
				case LayoutControlType.Purpose:
					var iData2 = dataContext as IData;
					return iData2.DisplayString;

				default:
					// IStringFormat型で取得できない型を除外
					//文字列 
					var stringFormat = dataContext as IStringFormat;
					// Interfaces are tried in the order string, number, date, and the first match
					// wins; the boxed Value is returned, which callers cast to string, decimal? or
					// DateTime?.
					if (stringFormat != null) return stringFormat.Data.Value;

					//数値
					var numFormat = dataContext as INumFormat;
					if (numFormat != null)
						return numFormat.Data.Value;

					//日付
					var dateFormat = dataContext as IDateFormat;
					if (dateFormat != null)
						return dateFormat.Data.Value;
					// A control implementing none of the three interfaces falls through to null.
					break;
			}
			return null;
		}

		/// <summary>
		/// 外円形枠を作成する
		/// </summary>
		/// <returns></returns>
		public Border CreateOuterBorder(object dataContext)
		{
			// The outer border gets only the visibility trigger; it has no size, brush or line
			// settings of its own.
			Style style = new Style(typeof(Border));

			Border result = new Border();
			result.DataContext = dataContext;

			//表示形式スタイルの追加
			AddVisibleFormatStyle(style, result.DataContext);
			// The Style is assigned after its trigger is added, because WPF seals a Style once it
			// is in use and a sealed Style cannot take new triggers.
			result.Style = style;

			return result;
		}

		/// <summary>
		/// 枠コントロールを作成する
		/// </summary>
		/// <returns></returns>
		public RichBorder CreateRichBorder(object dataContext)
		{
			Style border_style = new Style(typeof(RichBorder));

			RichBorder result = new RichBorder();
			result.DataContext = dataContext;
			// The frame takes no keyboard focus or tab stop, so focus goes to the controls inside
			// it.
			result.Focusable = false;
			result.IsTabStop = false;
			result.ContentFitting = AdjustMode.Shrink;
			result.Background = Brushes.Transparent;

			var layout = dataContext as ILayout;
			if (layout != null)
			{
				// Size comes from ILayout; without it the RichBorder sizes to its content.
				result.Height = layout.Height;
				result.Width = layout.Width;
			}

			var boxBorder = dataContext as IBoxBorder;
			if (boxBorder != null)
			{
				// Brushes and line types are assigned once rather than bound, so replacing a
				// LineArgs brush or type later does not update this RichBorder.
				BoxBorderArgsViewModel args = boxBorder.BoxBorder;

				result.LeftLineBrush = args.LeftLineArgs.LineBrush;
				result.TopLineBrush = args.TopLineArgs.LineBrush;
				result.RightLineBrush = args.RightLineArgs.LineBrush;
				result.BottomLineBrush = args.ButtomLineArgs.LineBrush;
				result.TopLeftCornerBrush = args.TopLeftCornerLineArgs.LineBrush;
				result.TopRightCornerBrush = args.TopRightCornerLineArgs.LineBrush;
				result.BottomRightCornerBrush = args.ButtomRightCornerLineArgs.LineBrush;
				result.BottomLeftCornerBrush = args.ButtomLeftCornerLineArgs.LineBrush;

				result.LeftLineStyle = args.LeftLineArgs.LineType;
				result.TopLineStyle = args.TopLineArgs.LineType;
				result.RightLineStyle = args.RightLineArgs.LineType;
				result.BottomLineStyle = args.ButtomLineArgs.LineType;
				result.TopLeftCornerStyle = args.TopLeftCornerLineArgs.LineType;
				result.TopRightCornerStyle = args.TopRightCornerLineArgs.LineType;
				result.BottomRightCornerStyle = args.ButtomRightCornerLineArgs.LineType;
				result.BottomLeftCornerStyle = args.ButtomLeftCornerLineArgs.LineType;
			}

			return result;
		}

		/// <summary>
		/// AdjustTextを生成する
		/// </summary>
		/// <returns></returns>
		public AdjustText CreateAdjustText(object dataContext)
		{
			// The Style has no TargetType; its setters name AdjustText and UIElement properties
			// directly.
			Style style = new Style();

			AdjustText result = new AdjustText();
			result.DataContext = dataContext;

			result.IsTabStop = false;
			result.Focusable = false;
			result.TextMargin = _adjustTextMargin;

			//レイアウトの設定
			var layout = dataContext as ILayout;
			// Fixed layout size is used only outside table cells; table cells get their height
			// from the row further down.
			if (layout != null && !IsInTableCell(dataContext as FormChildViewModel))
			{
				result.Height = layout.Height;
				result.Width = layout.Width;
			}

			//左詰パネルに属しているかどうか
			if (IsInLeftAlignPanel(dataContext as FormChildViewModel))
			{
				// NaN lets the height follow the text inside a left-align panel, while the layout
				// width is kept.
				result.Height = double.NaN;
			}

			//商品明細表に属しているかどうか
			if (IsInTableCell(dataContext as FormChildViewModel))
			{
				TableCellViewModel cell = (dataContext as FormChildViewModel).Parent as TableCellViewModel;
				// The row height is split evenly among its sections. For example, RowHeight 40
				// with SectionCount 2 gives each cell text a height of 20.
				double h = (cell.Row.TableRowLayout.RowHeight / cell.Row.TableRowLayout.SectionCount);
				result.Height = h;
			}

			//背景情報の設定
			var background = dataContext as IBackground;
			if (background != null)
			{
				// The background is passed as DrawingBackground, not as the control's Background.
				result.DrawingBackground = background.Background;
			}

			//テキストスタイルの設定
			var textStyler = dataContext as ITextStyle;
			if (textStyler != null)
			{
				result.FontSize = textStyler.FontSize;
				result.FontFamily = textStyler.FontFamily;
				result.Foreground = textStyler.Foreground;
				// The two booleans map to WPF weights and styles, Bold or Normal and Italic or
				// Normal.
				result.FontWeight = textStyler.IsBold ? FontWeights.Bold : FontWeights.Normal;
				result.FontStyle = textStyler.IsItalic ? FontStyles.Italic : FontStyles.Normal;
				result.IsUnderLine = textStyler.IsUnderline;
				result.TextVerticalAlignment = textStyler.VerticalAlignment;
				result.TextHorizontalAlignment = textStyler.HorizontalAlignment;
			}

			//テキストバインディング
			SetDisplayText(result);

			//表示形式スタイルの追加
			if (IsInTableCell(dataContext as FormChildViewModel))
			{
				// Table cells are not collapsed; a false visibility flag turns the text
				// transparent instead, so the cell keeps its row slot. The text is also cleared
				// here when a form item fails either display-setting check, and that check runs
				// after SetDisplayText, so clearing overwrites any literal value already assigned.
				AddVisibleFormatStyle(style, result.DataContext);
				if (dataContext is FormItemViewModel formItem &&
					(!IsVisibleGensenZeigakuTypeStyle(formItem) ||
					!IsVisiblePageOnlyStyle(formItem))
					)
				{
					//テキストをクリア
					result.Text = string.Empty;
				}
			}
			// The Style is assigned even when it is empty; outside table cells AdjustText gets no
			// visibility trigger from this method.
			result.Style = style;

			return result;
		}

		//AdjastTextのテキストにバインド
		private void SetDisplayText(AdjustText adjustText)
		{
			//ビューモデルのレイアウトユーザーコントロールではない場合は処理しない
			LayoutControlViewModel viewModel = adjustText.DataContext as LayoutControlViewModel;
			// A data context that is not a layout control leaves the text unset.
			if (viewModel == null) return;

			// Each case either sets Text once, a snapshot taken when the control is built, or sets
			// a Binding that follows later view model changes; types not listed leave the text
			// empty.
			switch (viewModel.LayoutControlType)
			{
				/*
				 * 静的テキスト
				 */
				case LayoutControlType.None:

				case LayoutControlType.ProductCode:
				case LayoutControlType.ProductName:
				case LayoutControlType.DetailUnit:
				case LayoutControlType.DetailRemarks:
				case LayoutControlType.Label:
				case LayoutControlType.address1:
				case LayoutControlType.address2:
				case LayoutControlType.address3:
				case LayoutControlType.address4:
				case LayoutControlType.address5:
				case LayoutControlType.address6:
				case LayoutControlType.mailingHouseLayout1:
				case LayoutControlType.mailingHouseLayout2:
				case LayoutControlType.mailingHouseLayout3:
				case LayoutControlType.mailingHouseLayout4:
				case LayoutControlType.mailingHouseLayout5:
				case LayoutControlType.mailingHouseLayout6:
				case LayoutControlType.mailingHouseLayout7:
				case LayoutControlType.mailingHouseLayout8:
				case LayoutControlType.mailingHouseLayout9:
				case LayoutControlType.mailingHouseLayout10:
				case LayoutControlType.partner:
				case LayoutControlType.CustomerCode:
				case LayoutControlType.CustomerPostCode:
				case LayoutControlType.CustomerAddress1:
				case LayoutControlType.CustomerAddress2:
				case LayoutControlType.customerAddress3:
				case LayoutControlType.CustomerTel:
				case LayoutControlType.CustomerFax:
				case LayoutControlType.CustomerSalesPersonTitle:
				case LayoutControlType.CustomerSalesPersonDept:
				case LayoutControlType.CustomerName:
				case LayoutControlType.CustomerSalesPersonHonor:
				case LayoutControlType.totalConsumptionTax10:
				case LayoutControlType.detailTotalWithoutTax8:
				case LayoutControlType.detailTotalWithoutTax10:
				case LayoutControlType.detailTotalConsumptionTax8:
				case LayoutControlType.detailTotalConsumptionTax10:
					// Plain-text types go through CreateStringText, which uses prefix and suffix
					// when the view model has a string format.
					adjustText.Text = CreateStringText(adjustText.DataContext);
					break;

				case LayoutControlType.DetailNo:
				case LayoutControlType.No:
					// Slip numbers, both in detail rows and in the header, share the zero-padded
					// formatting.
					adjustText.Text = CreateFormNoText(adjustText.DataContext);
					break;

				/*
				 * 文字列指定可能なテキスト
				 */
				case LayoutControlType.NoticeLetter:
				case LayoutControlType.Purpose:
				case LayoutControlType.DetailTaxKbnString:
				case LayoutControlType.formType:
				case LayoutControlType.others:
                    // These types bind to DisplayString TwoWay, so edits reach the view model
                    // through the converter.
                    adjustText.SetBinding(AdjustText.TextProperty, CreateDisplayTextBinding(adjustText.DataContext));
                    break;

				/*
				 * 数値テキスト
				 */
				case LayoutControlType.saleWithoutTax:
				case LayoutControlType.DetailQuantity:
				case LayoutControlType.DetailPrice:
				case LayoutControlType.DetailFee:
				case LayoutControlType.AfterTaxFee:
				case LayoutControlType.PreviousSeikyuFee:
				case LayoutControlType.ReceiptConsumptionTax:
				case LayoutControlType.ReceiptFee:
				case LayoutControlType.recieptAmountSub:
				case LayoutControlType.totalSaleWithoutTax8:
				case LayoutControlType.totalSaleWithoutTax10:
				case LayoutControlType.totalConsumptionTax8:
					// Numeric snapshot via CreateNumText; these controls do not refresh when the
					// value changes afterwards.
					adjustText.Text = CreateNumText(adjustText.DataContext);
					break;
				//単純なテキストバインド
				case LayoutControlType.Discount:
					// Discount is bound rather than snapshotted, so its text follows the value,
					// comma, prefix, suffix and negate settings.
					adjustText.SetBinding(AdjustText.TextProperty, CreateNumTextBinding(adjustText.DataContext));
					break;
				case LayoutControlType.ConsumptionTax:
				case LayoutControlType.SumAmountNum:
					// These two also bind the form's tax-counting setting, so the converter can
					// re-evaluate when it changes.
					adjustText.SetBinding(AdjustText.TextProperty, CreateNumTextBindingWithTaxCounting(adjustText.DataContext));
					break;

				case LayoutControlType.Date:
				case LayoutControlType.DetailDate:
				case LayoutControlType.recieptDate:
					// Date types are formatted once with the founder's era and the control's
					// format string.
					adjustText.Text = CreateDateText(adjustText.DataContext);
					break;

				case LayoutControlType.PageNumberLabel:
					// Page numbers are computed once from the page position and the parent
					// content's page count.
					adjustText.Text = CreatePageNumText(adjustText.DataContext);
					break;
			}
		}

		//文字列の生成
		private string CreateStringText(object dataContext)
		{
			var data = dataContext as IStringFormat;
			// 書式 (前後の文字) を持たない見出し (固定の文字、データの文字のラベル) は表示用の文字列をそのまま使う
			if (data == null)
			{
				var iData = dataContext as IData;
				// Labels without a string format show their DisplayString as is, or an empty
				// string when they are not IData.
				return iData == null ? string.Empty : iData.DisplayString;
			}
            // For IStringFormat controls GetValue returns Data.Value, or a detail-row field for
            // detail types, and FormatHelper adds the prefix and suffix.
            var value = (string)GetValue(dataContext);

            return FormatHelper.StringFormatToDisplayString(value, data.StringPrefix, data.StringSuffix);
		}

		//伝票番号の文字列の生成
		private string CreateFormNoText(object dataContext)
		{
			var data = dataContext as IStringFormat;
			// Convert.ToString turns a null value into an empty string, which leads to empty text
			// below.
			var value = Convert.ToString(GetValue(dataContext));
			string text;

			// A null prefix or suffix is treated as an empty string.
			var prefix = data.StringPrefix ?? "";
			var suffix = data.StringSuffix ?? "";

			// A non-empty number is zero-padded to eight digits. For example, value "123" with
			// prefix "No." gives "No.00000123"; numbers longer than eight digits print in full.
			if (string.IsNullOrEmpty(value))
				text = string.Empty;
			else
				text = prefix + string.Format("{0:00000000}", int.Parse(value.ToString())) + suffix;

			return text;
		}

		//数値の文字列生成
		private string CreateNumText(object dataContext)
		{
			var data = dataContext as INumFormat;
			// For numeric controls GetValue returns a boxed decimal or null, read here as
			// decimal?.
			var value = (decimal?)GetValue(dataContext);
			var item = dataContext as LayoutControlViewModel;

			// Values with ten or more integer digits are replaced by nine asterisks. For example,
			// totalSaleWithoutTax10 at 1,000,000,000 shows "*********", and 999,999,999 passes
			// through; a null value fails both comparisons and continues.
			if (item.LayoutControlType == LayoutControlType.Discount || item.LayoutControlType == LayoutControlType.totalSaleWithoutTax10)
			{
                //桁数オーバー
				if (value >= 1000000000 || value <= -1000000000)
					return "*********";
			}
			// When the parent form's TaxCounting is DontAlwaysFractionCalculate, the fixed
			// ExcludedDetailedString is shown instead of a number.
			if (item.LayoutControlType == LayoutControlType.ConsumptionTax || item.LayoutControlType == LayoutControlType.SumAmountNum)
			{
				var form = item.ParentContent as FormViewModel;
				if (form != null && form.TaxCounting.Value == TaxCounting.DontAlwaysFractionCalculate)
					return ExcludedDetailedString;
			}

			// Comma grouping, prefix, suffix and negate style come from the control's INumFormat
			// settings.
			return FormatHelper.NumFormatToDisplayString(value, data.IsDisplayComma, data.NumberPrefix, data.NumberSuffix, data.NumberNegate);
		}


		//数値テキストのテキストバインディング
		private BindingBase CreateNumTextBinding(object dataContext)
		{
			// Five bindings are added in a fixed order: value, comma flag, prefix, suffix and
			// negate. The converter receives the values in that order, and the control type
			// arrives as ConverterParameter.
			Binding valueBinding = new Binding();
			valueBinding.Source = dataContext;
			valueBinding.Mode = BindingMode.OneWay;
			// The value path comes from GetTextBindingPath; for Discount this is "Data.Value".
			valueBinding.Path = new PropertyPath(GetTextBindingPath(dataContext));

			Binding isDisplayCommaValueBinding = new Binding();
			isDisplayCommaValueBinding.Source = dataContext;
			isDisplayCommaValueBinding.Mode = BindingMode.OneWay;
			isDisplayCommaValueBinding.Path = new PropertyPath("IsDisplayComma"); //変換フォーマットに指定なし

			Binding prefixValueBinding = new Binding();
			prefixValueBinding.Source = dataContext;
			prefixValueBinding.Mode = BindingMode.OneWay;
			prefixValueBinding.Path = new PropertyPath("NumberPrefix"); //変換フォーマットに指定なし

			Binding suffixValueBinding = new Binding();
			suffixValueBinding.Source = dataContext;
			suffixValueBinding.Mode = BindingMode.OneWay;
			suffixValueBinding.Path = new PropertyPath("NumberSuffix"); //変換フォーマットに指定なし

			Binding negateValueBinding = new Binding();
			negateValueBinding.Source = dataContext;
			negateValueBinding.Mode = BindingMode.OneWay;
			negateValueBinding.Path = new PropertyPath("NumberNegate"); //変換フォーマットに指定なし

			MultiBinding result = new MultiBinding();
			result.Converter = _numFormatToDisplayTextConverter;
			// Hard cast: this method is called only from SetDisplayText, which has already
			// confirmed a LayoutControlViewModel.
			result.ConverterParameter = ((LayoutControlViewModel)dataContext).LayoutControlType;
			result.Bindings.Add(valueBinding);
			result.Bindings.Add(isDisplayCommaValueBinding);
			result.Bindings.Add(prefixValueBinding);
			result.Bindings.Add(suffixValueBinding);
			result.Bindings.Add(negateValueBinding);
			return result;
		}


		//数値テキストのテキストバインディング（税計算方針を参照）
		private BindingBase CreateNumTextBindingWithTaxCounting(object dataContext)
		{

			// Same five bindings in the same order as CreateNumTextBinding, with the tax-counting
			// binding added last as the sixth value.
			Binding valueBinding = new Binding();
			valueBinding.Source = dataContext;
			valueBinding.Mode = BindingMode.OneWay;
			valueBinding.Path = new PropertyPath(GetTextBindingPath(dataContext));

			Binding isDisplayCommaValueBinding = new Binding();
			isDisplayCommaValueBinding.Source = dataContext;
			isDisplayCommaValueBinding.Mode = BindingMode.OneWay;
			isDisplayCommaValueBinding.Path = new PropertyPath("IsDisplayComma"); //変換フォーマットに指定なし

			Binding prefixValueBinding = new Binding();
			prefixValueBinding.Source = dataContext;
			prefixValueBinding.Mode = BindingMode.OneWay;
			prefixValueBinding.Path = new PropertyPath("NumberPrefix"); //変換フォーマットに指定なし

			Binding suffixValueBinding = new Binding();
			suffixValueBinding.Source = dataContext;
			suffixValueBinding.Mode = BindingMode.OneWay;
			suffixValueBinding.Path = new PropertyPath("NumberSuffix"); //変換フォーマットに指定なし

			Binding negateValueBinding = new Binding();
			negateValueBinding.Source = dataContext;
			negateValueBinding.Mode = BindingMode.OneWay;
			negateValueBinding.Path = new PropertyPath("NumberNegate"); //変換フォーマットに指定なし

			MultiBinding result = new MultiBinding();
			result.Converter = _numFormatWithTaxCountinToDisplayTextConverter;
			result.ConverterParameter = ((LayoutControlViewModel)dataContext).LayoutControlType;
			result.Bindings.Add(valueBinding);
			result.Bindings.Add(isDisplayCommaValueBinding);
			result.Bindings.Add(prefixValueBinding);
			result.Bindings.Add(suffixValueBinding);
			result.Bindings.Add(negateValueBinding);

			Binding taxCountingBinding = new Binding();
			taxCountingBinding.Source = dataContext;
			taxCountingBinding.Mode = BindingMode.OneWay;
			// Binds through ParentContent to TaxCounting.Value, so the text refreshes when the
			// form's tax-counting setting changes.
			taxCountingBinding.Path = new PropertyPath("ParentContent.TaxCounting.Value");
			result.Bindings.Add(taxCountingBinding);

			return result;
		}

		/// <summary>
		/// レイアウトコントロールのViewModelから値を取得する場所を記載します。
		/// 静的文字列してのバインドや生成に利用されます。
		/// </summary>
		/// <param name="dataContext"></param>
		/// <returns></returns>
		public string GetTextBindingPath(object dataContext)
		{
			// Non-layout contexts get a null path.
			LayoutControlViewModel viewModel = dataContext as LayoutControlViewModel;
			if (viewModel == null)
				return null;


			switch (viewModel.LayoutControlType)
			{
				// Detail paths walk cell, row and row data, the same route getRowInfo takes in
				// GetValue; the two switches must stay in step.
				case LayoutControlType.ProductCode:
					return "Parent.Row.Data.ProductCode";
				case LayoutControlType.ProductName:
					return "Parent.Row.Data.ProductName";
				case LayoutControlType.DetailUnit:
					return "Parent.Row.Data.Unit";
				case LayoutControlType.DetailRemarks:
					return "Parent.Row.Data.Note";
				case LayoutControlType.DetailTaxKbnString:
					return "Parent.Row.Data.TaxTypeString";
				case LayoutControlType.DetailNo:
					return "Parent.Row.Data.FormNo";
				case LayoutControlType.DetailPrice:
					return "Parent.Row.Data.Each";
				case LayoutControlType.DetailQuantity:
					return "Parent.Row.Data.Quantity";
				case LayoutControlType.DetailFee:
					return "Parent.Row.Data.Price";
				case LayoutControlType.DetailDate:
					return "Parent.Row.Data.FormDate";

                ////文字列の場合
                case LayoutControlType.NoticeLetter:
				case LayoutControlType.Purpose:
					// These two types bind to DisplayString, matching GetValue.
					return "DisplayString";

				default:
					// Every other type reads Data.Value, the field GetValue returns for string,
					// number and date formats.
					return "Data.Value";
			}
		}

		//日付文字列の作成
		private string CreateDateText(object dataContext)
		{
			var data = dataContext as IDateFormat;
			// For date controls GetValue returns a boxed DateTime or null.
			var value = (DateTime?)GetValue(dataContext);
			if (value == null)
				return string.Empty;

			// The era used for formatting comes from the control's Founder.
			Era era = ((FormChildViewModel)dataContext).Founder.Era;

			if (value.HasValue)
				return FormatHelper.DateFormatToDisplayString(value.Value, era, data.FormatString);
			else
				return string.Empty;
		}

		//ページ番号文字列の作成
		private string CreatePageNumText(object dataContext)
		{


			var dataControl = dataContext as LayoutControlViewModel;
			var data = dataContext as IPageFormat;
			int pageIndex;
			// The total page count comes from the parent content, and the page position from the
			// enclosing page.
			int count = dataControl.ParentContent.PageCount;

			// The index is made one-based, found through the table for cell controls. For example,
			// PageIndex 0 with PageCount 3 gives page 1 of 3.
			if (IsInTableCell(dataControl))
			{
				var parentCell = dataControl.Parent as TableCellViewModel;
				var parentPage = parentCell.Table.Parent as PageViewModel;
				pageIndex = parentPage.PageIndex + 1;
			}
			else
			{
				var parentPage = dataControl.Parent as PageViewModel;
				pageIndex = parentPage.PageIndex + 1;
			}

			return FormatHelper.PageFormatToDisplayString(pageIndex, count, data.NumberOfPagesFormat);
		}

		//表示文字列のバインディング
		private BindingBase CreateDisplayTextBinding(object dataContext)
		{
			Binding result = new Binding();
			result.Source = dataContext;
			// TwoWay, so text typed into the control is written back to DisplayString through the
			// converter.
			result.Mode = BindingMode.TwoWay;
			result.Path = new PropertyPath("DisplayString");

			result.Converter = _displayStringToDisplayTextConverter;
			result.ConverterParameter = null;

			return result;
		}


		//表示形式スタイル追加
		private void AddVisibleFormatStyle(Style style, object dataContext)
		{
			// Non-layout contexts get no trigger.
			LayoutControlViewModel layout = dataContext as LayoutControlViewModel;
			if (layout == null)
				return;

			string layoutVisibilityValue;
			// Only the listed types get a visibility trigger, each tied to a bool flag on
			// ParentContent; any other type returns and leaves the style unchanged.
			switch (layout.LayoutControlType)
			{
				case LayoutControlType.CustomerCode:
					layoutVisibilityValue = "ParentContent.IsCustomerCodeVisible";
					break;
				case LayoutControlType.CustomerSalesPersonDept:
					layoutVisibilityValue = "ParentContent.IsCustomerDepartmentVisible";
					break;
				case LayoutControlType.CustomerSalesPersonTitle:
					layoutVisibilityValue = "ParentContent.IsCustomerPositionVisible";
					break;
				case LayoutControlType.CustomerSalesPersonHonor:
					layoutVisibilityValue = "ParentContent.IsCustomerTitleVisible";
					break;
				case LayoutControlType.CustomerTel:
					layoutVisibilityValue = "ParentContent.IsCustomerTelVisible";
					break;
				case LayoutControlType.CustomerFax:
					layoutVisibilityValue = "ParentContent.IsCustomerFaxVisible";
					break;
				case LayoutControlType.ProductCode:
					layoutVisibilityValue = "ParentContent.IsProductCodeVisible";
					break;
				case LayoutControlType.DetailTaxKbnString:
					layoutVisibilityValue = "ParentContent.IsTaxTypeStringVisible";
					break;
				case LayoutControlType.PageNumberLabel:
					layoutVisibilityValue = "ParentContent.IsPageIndexVisible";
					break;
				case LayoutControlType.address1:
				case LayoutControlType.address2:
				case LayoutControlType.address3:
				case LayoutControlType.address4:
				case LayoutControlType.address5:
				case LayoutControlType.address6:
				case LayoutControlType.mailingHouseLayout1:
				case LayoutControlType.mailingHouseLayout2:
				case LayoutControlType.mailingHouseLayout3:
				case LayoutControlType.mailingHouseLayout4:
				case LayoutControlType.mailingHouseLayout5:
				case LayoutControlType.mailingHouseLayout6:
				case LayoutControlType.mailingHouseLayout7:
				case LayoutControlType.mailingHouseLayout8:
				case LayoutControlType.mailingHouseLayout9:
				case LayoutControlType.mailingHouseLayout10:
					layoutVisibilityValue = "ParentContent.IsMailingHouseVisible";
					break;
				case LayoutControlType.ConsumptionTax:
					layoutVisibilityValue = "ParentContent.IsConsumptionTaxVisible";
					break;
				case LayoutControlType.AfterTaxFee:
					layoutVisibilityValue = "ParentContent.IsTotalWithoutTaxVisible";
					break;
				case LayoutControlType.ReceiptConsumptionTax:
					layoutVisibilityValue = "ParentContent.IsRecieptIncludedTaxVisible";
					break;

				default:
					return;
			}

			// The binding source is the control view model itself, and the path reaches the flag
			// through ParentContent.
			Binding valueBinding = new Binding();
			valueBinding.Source = dataContext;
			valueBinding.Path = new PropertyPath(layoutVisibilityValue);

			DataTrigger trigger = new DataTrigger();
			trigger.Binding = valueBinding;
			// The trigger fires only when the flag is false; any other value leaves the control as
			// styled.
			trigger.Value = false;

			// In table cells only the foreground is made transparent, so the cell keeps its place;
			// elsewhere the control is collapsed and takes no layout space.
			if (IsInTableCell(layout))
				trigger.Setters.Add(new Setter(AdjustText.ForegroundProperty, Brushes.Transparent));
			else
				trigger.Setters.Add(new Setter(UIElement.VisibilityProperty, Visibility.Collapsed));

			style.Triggers.Add(trigger);
		}

		#region 入力コントロールの切替（データ編集）

		/// <summary>
		/// A single converter instance is reused for every IME lookup.
		/// </summary>
		private static readonly LayoutControlTypeToIMETypeConverter _layoutControlTypeToIMETypeConverter = new LayoutControlTypeToIMETypeConverter();

		/// <summary>
		/// レイアウトコントロールの種類から入力時のIMEの種類を取得する
		/// </summary>
		public Obtato.Seikyu.PresentationCore.AttachedBehaviours.IMEType LayoutControlTypeToIMEType(LayoutControlType controlType)
		{
			// The converter is called directly with no parameter or culture, and its result is
			// cast to IMEType.
			return (Obtato.Seikyu.PresentationCore.AttachedBehaviours.IMEType)_layoutControlTypeToIMETypeConverter.Convert(controlType, typeof(Obtato.Seikyu.PresentationCore.AttachedBehaviours.IMEType), null, null);
		}

		/// <summary>
		/// 表示用ラベル（0番目）と入力コントロール（1番目）を重ねて置くグリッドを作成する
		/// </summary>
		public Grid CreateInnerGrid(object dataContext)
		{
			// The grid shares the data context with its label and input children.
			Grid result = new Grid();
			result.DataContext = dataContext;
			// 透明の背景でクリックを受け取る
			result.Background = Brushes.Transparent;
			return result;
		}

		/// <summary>
		/// グリッドのクリックで入力コントロールを前面に出すイベントハンドラを登録する
		/// </summary>
		public void AddGridEventHandler(Grid grid)
		{
			// Both handlers are removed again in GridUnloaded, so a grid that is unloaded and
			// reloaded needs this call again to react to clicks.
			grid.MouseLeftButtonDown += GridMouseLeftButtonDown;
			grid.Unloaded += GridUnloaded;
		}

		/// <summary>
		/// 表示用ラベルのイベントハンドラを登録する
		/// </summary>
		public void AddAdjustTextEventHandler(AdjustText adjustText)
		{
			// AdjustTextUnloaded removes this handler and every binding on the label.
			adjustText.Unloaded += AdjustTextUnloaded;
		}

		/// <summary>
		/// 入力のために前面に出した表示順を元に戻す
		/// </summary>
		public void ClearZIndex(Grid grid)
		{
			// The element sitting directly in a Panel carries the ZIndex that was raised when the
			// grid was clicked.
			UIElement container = FindPanelChild(grid);
			if (container == null)
				return;

			// バインディングされている表示順はバインディングの値に戻す
			BindingExpressionBase expression = BindingOperations.GetBindingExpressionBase(container, Panel.ZIndexProperty);
			// A bound ZIndex is restored by re-reading its source, which replaces the value set
			// with SetCurrentValue; an unbound one has its local value cleared.
			if (expression != null)
				expression.UpdateTarget();
			else
				container.ClearValue(Panel.ZIndexProperty);
		}

		private void GridMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			Grid grid = sender as Grid;
			// Expects the display label at index 0 and the input control at index 1; any other
			// layout is ignored.
			if (grid == null || grid.Children.Count < 2)
				return;

			UIElement input = grid.Children[1];
			// A click while the input is already visible does nothing, and the event is left
			// unhandled.
			if (input.Visibility == Visibility.Visible)
				return;

			// The label is collapsed and the input shown in its place.
			grid.Children[0].Visibility = Visibility.Collapsed;
			input.Visibility = Visibility.Visible;

			// 入力中は枠のサイズを入力コントロールに合わせる（非アクティブ時にレイアウトのサイズへ戻される）
			RichBorder border = grid.Parent as RichBorder;
			if (border != null)
			{
				// NaN lets the frame size to the input control while editing.
				border.Height = double.NaN;
				border.Width = double.NaN;
			}

			// 入力中は他の項目より前面に表示する
			UIElement container = FindPanelChild(grid);
			// SetCurrentValue keeps any existing ZIndex binding in place, so ClearZIndex can
			// restore it; int.MaxValue raises the element above its siblings.
			if (container != null)
				container.SetCurrentValue(Panel.ZIndexProperty, int.MaxValue);

			// Both logical and keyboard focus are moved to the input, and marking the event
			// handled stops it from bubbling to parent elements.
			input.Focus();
			System.Windows.Input.Keyboard.Focus(input);
			e.Handled = true;
		}

		private void GridUnloaded(object sender, RoutedEventArgs e)
		{
			Grid grid = sender as Grid;
			if (grid == null)
				return;

			// Both handlers are detached so the unloaded grid no longer calls into this helper.
			grid.MouseLeftButtonDown -= GridMouseLeftButtonDown;
			grid.Unloaded -= GridUnloaded;
		}

		private void AdjustTextUnloaded(object sender, RoutedEventArgs e)
		{
			AdjustText adjustText = sender as AdjustText;
			if (adjustText == null)
				return;

			adjustText.Unloaded -= AdjustTextUnloaded;
			// Clearing all bindings releases the view model sources; a label that is reloaded
			// keeps no text binding.
			BindingOperations.ClearAllBindings(adjustText);
		}

		//パネルに直接置かれている親要素（表示順を持つ要素）を取得する
		private static UIElement FindPanelChild(DependencyObject element)
		{
			// Walks visual parents and returns the element just below the first Panel found, or
			// null when no Panel lies above it, for example when the element is not in a visual
			// tree.
			DependencyObject current = element;
			while (current != null)
			{
				DependencyObject parent = VisualTreeHelper.GetParent(current);
				if (parent is Panel)
					return current as UIElement;
				current = parent;
			}
			return null;
		}

		#endregion
	}
}
