using System.Windows;
using System.Windows.Controls;

namespace Obtato.CommonApp.Print.OutputDevice.Controls
{
    /// <summary>
    /// 印刷設定のコントロールの基底。見出しと中身を縦に並べる。
    /// </summary>
    public abstract class PrintControlBase : UserControl
    {
        /// <summary>
        /// コントロールの配置
        /// </summary>
        public enum ControlStyleMode
        {
            /// <summary>タブの中に縦に並べる配置 (見出しの下に中身)</summary>
            Tabbed,
        }

        /// <summary>
        /// 印刷設定から出すダイアログやメッセージのタイトル
        /// </summary>
        public static string DialogTitle { get; set; }

        protected PrintControlBase(IPrintControlContext context)
        {
            Context = context;
        }

        /// <summary>
        /// 共有する設定
        /// </summary>
        internal IPrintControlContext Context { get; }

        /// <summary>
        /// Lays the control out as a bold header over its body.
        /// </summary>
        protected void SetBody(string header, UIElement body)
        {
            var panel = new StackPanel();
            panel.Children.Add(new TextBlock { Text = header, FontWeight = FontWeights.Bold, Margin = new Thickness(0, 0, 0, 4) });
            panel.Children.Add(body);
            Content = panel;
        }

        /// <summary>
        /// Shows the current settings again.
        /// </summary>
        internal virtual void Refresh()
        {
        }
    }
}
