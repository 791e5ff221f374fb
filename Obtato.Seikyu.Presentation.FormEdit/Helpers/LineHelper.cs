/*
 * Turns a stored LineInfo back into on-screen line settings, the reverse of
 * LineArgsViewModelHelper.ToLine.
 */
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents;

namespace Obtato.Seikyu.Presentation.FormEdit.Helpers
{
    /// <summary>
    /// 保存されている線の情報 (LineInfo) を画面用の LineArgsViewModel にする
    /// </summary>
    public static class LineHelper
    {
        /// <summary>
        /// 線の情報から画面用の線の設定を作る。色の無い線は透明になる。
        /// </summary>
        public static LineArgsViewModel ToLineArgsViewModel(this LineInfo line)
        {
            var args = new LineArgsViewModel();
            // A null line still gives a new LineArgsViewModel with its default values, so callers
            // never get null. ToLine, by contrast, maps null to null.
            if (line == null)
            {
                return args;
            }

            args.LineBrush = line.Color.ToBrush();
            args.LineType = line.LineType;
            args.IsUseLineTheme = line.UseLineTheme;
            return args;
        }
    }
}
