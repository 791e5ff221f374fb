/*
 * Merges the border settings of the currently selected controls into this popup's border
 * properties, so each property shows the shared value when every control agrees and a neutral
 * value when they differ. SetBoxBorder first checks that the selection is non-empty and made only
 * of IBoxBorder controls; otherwise it sets IsUseBoxBorder false and changes nothing else. It then
 * walks the left, top, right and bottom lines, the four corner lines and finally the vertical
 * line, comparing each control against the first one for brush, theme flag and line type. Each
 * IsSet flag is derived from the merged type and brush, so it must follow both.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents;
using Obtato.Seikyu.Presentation.ViewModels;

namespace Obtato.Seikyu.Presentation.FormEdit.LayoutEditor
{
    /// <summary>
    /// レイアウト編集エリアのプロパティ
    /// </summary>
    public partial class LayoutPropertyPopupViewModel : ChildViewModelBase
    {
        #region Private Method

        /// <summary>
        /// 罫線プロパティの取得
        /// </summary>
        private void SetBoxBorder()
        {
            // コントロールが選択された場合
            // すべてのコントロールが罫線プロパティを持つかどうか
            IsUseBoxBorder = SelectedControls.Count() != 0 && SelectedControls.All(c => c is IBoxBorder);

            // 罫線プロパティを持つ場合
            if (!IsUseBoxBorder)
                return;

            // 罫線プロパティのリスト
            List<IBoxBorder> boxBorders = SelectedControls.OfType<IBoxBorder>().ToList();

            // 左線設定取得
            // 色
            var leftLineColor = boxBorders[0].BoxBorder.LeftLineArgs.LineBrush;

            // Indexing boxBorders[0] cannot fail here, because IsUseBoxBorder required a non-empty
            // selection of IBoxBorder controls, so the list has the same count. Brushes are
            // compared after an as-cast to SolidColorBrush, so a brush of another type reaches
            // IsBrushEquals as null. The first control is part of All and is compared with itself,
            // so a single selected control simply shows its own values.
            if (boxBorders.All(c => IsBrushEquals(c.BoxBorder.LeftLineArgs.LineBrush as SolidColorBrush, leftLineColor as SolidColorBrush)))
                LeftLineBrush = leftLineColor;
            else
                LeftLineBrush = null;

            // テーマを使用するかどうか
            var isUseTheme = boxBorders[0].BoxBorder.LeftLineArgs.IsUseLineTheme;

            // The theme flag is nullable here: true or false when every control agrees, and null
            // when the selected controls disagree.
            if (boxBorders.All(c => c.BoxBorder.LeftLineArgs.IsUseLineTheme == isUseTheme))
                IsUseLeftLineTheme = isUseTheme;
            else
                IsUseLeftLineTheme = null;

            // 線タイプ
            var leftlineType = boxBorders[0].BoxBorder.LeftLineArgs.LineType;

            // Mixed line types fall back to LineType.No rather than null. The IsSet flag that
            // follows needs both merged values. For example, two controls with the same type but
            // red and blue brushes give LeftLineBrush null and so IsSetLeftLine false, and any
            // selection whose merged type is No also gives false.
            if (boxBorders.All(c => c.BoxBorder.LeftLineArgs.LineType == leftlineType))
                LeftLineType = leftlineType;
            else
                LeftLineType = Model.LineType.No;

            // 左線を設定するかどうか
            IsSetLeftLine = !(LeftLineType == Model.LineType.No) && LeftLineBrush != null;

            // 上線設定取得
            // 色
            var topLineColor = boxBorders[0].BoxBorder.TopLineArgs.LineBrush;

            // The top line repeats the left-line pattern, with its own reference values taken from
            // the first control.
            if (boxBorders.All(c => IsBrushEquals(c.BoxBorder.TopLineArgs.LineBrush as SolidColorBrush, topLineColor as SolidColorBrush)))
                TopLineBrush = topLineColor;
            else
                TopLineBrush = null;

            // テーマを使用するかどうか
            isUseTheme = boxBorders[0].BoxBorder.TopLineArgs.IsUseLineTheme;

            // isUseTheme is shared by every position, so it is reassigned from the first control's
            // top-line flag just above. Without that, this check would compare against the
            // left-line flag.
            if (boxBorders.All(c => c.BoxBorder.TopLineArgs.IsUseLineTheme == isUseTheme))
                IsUseTopLineTheme = isUseTheme;
            else
                IsUseTopLineTheme = null;

            // 線タイプ
            var topLineType = boxBorders[0].BoxBorder.TopLineArgs.LineType;

            // As with the left line, a disagreement sets No, which forces IsSetTopLine false
            // whatever the merged brush is.
            if (boxBorders.All(c => c.BoxBorder.TopLineArgs.LineType == topLineType))
                TopLineType = topLineType;
            else
                TopLineType = Model.LineType.No;

            // 上線を設定するかどうか
            IsSetTopLine = !(TopLineType == Model.LineType.No) && TopLineBrush != null;

            // 右線設定取得
            // 色
            var rightLine = boxBorders[0].BoxBorder.RightLineArgs.LineBrush;
            // The right line follows the same three checks, using the first control's
            // RightLineArgs values as the reference.
            if (boxBorders.All(c => IsBrushEquals(c.BoxBorder.RightLineArgs.LineBrush as SolidColorBrush, rightLine as SolidColorBrush)))
                RightLineBrush = rightLine;
            else
                RightLineBrush = null;

            // テーマを使用するかどうか
            isUseTheme = boxBorders[0].BoxBorder.RightLineArgs.IsUseLineTheme;

            // Right-line theme flag: the shared value when all controls agree, otherwise null.
            if (boxBorders.All(c => c.BoxBorder.RightLineArgs.IsUseLineTheme == isUseTheme))
                IsUseRightLineTheme = isUseTheme;
            else
                IsUseRightLineTheme = null;

            // 線タイプ
            var rightLineType = boxBorders[0].BoxBorder.RightLineArgs.LineType;

            // Mixed right-line types collapse to No before IsSetRightLine is derived from type and
            // brush.
            if (boxBorders.All(c => c.BoxBorder.RightLineArgs.LineType == rightLineType))
                RightLineType = rightLineType;
            else
                RightLineType = Model.LineType.No;

            // 右線を設定するかどうか
            IsSetRightLine = !(RightLineType == Model.LineType.No) && RightLineBrush != null;

            // 下線設定取得
            // 色
            var buttomLine = boxBorders[0].BoxBorder.ButtomLineArgs.LineBrush;
            // The bottom position reads the model's ButtomLineArgs but writes the view model's
            // Bottom properties. Both names refer to the same edge here.
            if (boxBorders.All(c => IsBrushEquals(c.BoxBorder.ButtomLineArgs.LineBrush as SolidColorBrush, buttomLine as SolidColorBrush)))
                BottomLineBrush = buttomLine;
            else
                BottomLineBrush = null;

            // テーマを使用するかどうか
            isUseTheme = boxBorders[0].BoxBorder.ButtomLineArgs.IsUseLineTheme;

            // Bottom-line theme flag, merged the same way and null on disagreement.
            if (boxBorders.All(c => c.BoxBorder.ButtomLineArgs.IsUseLineTheme == isUseTheme))
                IsUseBottomLineTheme = isUseTheme;
            else
                IsUseBottomLineTheme = null;

            // 線タイプ
            var buttomLineType = boxBorders[0].BoxBorder.ButtomLineArgs.LineType;

            // Bottom-line type, No on disagreement. IsSetBottomLine below needs this value and
            // BottomLineBrush to be set first.
            if (boxBorders.All(c => c.BoxBorder.ButtomLineArgs.LineType == buttomLineType))
                BottomLineType = buttomLineType;
            else
                BottomLineType = Model.LineType.No;

            // 下線を設定するかどうか
            IsSetBottomLine = !(BottomLineType == Model.LineType.No) && BottomLineBrush != null;

            // 左上コーナー線設定取得
            // 色
            var topLeftCornerLineColor = boxBorders[0].BoxBorder.TopLeftCornerLineArgs.LineBrush;
            // The four corner lines use the same merge rules as the edges, starting with the
            // top-left corner. Only the Args property read from each control and the view-model
            // properties written change.
            if (boxBorders.All(c => IsBrushEquals(c.BoxBorder.TopLeftCornerLineArgs.LineBrush as SolidColorBrush, topLeftCornerLineColor as SolidColorBrush)))
                TopLeftCornerLineBrush = topLeftCornerLineColor;
            else
                TopLeftCornerLineBrush = null;

            // テーマを使用するかどうか
            isUseTheme = boxBorders[0].BoxBorder.TopLeftCornerLineArgs.IsUseLineTheme;

            // Top-left corner theme flag, null when the selected controls differ.
            if (boxBorders.All(c => c.BoxBorder.TopLeftCornerLineArgs.IsUseLineTheme == isUseTheme))
                IsUseTopLeftCornerLineTheme = isUseTheme;
            else
                IsUseTopLeftCornerLineTheme = null;

            // 線タイプ
            var topLeftCornerLineType = boxBorders[0].BoxBorder.TopLeftCornerLineArgs.LineType;

            // Top-left corner type. The IsSet flag below is written with != rather than !(==), but
            // it follows the same rule as the edges.
            if (boxBorders.All(c => c.BoxBorder.TopLeftCornerLineArgs.LineType == topLeftCornerLineType))
                TopLeftCornerLineType = topLeftCornerLineType;
            else
                TopLeftCornerLineType = Model.LineType.No;

            // 左上コーナー線を設定するかどうか
            IsSetTopLeftCornerLine = (TopLeftCornerLineType != Model.LineType.No) && TopLeftCornerLineBrush != null;

            // 右上コーナー線設定取得
            // 色
            var topRightCornerLineColor = boxBorders[0].BoxBorder.TopRightCornerLineArgs.LineBrush;
            // The top-right corner brush is kept only if every control's brush matches the first
            // one's under IsBrushEquals.
            if (boxBorders.All(c => IsBrushEquals(c.BoxBorder.TopRightCornerLineArgs.LineBrush as SolidColorBrush, topRightCornerLineColor as SolidColorBrush)))
                TopRightCornerLineBrush = topRightCornerLineColor;
            else
                TopRightCornerLineBrush = null;

            // テーマを使用するかどうか
            isUseTheme = boxBorders[0].BoxBorder.TopRightCornerLineArgs.IsUseLineTheme;

            // Top-right corner theme flag, null on disagreement.
            if (boxBorders.All(c => c.BoxBorder.TopRightCornerLineArgs.IsUseLineTheme == isUseTheme))
                IsUseTopRightCornerLineTheme = isUseTheme;
            else
                IsUseTopRightCornerLineTheme = null;

            // 線タイプ
            var topRightCornerLineType = boxBorders[0].BoxBorder.TopRightCornerLineArgs.LineType;

            // Top-right corner type, No on disagreement, which also makes IsSetTopRightCornerLine
            // false.
            if (boxBorders.All(c => c.BoxBorder.TopRightCornerLineArgs.LineType == topRightCornerLineType))
                TopRightCornerLineType = topRightCornerLineType;
            else
                TopRightCornerLineType = Model.LineType.No;

            // 右上コーナー線を設定するかどうか
            IsSetTopRightCornerLine = (TopRightCornerLineType != Model.LineType.No) && TopRightCornerLineBrush != null;

            // 右下コーナー線設定取得
            // 色
            var buttomRightCornerLineColor = boxBorders[0].BoxBorder.ButtomRightCornerLineArgs.LineBrush;
            // The bottom-right corner reads ButtomRightCornerLineArgs and writes the
            // BottomRightCorner properties, with the same brush rule.
            if (boxBorders.All(c => IsBrushEquals(c.BoxBorder.ButtomRightCornerLineArgs.LineBrush as SolidColorBrush, buttomRightCornerLineColor as SolidColorBrush)))
                BottomRightCornerLineBrush = buttomRightCornerLineColor;
            else
                BottomRightCornerLineBrush = null;

            // テーマを使用するかどうか
            isUseTheme = boxBorders[0].BoxBorder.ButtomRightCornerLineArgs.IsUseLineTheme;

            // Bottom-right corner theme flag, null when the controls differ.
            if (boxBorders.All(c => c.BoxBorder.ButtomRightCornerLineArgs.IsUseLineTheme == isUseTheme))
                IsUseBottomRightCornerLineTheme = isUseTheme;
            else
                IsUseBottomRightCornerLineTheme = null;

            // 線タイプ
            var buttomRightCornerLineType = boxBorders[0].BoxBorder.ButtomRightCornerLineArgs.LineType;

            // Bottom-right corner type, No when the controls differ.
            if (boxBorders.All(c => c.BoxBorder.ButtomRightCornerLineArgs.LineType == buttomRightCornerLineType))
                BottomRightCornerLineType = buttomRightCornerLineType;
            else
                BottomRightCornerLineType = Model.LineType.No;

            // 右下コーナー線を設定するかどうか
            IsSetBottomRightCornerLine = (BottomRightCornerLineType != Model.LineType.No) && BottomRightCornerLineBrush != null;

            // 左下コーナー線設定取得
            // 色
            var buttomLeftCornerLineColor = boxBorders[0].BoxBorder.ButtomLeftCornerLineArgs.LineBrush;
            // The bottom-left corner is the last of the four corners and is merged the same way.
            if (boxBorders.All(c => IsBrushEquals(c.BoxBorder.ButtomLeftCornerLineArgs.LineBrush as SolidColorBrush, buttomLeftCornerLineColor as SolidColorBrush)))
                BottomLeftCornerLineBrush = buttomLeftCornerLineColor;
            else
                BottomLeftCornerLineBrush = null;

            // テーマを使用するかどうか
            isUseTheme = boxBorders[0].BoxBorder.ButtomLeftCornerLineArgs.IsUseLineTheme;

            // Bottom-left corner theme flag, null on disagreement.
            if (boxBorders.All(c => c.BoxBorder.ButtomLeftCornerLineArgs.IsUseLineTheme == isUseTheme))
                IsUseBottomLeftCornerLineTheme = isUseTheme;
            else
                IsUseBottomLeftCornerLineTheme = null;

            // 線タイプ
            var buttomLeftCornerLineType = boxBorders[0].BoxBorder.ButtomLeftCornerLineArgs.LineType;

            // Bottom-left corner type. Once its IsSet flag is written, all eight edge and corner
            // groups are up to date.
            if (boxBorders.All(c => c.BoxBorder.ButtomLeftCornerLineArgs.LineType == buttomLeftCornerLineType))
                BottomLeftCornerLineType = buttomLeftCornerLineType;
            else
                BottomLeftCornerLineType = Model.LineType.No;

            // 左下コーナー線を設定するかどうか
            IsSetBottomLeftCornerLine = (BottomLeftCornerLineType != Model.LineType.No) && BottomLeftCornerLineBrush != null;

            // 縦線設定取得
            // 縦線を使用するかどうか
            IsUseVerticalLine = boxBorders.All(c => c.BoxBorder.IsUseVerticalLine);

            // IsUseVerticalLine is true only when every selected control has its vertical line
            // enabled. A single control without it turns the vertical-line section off for the
            // whole selection.
            if (!IsUseVerticalLine)
            {
                // When the section is off, the brush and type are cleared, so they don't keep
                // values from an earlier selection.
                VerticalLineBrush = null;
                VerticalLineType = Model.LineType.No;
                // Returning here skips the vertical-line theme and IsSet assignments below, so
                // those two keep the values they held before this call. Every other group has
                // already been set, because the vertical line is handled last.
                return;
            }

            // 色
            var verticalLine = boxBorders[0].BoxBorder.VerticalLineArgs.LineBrush;
            // The vertical-line merge runs only when all controls use a vertical line, with the
            // same brush comparison as the edges.
            if (boxBorders.All(c => IsBrushEquals(c.BoxBorder.VerticalLineArgs.LineBrush as SolidColorBrush, verticalLine as SolidColorBrush)))
                VerticalLineBrush = verticalLine;
            else
                VerticalLineBrush = null;

            // テーマを使用するかどうか
            isUseTheme = boxBorders[0].BoxBorder.VerticalLineArgs.IsUseLineTheme;

            // Vertical-line theme flag, null when the controls disagree.
            if (boxBorders.All(c => c.BoxBorder.VerticalLineArgs.IsUseLineTheme == isUseTheme))
                IsUseVerticalLineTheme = isUseTheme;
            else
                IsUseVerticalLineTheme = null;

            // 線タイプ
            var verticalLineType = boxBorders[0].BoxBorder.VerticalLineArgs.LineType;

            // Vertical-line type, No on disagreement. IsSetVerticalLine then needs a type other
            // than No and a non-null merged brush.
            if (boxBorders.All(c => c.BoxBorder.VerticalLineArgs.LineType == verticalLineType))
                VerticalLineType = verticalLineType;
            else
                VerticalLineType = Model.LineType.No;

            // 縦線を設定するかどうか
            IsSetVerticalLine = !(VerticalLineType == Model.LineType.No) && VerticalLineBrush != null;
        }
        #endregion
    }
}
