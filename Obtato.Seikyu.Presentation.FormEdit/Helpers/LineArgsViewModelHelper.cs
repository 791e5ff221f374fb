/*
 * Turns the on-screen line settings into the LineInfo that is stored. LineHelper does the reverse.
 */
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents;

namespace Obtato.Seikyu.Presentation.FormEdit.Helpers
{
    /// <summary>
    /// 画面用の線の設定 (LineArgsViewModel) を保存用の LineInfo にする
    /// </summary>
    public static class LineArgsViewModelHelper
    {
        /// <summary>
        /// 画面用の線の設定から保存用の線の情報を作る。設定が無ければ null。
        /// </summary>
        public static LineInfo ToLine(this LineArgsViewModel args)
        {
            // A null settings object gives null rather than a default line. Otherwise the brush
            // (through ToColorInfo), the line type and the theme flag are copied.
            if (args == null)
            {
                return null;
            }

            return new LineInfo
            {
                Color = args.LineBrush.ToColorInfo(),
                LineType = args.LineType,
                UseLineTheme = args.IsUseLineTheme,
            };
        }
    }
}
