/*
 * Keeps the popup's side and corner tick boxes in step with the borders of the selected controls.
 * Ticking an edge gives it the popup's current brush and style, and a style of No becomes Solid.
 * Unticking clears the edge only if its brush and style still match what a tick would draw now.
 * Otherwise the tick is put back later through the dispatcher and the controls are left unchanged.
 * Each handler does nothing while IsLoading is set, and the vertical handler also skips boxes
 * without a vertical line and then refreshes the page's table layout.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Unity;
using Obtato.Seikyu.Presentation;
using Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Presentation.FormEdit.Common;
using System.Linq;
using System.Windows.Controls;

namespace Obtato.Seikyu.Presentation.FormEdit.LayoutEditor
{
	/// <summary>
	/// 帳票属性編集Popup用ViewModelです
	/// </summary>
	public partial class LayoutPropertyPopupViewModel : Obtato.Seikyu.Presentation.ViewModels.ChildViewModelBase
	{
		#region プロパティ

		/// <summary>
		/// The style a ticked line is drawn in: a style of No draws Solid. Unticking compares a line
		/// with this, so a line the tick drew can be cleared again.
		/// </summary>
		private LineType? TickedLineType
		{
			// Example: Dashed gives Dashed and No gives Solid. A null LineType is not No, so it
			// passes through as null.
			get { return LineType == Model.LineType.No ? Model.LineType.Solid : LineType; }
		}

		#region 左線セット変更時処理
		/// <summary>
		/// Runs when the left tick changes. It first updates LeftLineBrush and LeftLineType, then
		/// copies them to the left edge of every selected box and table control. The other edge
		/// handlers follow the same steps.
		/// </summary>
		protected virtual void OnIsSetLeftLineChanged()
		{
			// ロード中の場合は何もしない
			if (this.IsLoading == true)
				return;
			// The theme takes precedence: when IsUseLineTheme is on, the brush comes from the
			// parent LayoutViewModel, so the parent content must be one or the cast throws. With
			// the theme off and no LineBrush, black is used. IsUseLineTheme must have a value
			// here, or reading Value throws.
			var lineBrush = IsUseLineTheme.Value ? ((LayoutViewModel)this.ParentContent).LineTheme : LineBrush == null ? Brushes.Black : LineBrush;
			if (IsSetLeftLine == true)
			{
				// 左線をセットする
				LeftLineBrush = lineBrush;
				// LineType must have a value when ticking. No means "no line", so it is drawn as
				// Solid so that the ticked edge is visible.
				if (LineType.Value == Model.LineType.No)
					LeftLineType = Model.LineType.Solid;
				else
					LeftLineType = LineType.Value;
			}
			else
			{
				// 左線をクリアする
				if (IsBrushEquals(lineBrush as SolidColorBrush, LeftLineBrush as SolidColorBrush) == true && TickedLineType.Equals(LeftLineType))
				{
					// Brush and style both match, so the edge goes to its cleared state of black
					// with No. Example: theme off, LineBrush red, LineType No. The tick drew red
					// Solid, and unticking compares red/Solid against red/Solid, so the edge
					// clears. If LineType has since become Dashed, Solid differs from Dashed and
					// the tick is restored instead.
					LeftLineBrush = Brushes.Black;
					LeftLineType = Model.LineType.No;
				}
				else
				{
					// 設定中の線と一致しない場合はチェック状態を元に戻す
					Application.Current.Dispatcher.BeginInvoke(new Action(
															() =>
															{
																// Deferred through the dispatcher so the tick is
																// restored after the current change notification
																// finishes; setting it inline would re-enter this
																// handler while the unticked value is still being
																// processed. IsLoading keeps this handler from
																// running again, so the side keeps its own colour
																// and style.
																IsLoading = true;
																IsSetLeftLine = true;
																IsLoading = false;
															}));
					// Returning here leaves the selected controls as they were, because the
					// popup's left-line values were not changed.
					return;
				}
			}

			// The theme flag is true only when the theme is on and LineType is not No. With
			// LineType No and the theme on, the stored brush is the theme brush but the flag is
			// false. When clearing, the flag still comes from the popup state, not from the
			// cleared edge.
			foreach (var boxCntl in this.SelectedControls.OfType<IBoxBorder>())
			{
				boxCntl.BoxBorder.LeftLineArgs.LineBrush = LeftLineBrush;
				boxCntl.BoxBorder.LeftLineArgs.IsUseLineTheme =
						(LineType == Model.LineType.No) || (IsUseLineTheme == false) ? false : true;
				boxCntl.BoxBorder.LeftLineArgs.LineType = LeftLineType.Value;
			}
			// For tables, the left side is stored in TableBorder.LeftLine. Each table control gets
			// the same brush, style and theme flag as the boxes.
			foreach (var tableCntl in this.SelectedControls.OfType<ITableBorder>())
			{
				tableCntl.TableBorder.LeftLine.LineBrush = LeftLineBrush;
				tableCntl.TableBorder.LeftLine.IsUseLineTheme =
						(LineType == Model.LineType.No) || (IsUseLineTheme == false) ? false : true;
				tableCntl.TableBorder.LeftLine.LineType = LeftLineType.Value;
			}
		}
		#endregion
		#region 上線セット変更時処理




		/// <summary>
		/// Top-line version of the left handler, using TopLineBrush and TopLineType with the same
		/// tick, untick and restore rules.
		/// </summary>
		protected virtual void OnIsSetTopLineChanged()
		{
			// ロード中の場合は何もしない
			if (this.IsLoading == true)
				return;
			// Same brush choice as the left handler: the parent's theme, else LineBrush, else
			// black.
			var lineBrush = IsUseLineTheme.Value ? ((LayoutViewModel)this.ParentContent).LineTheme : LineBrush == null ? Brushes.Black : LineBrush;
			if (IsSetTopLine == true)
			{
				// 上線をセットする
				TopLineBrush = lineBrush;
				if (LineType.Value == Model.LineType.No)
					TopLineType = Model.LineType.Solid;
				else
					TopLineType = LineType.Value;
			}
			else
			{
				// 上線をクリアする
				if (IsBrushEquals(lineBrush as SolidColorBrush, TopLineBrush as SolidColorBrush) == true && TickedLineType.Equals(TopLineType))
				{
					// Cleared only when the top edge still matches the current brush and the style
					// a tick would draw.
					TopLineBrush = Brushes.Black;
					TopLineType = Model.LineType.No;
				}
				else
				{
					// 設定中の線と一致しない場合はチェック状態を元に戻す
					Application.Current.Dispatcher.BeginInvoke(new Action(
															() =>
															{
																// Deferred restore of the top tick. IsLoading is
																// raised around the assignment for the same reason
																// as in the left handler.
																IsLoading = true;
																IsSetTopLine = true;
																IsLoading = false;
															}));
					return;
				}
			}

			foreach (var boxCntl in this.SelectedControls.OfType<IBoxBorder>())
			{
				// For boxes, the top edge is held in TopLineArgs.
				boxCntl.BoxBorder.TopLineArgs.LineBrush = TopLineBrush;
				boxCntl.BoxBorder.TopLineArgs.IsUseLineTheme =
						(LineType == Model.LineType.No) || (IsUseLineTheme == false) ? false : true;
				boxCntl.BoxBorder.TopLineArgs.LineType = TopLineType.Value;
			}
			foreach (var tableCntl in this.SelectedControls.OfType<ITableBorder>())
			{
				// For tables, the top edge is HeaderTopLine, the line over the header.
				tableCntl.TableBorder.HeaderTopLine.LineBrush = TopLineBrush;
				tableCntl.TableBorder.HeaderTopLine.IsUseLineTheme =
						(LineType == Model.LineType.No) || (IsUseLineTheme == false) ? false : true;
				tableCntl.TableBorder.HeaderTopLine.LineType = TopLineType.Value;
			}
		}
		#endregion
		#region 右線セット変更時処理
		/// <summary>
		/// Right-line version of the same handler, working on RightLineBrush and RightLineType.
		/// </summary>
		protected virtual void OnIsSetRightLineChanged()
		{
			// ロード中の場合は何もしない
			if (this.IsLoading == true)
				return;
			var lineBrush = IsUseLineTheme.Value ? ((LayoutViewModel)this.ParentContent).LineTheme : LineBrush == null ? Brushes.Black : LineBrush;
			if (IsSetRightLine == true)
			{
				// 右線をセットする
				RightLineBrush = lineBrush;
				if (LineType.Value == Model.LineType.No)
					RightLineType = Model.LineType.Solid;
				else
					RightLineType = LineType.Value;
			}
			else
			{
				// 右線をクリアする
				if (IsBrushEquals(lineBrush as SolidColorBrush, RightLineBrush as SolidColorBrush) == true && TickedLineType.Equals(RightLineType))
				{
					// Right edge matched the tick's brush and style, so it resets to black with
					// No.
					RightLineBrush = Brushes.Black;
					RightLineType = Model.LineType.No;
				}
				else
				{
					// 設定中の線と一致しない場合はチェック状態を元に戻す
					Application.Current.Dispatcher.BeginInvoke(new Action(
															() =>
															{
																IsLoading = true;
																// Restores the right tick without re-running this
																// handler.
																IsSetRightLine = true;
																IsLoading = false;
															}));
					return;
				}
			}

			foreach (var boxCntl in this.SelectedControls.OfType<IBoxBorder>())
			{
				// Boxes hold the right edge in RightLineArgs.
				boxCntl.BoxBorder.RightLineArgs.LineBrush = RightLineBrush;
				boxCntl.BoxBorder.RightLineArgs.IsUseLineTheme =
						(LineType == Model.LineType.No) || (IsUseLineTheme == false) ? false : true;
				boxCntl.BoxBorder.RightLineArgs.LineType = RightLineType.Value;
			}
			foreach (var tableCntl in this.SelectedControls.OfType<ITableBorder>())
			{
				// For tables, the right side is stored in TableBorder.RightLine.
				tableCntl.TableBorder.RightLine.LineBrush = RightLineBrush;
				tableCntl.TableBorder.RightLine.IsUseLineTheme =
						(LineType == Model.LineType.No) || (IsUseLineTheme == false) ? false : true;
				tableCntl.TableBorder.RightLine.LineType = RightLineType.Value;

			}
		}
		#endregion
		#region 下線セット変更時処理
		/// <summary>
		/// Bottom-line version of the handler, working on BottomLineBrush and BottomLineType.
		/// </summary>
		protected virtual void OnIsSetBottomLineChanged()
		{
			// ロード中の場合は何もしない
			if (this.IsLoading == true)
				return;
			var lineBrush = IsUseLineTheme.Value ? ((LayoutViewModel)this.ParentContent).LineTheme : LineBrush == null ? Brushes.Black : LineBrush;
			if (IsSetBottomLine == true)
			{
				// 下線をセットする
				BottomLineBrush = lineBrush;
				// As with the other edges, a style of No is stored as Solid when ticking.
				if (LineType.Value == Model.LineType.No)
					BottomLineType = Model.LineType.Solid;
				else
					BottomLineType = LineType.Value;
			}
			else
			{
				// 下線をクリアする
				if (IsBrushEquals(lineBrush as SolidColorBrush, BottomLineBrush as SolidColorBrush) == true && TickedLineType.Equals(BottomLineType))
				{
					// Bottom edge matched the current brush and ticked style, so it resets to
					// black with No.
					BottomLineBrush = Brushes.Black;
					BottomLineType = Model.LineType.No;
				}
				else
				{
					// 設定中の線と一致しない場合はチェック状態を元に戻す
					Application.Current.Dispatcher.BeginInvoke(new Action(
															() =>
															{
																IsLoading = true;
																// Restores the bottom tick without re-running this
																// handler.
																IsSetBottomLine = true;
																IsLoading = false;
															}));
					return;
				}
			}

			foreach (var boxCntl in this.SelectedControls.OfType<IBoxBorder>())
			{
				// For boxes, the bottom edge is held in ButtomLineArgs.
				boxCntl.BoxBorder.ButtomLineArgs.LineBrush = BottomLineBrush;
				boxCntl.BoxBorder.ButtomLineArgs.IsUseLineTheme =
						(LineType == Model.LineType.No) || (IsUseLineTheme == false) ? false : true;
				boxCntl.BoxBorder.ButtomLineArgs.LineType = BottomLineType.Value;
			}

			foreach (var tableCntl in this.SelectedControls.OfType<ITableBorder>())
			{
				// For tables, the bottom edge is FooterBottomLine, the line under the footer.
				tableCntl.TableBorder.FooterBottomLine.LineBrush = BottomLineBrush;
				tableCntl.TableBorder.FooterBottomLine.IsUseLineTheme =
						(LineType == Model.LineType.No) || (IsUseLineTheme == false) ? false : true;
				tableCntl.TableBorder.FooterBottomLine.LineType = BottomLineType.Value;
			}
		}
		#endregion
		#region 左上の角線セット変更時処理
		/// <summary>
		/// Top-left corner version of the handler, using TopLeftCornerLineBrush and
		/// TopLeftCornerLineType.
		/// </summary>
		protected virtual void OnIsSetTopLeftCornerLineChanged()
		{
			// ロード中の場合は何もしない
			if (this.IsLoading == true)
				return;
			var lineBrush = IsUseLineTheme.Value ? ((LayoutViewModel)this.ParentContent).LineTheme : LineBrush == null ? Brushes.Black : LineBrush;
			if (IsSetTopLeftCornerLine == true)
			{
				// 左上の線をセットする
				TopLeftCornerLineBrush = lineBrush;
				if (LineType.Value == Model.LineType.No)
					TopLeftCornerLineType = Model.LineType.Solid;
				else
					TopLeftCornerLineType = LineType.Value;
			}
			else
			{
				// 左上の線をクリアする
				if (IsBrushEquals(lineBrush as SolidColorBrush, TopLeftCornerLineBrush as SolidColorBrush) == true && TickedLineType.Equals(TopLeftCornerLineType))
				{
					// Corner line matched the tick's brush and style, so it resets to black with
					// No.
					TopLeftCornerLineBrush = Brushes.Black;
					TopLeftCornerLineType = Model.LineType.No;
				}
				else
				{
					// 設定中の線と一致しない場合はチェック状態を元に戻す
					Application.Current.Dispatcher.BeginInvoke(new Action(
															() =>
															{
																IsLoading = true;
																// Restores the top-left corner tick without
																// re-running this handler.
																IsSetTopLeftCornerLine = true;
																IsLoading = false;
															}));
					return;
				}
			}

			foreach (var boxCntl in this.SelectedControls.OfType<IBoxBorder>())
			{
				// For boxes, the corner line is held in TopLeftCornerLineArgs.
				boxCntl.BoxBorder.TopLeftCornerLineArgs.LineBrush = TopLeftCornerLineBrush;
				boxCntl.BoxBorder.TopLeftCornerLineArgs.IsUseLineTheme =
						(LineType == Model.LineType.No) || (IsUseLineTheme == false) ? false : true;
				boxCntl.BoxBorder.TopLeftCornerLineArgs.LineType = TopLeftCornerLineType.Value;
			}
			foreach (var tableCntl in this.SelectedControls.OfType<ITableBorder>())
			{
				// Tables have no separate corner; the top-left setting goes to LeftTopArcLine.
				tableCntl.TableBorder.LeftTopArcLine.LineBrush = TopLeftCornerLineBrush;
				tableCntl.TableBorder.LeftTopArcLine.IsUseLineTheme =
						(LineType == Model.LineType.No) || (IsUseLineTheme == false) ? false : true;
				tableCntl.TableBorder.LeftTopArcLine.LineType = TopLeftCornerLineType.Value;
			}
		}

		#endregion
		#region 右上の角線セット変更時処理
		/// <summary>
		/// Top-right corner version of the handler, using TopRightCornerLineBrush and
		/// TopRightCornerLineType.
		/// </summary>
		protected virtual void OnIsSetTopRightCornerLineChanged()
		{
			// ロード中の場合は何もしない
			if (this.IsLoading == true)
				return;
			var lineBrush = IsUseLineTheme.Value ? ((LayoutViewModel)this.ParentContent).LineTheme : LineBrush == null ? Brushes.Black : LineBrush;
			if (IsSetTopRightCornerLine == true)
			{
				// 右上の線をセットする
				TopRightCornerLineBrush = lineBrush;
				if (LineType.Value == Model.LineType.No)
					TopRightCornerLineType = Model.LineType.Solid;
				else
					TopRightCornerLineType = LineType.Value;
			}
			else
			{
				// 右上の線をクリアする
				if (IsBrushEquals(lineBrush as SolidColorBrush, TopRightCornerLineBrush as SolidColorBrush) == true && TickedLineType.Equals(TopRightCornerLineType))
				{
					// Corner matched the current brush and ticked style, so it resets to black
					// with No.
					TopRightCornerLineBrush = Brushes.Black;
					TopRightCornerLineType = Model.LineType.No;
				}
				else
				{
					// 設定中の線と一致しない場合はチェック状態を元に戻す
					Application.Current.Dispatcher.BeginInvoke(new Action(
															() =>
															{
																IsLoading = true;
																// Restores the top-right corner tick without
																// re-running this handler.
																IsSetTopRightCornerLine = true;
																IsLoading = false;
															}));
					return;
				}
			}

			foreach (var boxCntl in this.SelectedControls.OfType<IBoxBorder>())
			{
				// For boxes, the corner line is held in TopRightCornerLineArgs.
				boxCntl.BoxBorder.TopRightCornerLineArgs.LineBrush = TopRightCornerLineBrush;
				boxCntl.BoxBorder.TopRightCornerLineArgs.IsUseLineTheme =
						(LineType == Model.LineType.No) || (IsUseLineTheme == false) ? false : true;
				boxCntl.BoxBorder.TopRightCornerLineArgs.LineType = TopRightCornerLineType.Value;
			}
			foreach (var tableCntl in this.SelectedControls.OfType<ITableBorder>())
			{
				// For tables, the top-right corner goes to RightTopArcLine.
				tableCntl.TableBorder.RightTopArcLine.LineBrush = TopRightCornerLineBrush;
				tableCntl.TableBorder.RightTopArcLine.IsUseLineTheme =
						(LineType == Model.LineType.No) || (IsUseLineTheme == false) ? false : true;
				tableCntl.TableBorder.RightTopArcLine.LineType = TopRightCornerLineType.Value;
			}
		}

		#endregion
		#region 右下の角線セット変更時処理
		/// <summary>
		/// Bottom-right corner version of the handler, using BottomRightCornerLineBrush and
		/// BottomRightCornerLineType.
		/// </summary>
		protected virtual void OnIsSetBottomRightCornerLineChanged()
		{
			// ロード中の場合は何もしない
			if (this.IsLoading == true)
				return;
			var lineBrush = IsUseLineTheme.Value ? ((LayoutViewModel)this.ParentContent).LineTheme : LineBrush == null ? Brushes.Black : LineBrush;
			if (IsSetBottomRightCornerLine == true)
			{
				// 右下の線をセットする
				BottomRightCornerLineBrush = lineBrush;
				if (LineType.Value == Model.LineType.No)
					BottomRightCornerLineType = Model.LineType.Solid;
				else
					BottomRightCornerLineType = LineType.Value;
			}
			else
			{
				// 右下の線をクリアする
				if (IsBrushEquals(lineBrush as SolidColorBrush, BottomRightCornerLineBrush as SolidColorBrush) == true && TickedLineType.Equals(BottomRightCornerLineType))
				{
					// Corner matched the current brush and ticked style, so it resets to black
					// with No.
					BottomRightCornerLineBrush = Brushes.Black;
					BottomRightCornerLineType = Model.LineType.No;
				}
				else
				{
					// 設定中の線と一致しない場合はチェック状態を元に戻す
					Application.Current.Dispatcher.BeginInvoke(new Action(
															() =>
															{
																IsLoading = true;
																// Restores the bottom-right corner tick without
																// re-running this handler.
																IsSetBottomRightCornerLine = true;
																IsLoading = false;
															}));
					return;
				}
			}

			foreach (var boxCntl in this.SelectedControls.OfType<IBoxBorder>())
			{
				// For boxes, the corner line is held in ButtomRightCornerLineArgs.
				boxCntl.BoxBorder.ButtomRightCornerLineArgs.LineBrush = BottomRightCornerLineBrush;
				boxCntl.BoxBorder.ButtomRightCornerLineArgs.IsUseLineTheme =
						(LineType == Model.LineType.No) || (IsUseLineTheme == false) ? false : true;
				boxCntl.BoxBorder.ButtomRightCornerLineArgs.LineType = BottomRightCornerLineType.Value;
			}
			foreach (var tableCntl in this.SelectedControls.OfType<ITableBorder>())
			{
				// For tables, the bottom-right corner goes to RightBottomArcLine.
				tableCntl.TableBorder.RightBottomArcLine.LineBrush = BottomRightCornerLineBrush;
				tableCntl.TableBorder.RightBottomArcLine.IsUseLineTheme =
						(LineType == Model.LineType.No) || (IsUseLineTheme == false) ? false : true;
				tableCntl.TableBorder.RightBottomArcLine.LineType = BottomRightCornerLineType.Value;
			}
		}

		#endregion
		#region 左下の角線セット変更時処理
		/// <summary>
		/// Bottom-left corner version of the handler, using BottomLeftCornerLineBrush and
		/// BottomLeftCornerLineType.
		/// </summary>
		protected virtual void OnIsSetBottomLeftCornerLineChanged()
		{
			// ロード中の場合は何もしない
			if (this.IsLoading == true)
				return;
			var lineBrush = IsUseLineTheme.Value ? ((LayoutViewModel)this.ParentContent).LineTheme : LineBrush == null ? Brushes.Black : LineBrush;
			if (IsSetBottomLeftCornerLine == true)
			{
				// 左下の線をセットする
				BottomLeftCornerLineBrush = lineBrush;
				if (LineType.Value == Model.LineType.No)
					BottomLeftCornerLineType = Model.LineType.Solid;
				else
					BottomLeftCornerLineType = LineType.Value;
			}
			else
			{
				// 左下の線をクリアする
				if (IsBrushEquals(lineBrush as SolidColorBrush, BottomLeftCornerLineBrush as SolidColorBrush) == true && TickedLineType.Equals(BottomLeftCornerLineType))
				{
					// Corner matched the current brush and ticked style, so it resets to black
					// with No.
					BottomLeftCornerLineBrush = Brushes.Black;
					BottomLeftCornerLineType = Model.LineType.No;
				}
				else
				{
					// 設定中の線と一致しない場合はチェック状態を元に戻す
					Application.Current.Dispatcher.BeginInvoke(new Action(
															() =>
															{
																IsLoading = true;
																// Restores the bottom-left corner tick without
																// re-running this handler.
																IsSetBottomLeftCornerLine = true;
																IsLoading = false;
															}));
					return;
				}
			}

			foreach (var boxCntl in this.SelectedControls.OfType<IBoxBorder>())
			{
				// For boxes, the corner line is held in ButtomLeftCornerLineArgs.
				boxCntl.BoxBorder.ButtomLeftCornerLineArgs.LineBrush = BottomLeftCornerLineBrush;
				boxCntl.BoxBorder.ButtomLeftCornerLineArgs.IsUseLineTheme =
						(LineType == Model.LineType.No) || (IsUseLineTheme == false) ? false : true;
				boxCntl.BoxBorder.ButtomLeftCornerLineArgs.LineType = BottomLeftCornerLineType.Value;
			}
			foreach (var tableCntl in this.SelectedControls.OfType<ITableBorder>())
			{
				// For tables, the bottom-left corner goes to LeftBottomArcLine.
				tableCntl.TableBorder.LeftBottomArcLine.LineBrush = BottomLeftCornerLineBrush;
				tableCntl.TableBorder.LeftBottomArcLine.IsUseLineTheme =
						(LineType == Model.LineType.No) || (IsUseLineTheme == false) ? false : true;
				tableCntl.TableBorder.LeftBottomArcLine.LineType = BottomLeftCornerLineType.Value;
			}
		}

		#endregion 
		#region 縦線をセットする
		/// <summary>
		/// Vertical-line version of the handler. Unlike the edge handlers, it applies to boxes only
		/// when they use a vertical line, and it ends by refreshing the table layout.
		/// </summary>
		protected virtual void OnIsSetVerticalLineChanged()
		{
			// ロード中の場合は何もしない
			if (this.IsLoading == true)
				return;
			var lineBrush = IsUseLineTheme.Value ? ((LayoutViewModel)this.ParentContent).LineTheme : LineBrush == null ? Brushes.Black : LineBrush;
			if (IsSetVerticalLine == true)
			{
				// 縦線をセットする
				VerticalLineBrush = lineBrush;
				// A style of No is stored as Solid, as for the edges.
				if (LineType.Value == Model.LineType.No)
					VerticalLineType = Model.LineType.Solid;
				else
					VerticalLineType = LineType.Value;
			}
			else
			{
				// 縦線をクリアする
				if (IsBrushEquals(lineBrush as SolidColorBrush, VerticalLineBrush as SolidColorBrush) == true && TickedLineType.Equals(VerticalLineType))
				{
					// Vertical line matched the current brush and ticked style, so it resets to
					// black with No.
					VerticalLineBrush = Brushes.Black;
					VerticalLineType = Model.LineType.No;
				}
				else
				{
					// 設定中の線と一致しない場合はチェック状態を元に戻す
					Application.Current.Dispatcher.BeginInvoke(new Action(
															() =>
															{
																IsLoading = true;
																// Restores the vertical tick. The early return that
																// follows also skips the table layout refresh.
																IsSetVerticalLine = true;
																IsLoading = false;
															}));
					return;
				}
			}

			foreach (var boxCntl in this.SelectedControls.OfType<IBoxBorder>())
			{
				// Boxes whose IsUseVerticalLine is not true keep their vertical line settings
				// unchanged.
				if (boxCntl.BoxBorder.IsUseVerticalLine == true)
				{
					boxCntl.BoxBorder.VerticalLineArgs.LineBrush = VerticalLineBrush;
					boxCntl.BoxBorder.VerticalLineArgs.IsUseLineTheme =
							(LineType == Model.LineType.No) || (IsUseLineTheme == false) ? false : true;
					boxCntl.BoxBorder.VerticalLineArgs.LineType = VerticalLineType.Value;
				}
			}
			// Every selected table gets the vertical line, with no per-table check. The refresh
			// below runs only after both loops, so it sees the new values.
			foreach (var tableCntl in this.SelectedControls.OfType<ITableBorder>())
			{
				tableCntl.TableBorder.VerticalLine.LineBrush = VerticalLineBrush;
				tableCntl.TableBorder.VerticalLine.IsUseLineTheme =
						(LineType == Model.LineType.No) || (IsUseLineTheme == false) ? false : true;
				tableCntl.TableBorder.VerticalLine.LineType = VerticalLineType.Value;
			}

			// 表組罫線編集エリアを更新
			this.UpdateTableLayoutInPage();
		}
		#endregion

		#endregion
	}
}
