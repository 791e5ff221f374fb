using System;

namespace Obtato.Seikyu.Model
{
    /// <summary>
    /// 罫線の情報(色、線種、線のテーマを使うか)。
    /// 旧版では Line という名前だったが、WPF の System.Windows.Shapes.Line と同じ名前空間で使われるため LineInfo とする。
    /// </summary>
    [Serializable]
    public class LineInfo
    {
        public ColorInfo Color { get; set; }
        public LineType LineType { get; set; }
        public bool UseLineTheme { get; set; }
    }
}
