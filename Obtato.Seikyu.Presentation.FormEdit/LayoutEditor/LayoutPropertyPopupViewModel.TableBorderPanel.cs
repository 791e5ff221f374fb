/*
 * Fills the table-border section of the layout property popup from the controls currently selected
 * in the layout editor. SetTableBorder first decides whether the section applies at all. It then
 * works through twelve border lines of a table: the outer edges, the header and footer lines, the
 * item horizontal line, the vertical line and the four corner arcs. For each line it reduces the
 * selected controls' settings to one brush, one theme flag, one line type and a derived on/off
 * flag. Each value comes from the first selected control and is kept only if every other control
 * matches; otherwise a blank or fallback value stands for a mixed selection. The method only reads
 * the controls and writes this view model's properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents;
using Obtato.Seikyu.Presentation.ViewModels;

namespace Obtato.Seikyu.Presentation.FormEdit.LayoutEditor
{
	/// <summary>
	/// レイアウトエディタ プロパティポップアップ用ViewModel
	/// </summary>
	public partial class LayoutPropertyPopupViewModel : ChildViewModelBase
	{
		/// <summary>
		/// 選択ユーザーコントロールのテーブル罫線設定蘭全体を初期化
		/// </summary>
		private void SetTableBorder()
		{
			// All returns true for an empty sequence, so the Count check is what stops an empty
			// selection from enabling the section. A selection that mixes table-border controls
			// with other controls also disables it.
			IsUseTableBorder = SelectedControls.Count() != 0 && SelectedControls.All(c => c is ITableBorder);

			if (!IsUseTableBorder)
			{
				// Returning here skips every assignment below, so the per-line properties keep
				// whatever values an earlier selection left in them.
				return;
			}
			//テーブル罫線
			IList<ITableBorder> borders = SelectedControls.OfType<ITableBorder>().ToList();
			// Indexing element 0 cannot fail here, because at least one control is selected and
			// every one implements ITableBorder, so the OfType list holds all of them in selection
			// order. The first control's values are the reference that each group below compares
			// against.
			var leftLineBrush = borders[0].TableBorder.LeftLine.LineBrush;
			// The as casts turn any brush that is not a SolidColorBrush into null before
			// IsBrushEquals sees it, so only solid brushes are compared as colours. The reference
			// control is also compared with itself, which keeps the All call uniform.
			if (borders.All(c => IsBrushEquals(c.TableBorder.LeftLine.LineBrush as System.Windows.Media.SolidColorBrush, leftLineBrush as System.Windows.Media.SolidColorBrush)))
			{
				LeftLineBrush = leftLineBrush;
			}
			else
			{
				// A null brush marks differing colours and, through the derived flag below, also
				// turns IsSetLeftLine off.
				LeftLineBrush = null;
			}
			var useLeftLineTheme = borders[0].TableBorder.LeftLine.IsUseLineTheme;
			if (borders.All(c =>c.TableBorder.LeftLine.IsUseLineTheme == useLeftLineTheme))
			{
				IsUseLeftLineTheme = useLeftLineTheme;
			}
			else
			{
				// Null here is the third state of the theme flag, shown when some selected
				// controls use the line theme and others do not.
				IsUseLeftLineTheme = null;
			}
			// Unlike the brush and the theme flag, a mixed line type has no blank value and falls
			// back to LineType.No.
			var leftLineType = borders[0].TableBorder.LeftLine.LineType;
			if (borders.All(c => c.TableBorder.LeftLine.LineType == leftLineType))
			{
				LeftLineType = leftLineType;
			}
			else
			{
				LeftLineType = Model.LineType.No;
			}
			// True only when the shared line type is something other than No and a shared brush
			// exists. For example, with two tables whose left lines have the same non-No type but
			// different colours, LeftLineBrush is null and the result is false. With the same
			// colour but different types, LeftLineType falls back to No and the result is again
			// false. This line reads back the properties assigned above, so it must stay after
			// them.
			IsSetLeftLine = !(LeftLineType == Model.LineType.No && LeftLineType != null) && LeftLineBrush != null;

			// HeaderTopLine feeds the Top* properties. The brush, theme and type steps with the
			// derived flag repeat unchanged for each line from here on.
			var topLineBrush = borders[0].TableBorder.HeaderTopLine.LineBrush;
			if (borders.All(c => IsBrushEquals(c.TableBorder.HeaderTopLine.LineBrush as System.Windows.Media.SolidColorBrush, topLineBrush as System.Windows.Media.SolidColorBrush)))
			{
				TopLineBrush = topLineBrush;
			}
			else
			{
				TopLineBrush = null;
			}
			var useTopLineTheme = borders[0].TableBorder.HeaderTopLine.IsUseLineTheme;
			if (borders.All(c => c.TableBorder.HeaderTopLine.IsUseLineTheme == useTopLineTheme))
			{
				IsUseTopLineTheme = useTopLineTheme;
			}
			else
			{
				IsUseTopLineTheme = null;
			}
			var topLineType = borders[0].TableBorder.HeaderTopLine.LineType;
			if (borders.All(c => c.TableBorder.HeaderTopLine.LineType == topLineType))
			{
				TopLineType = topLineType;
			}
			else
			{
				TopLineType = Model.LineType.No;
			}
			// Same rule as the left line: the top line counts as set only with a type other than
			// No and a brush that all selected tables share.
			IsSetTopLine = !(TopLineType == Model.LineType.No && TopLineType != null) && TopLineBrush != null;

			// The right edge follows the same pattern as the left edge, using the RightLine of
			// each table.
			var rightLineBrush = borders[0].TableBorder.RightLine.LineBrush;
			if (borders.All(c => IsBrushEquals(c.TableBorder.RightLine.LineBrush as System.Windows.Media.SolidColorBrush, rightLineBrush as System.Windows.Media.SolidColorBrush)))
			{
				RightLineBrush = rightLineBrush;
			}
			else
			{
				RightLineBrush = null;
			}
			var userRightLineTheme = borders[0].TableBorder.RightLine.IsUseLineTheme;
			if (borders.All(c => c.TableBorder.RightLine.IsUseLineTheme == userRightLineTheme))
			{
				IsUseRightLineTheme = userRightLineTheme;
			}
			else
			{
				IsUseRightLineTheme = null;
			}
			var rightLineType = borders[0].TableBorder.RightLine.LineType;
			if (borders.All(c => c.TableBorder.RightLine.LineType == rightLineType))
			{
				RightLineType = rightLineType;
			}
			else
			{
				RightLineType = Model.LineType.No;
			}
			// A mixed right-line colour or a mixed right-line type is enough on its own to turn
			// this flag off.
			IsSetRightLine = !(RightLineType == Model.LineType.No && RightLineType != null) && RightLineBrush != null;

			// FooterBottomLine feeds the Bottom* properties rather than a FooterBottom* set.
			var buttomLineBrush = borders[0].TableBorder.FooterBottomLine.LineBrush;
			if (borders.All(c => IsBrushEquals(c.TableBorder.FooterBottomLine.LineBrush as System.Windows.Media.SolidColorBrush, buttomLineBrush as System.Windows.Media.SolidColorBrush)))
			{
				BottomLineBrush = buttomLineBrush;
			}
			else
			{
				BottomLineBrush = null;
			}
			var userBottomLineTheme = borders[0].TableBorder.FooterBottomLine.IsUseLineTheme;
			if (borders.All(c => c.TableBorder.FooterBottomLine.IsUseLineTheme == userBottomLineTheme))
			{
				IsUseBottomLineTheme = userBottomLineTheme;
			}
			else
			{
				IsUseBottomLineTheme = null;
			}
			var footerBottomLineType = borders[0].TableBorder.FooterBottomLine.LineType;
			if (borders.All(c => c.TableBorder.FooterBottomLine.LineType == footerBottomLineType))
			{
				BottomLineType = footerBottomLineType;
			}
			else
			{
				BottomLineType = Model.LineType.No;
			}
			// The bottom-line flag uses the same type-not-No and shared-brush test as the other
			// edges.
			IsSetBottomLine = !(BottomLineType == Model.LineType.No && BottomLineType != null) && BottomLineBrush != null;

			// HeaderBottomLine has its own HeaderBottom* properties, separate from the Top* ones
			// that HeaderTopLine drives.
			var headerBottomLineBrush = borders[0].TableBorder.HeaderBottomLine.LineBrush;
			if (borders.All(c => IsBrushEquals(c.TableBorder.HeaderBottomLine.LineBrush as System.Windows.Media.SolidColorBrush, headerBottomLineBrush as System.Windows.Media.SolidColorBrush)))
			{
				HeaderBottomLineBrush = headerBottomLineBrush;
			}
			else
			{
				HeaderBottomLineBrush = null;
			}
			var isUseHeaderBottomLineTheme = borders[0].TableBorder.HeaderBottomLine.IsUseLineTheme;
			if (borders.All(c => c.TableBorder.HeaderBottomLine.IsUseLineTheme == isUseHeaderBottomLineTheme))
			{
				IsUseHeaderBottomLineTheme = isUseHeaderBottomLineTheme;
			}
			else
			{
				IsUseHeaderBottomLineTheme = null;
			}
			var headerBottomLineType = borders[0].TableBorder.HeaderBottomLine.LineType;
			if (borders.All(c => c.TableBorder.HeaderBottomLine.LineType == headerBottomLineType))
			{
				HeaderBottomLineType = headerBottomLineType;
			}
			else
			{
				HeaderBottomLineType = Model.LineType.No;
			}
			// Off whenever the selected tables disagree on either the header bottom line's colour
			// or its type.
			IsSetHeaderBottomLine = !(HeaderBottomLineType == Model.LineType.No && HeaderBottomLineType != null) && HeaderBottomLineBrush != null;

			// ItemHorizontalLine is reduced in the same way to a single set of properties that
			// covers every selected table.
			var itemHorizontalLineBrush = borders[0].TableBorder.ItemHorizontalLine.LineBrush;
			if (borders.All(c => IsBrushEquals(c.TableBorder.ItemHorizontalLine.LineBrush as System.Windows.Media.SolidColorBrush, itemHorizontalLineBrush as System.Windows.Media.SolidColorBrush)))
			{
				ItemHorizontalLineBrush = itemHorizontalLineBrush;
			}
			else
			{
				ItemHorizontalLineBrush = null;
			}
			var isUseItemHorizontalLineTheme = borders[0].TableBorder.ItemHorizontalLine.IsUseLineTheme;
			if (borders.All(c => c.TableBorder.ItemHorizontalLine.IsUseLineTheme == isUseItemHorizontalLineTheme))
			{
				IsUseItemHorizontalLineTheme = isUseItemHorizontalLineTheme;
			}
			else
			{
				IsUseItemHorizontalLineTheme = null;
			}
			var itemHorizontalLineType = borders[0].TableBorder.ItemHorizontalLine.LineType;
			if (borders.All(c => c.TableBorder.ItemHorizontalLine.LineType == itemHorizontalLineType))
			{
				ItemHorizontalLineType = itemHorizontalLineType;
			}
			else
			{
				ItemHorizontalLineType = Model.LineType.No;
			}
			// The item horizontal line follows the same derived-flag rule, so a mixed selection
			// shows it as not set.
			IsSetItemHorizontalLine = !(ItemHorizontalLineType == Model.LineType.No && ItemHorizontalLineType != null) && ItemHorizontalLineBrush != null;

			// FooterTopLine feeds the FooterTop* properties.
			var footerTopLineBrush = borders[0].TableBorder.FooterTopLine.LineBrush;
			if (borders.All(c => IsBrushEquals(c.TableBorder.FooterTopLine.LineBrush as System.Windows.Media.SolidColorBrush, footerTopLineBrush as System.Windows.Media.SolidColorBrush)))
			{
				FooterTopLineBrush = footerTopLineBrush;
			}
			else
			{
				FooterTopLineBrush = null;
			}
			var isUseFooterTopLineTheme = borders[0].TableBorder.FooterTopLine.IsUseLineTheme;
			if (borders.All(c => c.TableBorder.FooterTopLine.IsUseLineTheme == isUseFooterTopLineTheme))
			{
				IsUseFooterTopLineTheme = isUseFooterTopLineTheme;
			}
			else
			{
				IsUseFooterTopLineTheme = null;
			}
			var fooerTopLineType = borders[0].TableBorder.FooterTopLine.LineType;
			if (borders.All(c => c.TableBorder.FooterTopLine.LineType == fooerTopLineType))
			{
				FooterTopLineType = fooerTopLineType;
			}
			else
			{
				FooterTopLineType = Model.LineType.No;
			}
			// The footer top line counts as set only with a shared brush and a type other than No.
			IsSetFooterTopLine = !(FooterTopLineType == Model.LineType.No && FooterTopLineType != null) && FooterTopLineBrush != null;

			// The four arc lines are mapped onto corner properties with the words reversed:
			// LeftTopArcLine feeds TopLeftCorner*, and RightTopArcLine, RightBottomArcLine and
			// LeftBottomArcLine follow in the same way.
			var topLeftCornerLineBrush = borders[0].TableBorder.LeftTopArcLine.LineBrush;
			if (borders.All(c => IsBrushEquals(c.TableBorder.LeftTopArcLine.LineBrush as System.Windows.Media.SolidColorBrush, topLeftCornerLineBrush as System.Windows.Media.SolidColorBrush)))
			{
				TopLeftCornerLineBrush = topLeftCornerLineBrush;
			}
			else
			{
				TopLeftCornerLineBrush = null;
			}
			var isUseTopLeftCornerLineTheme = borders[0].TableBorder.LeftTopArcLine.IsUseLineTheme;
			if (borders.All(c => c.TableBorder.LeftTopArcLine.IsUseLineTheme == isUseTopLeftCornerLineTheme))
			{
				IsUseTopLeftCornerLineTheme = isUseTopLeftCornerLineTheme;
			}
			else
			{
				IsUseTopLeftCornerLineTheme = null;
			}
			var topLeftCornerLineType = borders[0].TableBorder.LeftTopArcLine.LineType;
			if (borders.All(c => c.TableBorder.LeftTopArcLine.LineType == topLeftCornerLineType))
			{
				TopLeftCornerLineType = topLeftCornerLineType;
			}
			else
			{
				TopLeftCornerLineType = Model.LineType.No;
			}
			// The corner flag uses the same test as the straight lines, so a corner with a shared
			// non-No type but mixed colours is not set.
			IsSetTopLeftCornerLine = !(TopLeftCornerLineType == Model.LineType.No && TopLeftCornerLineType != null) && TopLeftCornerLineBrush != null;

			// RightTopArcLine feeds the TopRightCorner* properties.
			var topRightCornerLineBrush = borders[0].TableBorder.RightTopArcLine.LineBrush;
			if (borders.All(c => IsBrushEquals(c.TableBorder.RightTopArcLine.LineBrush as System.Windows.Media.SolidColorBrush, topRightCornerLineBrush as System.Windows.Media.SolidColorBrush)))
			{
				TopRightCornerLineBrush = topRightCornerLineBrush;
			}
			else
			{
				TopRightCornerLineBrush = null;
			}
			var isUseTopRightCornerLineTheme = borders[0].TableBorder.RightTopArcLine.IsUseLineTheme;
			if (borders.All(c => c.TableBorder.RightTopArcLine.IsUseLineTheme == isUseTopRightCornerLineTheme))
			{
				IsUseTopRightCornerLineTheme = isUseTopRightCornerLineTheme;
			}
			else
			{
				IsUseTopRightCornerLineTheme = null;
			}
			var topRightCornerLineType = borders[0].TableBorder.RightTopArcLine.LineType;
			if (borders.All(c => c.TableBorder.RightTopArcLine.LineType == topRightCornerLineType))
			{
				TopRightCornerLineType = topRightCornerLineType;
			}
			else
			{
				TopRightCornerLineType = Model.LineType.No;
			}
			IsSetTopRightCornerLine = !(TopRightCornerLineType == Model.LineType.No && TopRightCornerLineType != null) && TopRightCornerLineBrush != null;

			// RightBottomArcLine feeds the BottomRightCorner* properties.
			var bottomRightCornerLineBrush = borders[0].TableBorder.RightBottomArcLine.LineBrush;
			if (borders.All(c => IsBrushEquals(c.TableBorder.RightBottomArcLine.LineBrush as System.Windows.Media.SolidColorBrush, bottomRightCornerLineBrush as System.Windows.Media.SolidColorBrush)))
			{
				BottomRightCornerLineBrush = bottomRightCornerLineBrush;
			}
			else
			{
				BottomRightCornerLineBrush = null;
			}
			var isUseBottomRightCornerLineTheme = borders[0].TableBorder.RightBottomArcLine.IsUseLineTheme;
			if (borders.All(c => c.TableBorder.RightBottomArcLine.IsUseLineTheme == isUseBottomRightCornerLineTheme))
			{
				IsUseBottomRightCornerLineTheme = isUseBottomRightCornerLineTheme;
			}
			else
			{
				IsUseBottomRightCornerLineTheme = null;
			}
			var bottomRightCornerLineType = borders[0].TableBorder.RightBottomArcLine.LineType;
			if (borders.All(c => c.TableBorder.RightBottomArcLine.LineType == bottomRightCornerLineType))
			{
				BottomRightCornerLineType = bottomRightCornerLineType;
			}
			else
			{
				BottomRightCornerLineType = Model.LineType.No;
			}
			IsSetBottomRightCornerLine = !(BottomRightCornerLineType == Model.LineType.No && BottomRightCornerLineType != null) && BottomRightCornerLineBrush != null;

			// LeftBottomArcLine feeds the BottomLeftCorner* properties.
			var bottomLeftCornerLineBrush = borders[0].TableBorder.LeftBottomArcLine.LineBrush;
			if (borders.All(c => IsBrushEquals(c.TableBorder.LeftBottomArcLine.LineBrush as System.Windows.Media.SolidColorBrush, bottomLeftCornerLineBrush as System.Windows.Media.SolidColorBrush)))
			{
				BottomLeftCornerLineBrush = bottomLeftCornerLineBrush;
			}
			else
			{
				BottomLeftCornerLineBrush = null;
			}
			var isUseBottomLeftCornerLineTheme = borders[0].TableBorder.LeftBottomArcLine.IsUseLineTheme;
			if (borders.All(c => c.TableBorder.LeftBottomArcLine.IsUseLineTheme == isUseBottomLeftCornerLineTheme))
			{
				IsUseBottomLeftCornerLineTheme = isUseBottomLeftCornerLineTheme;
			}
			else
			{
				IsUseBottomLeftCornerLineTheme = null;
			}
			var bottomLeftCornerLineType = borders[0].TableBorder.LeftBottomArcLine.LineType;
			if (borders.All(c => c.TableBorder.LeftBottomArcLine.LineType == bottomLeftCornerLineType))
			{
				BottomLeftCornerLineType = bottomLeftCornerLineType;
			}
			else
			{
				BottomLeftCornerLineType = Model.LineType.No;
			}
			IsSetBottomLeftCornerLine = !(BottomLeftCornerLineType == Model.LineType.No && BottomLeftCornerLineType != null) && BottomLeftCornerLineBrush != null;

			// VerticalLine is the last of the twelve groups and is handled exactly like the
			// others.
			var verticalLineBrush = borders[0].TableBorder.VerticalLine.LineBrush;
			if (borders.All(c => IsBrushEquals(c.TableBorder.VerticalLine.LineBrush as System.Windows.Media.SolidColorBrush, verticalLineBrush as System.Windows.Media.SolidColorBrush)))
			{
				VerticalLineBrush = verticalLineBrush;
			}
			else
			{
				VerticalLineBrush = null;
			}
			var isUseVerticalLine = borders[0].TableBorder.VerticalLine.IsUseLineTheme;
			if (borders.All(c => c.TableBorder.VerticalLine.IsUseLineTheme == isUseVerticalLine))
			{
				IsUseVerticalLineTheme = isUseVerticalLine;
			}
			else
			{
				IsUseVerticalLineTheme = null;
			}
			var verticalLineType = borders[0].TableBorder.VerticalLine.LineType;
			if (borders.All(c => c.TableBorder.VerticalLine.LineType == verticalLineType))
			{
				VerticalLineType = verticalLineType;
			}
			else
			{
				VerticalLineType = Model.LineType.No;
			}
			// Once this flag is set, every table-border property in the popup has been refreshed
			// from the current selection.
			IsSetVerticalLine = !(VerticalLineType == Model.LineType.No && VerticalLineType != null) && VerticalLineBrush != null;
		}
	}
}
