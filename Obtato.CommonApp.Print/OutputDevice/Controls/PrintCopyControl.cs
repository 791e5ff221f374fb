using System.Windows.Controls;

namespace Obtato.CommonApp.Print.OutputDevice.Controls
{
    /// <summary>
    /// 部数 (1～999) を入力するコントロール
    /// </summary>
    public class PrintCopyControl : PrintControlBase
    {
        private const int MaxCopies = 999;
        private readonly TextBox _copies = new TextBox { Width = 50, HorizontalAlignment = System.Windows.HorizontalAlignment.Left };
        private bool _isRefreshing;

        public PrintCopyControl(IPrintControlContext context)
            : base(context)
        {
            SetBody("部数", _copies);
            _copies.TextChanged += Copies_TextChanged;
            _copies.LostFocus += (s, e) => Refresh();
            Refresh();
        }

        internal override void Refresh()
        {
            _isRefreshing = true;
            try
            {
                _copies.Text = Context.Copies.ToString();
            }
            finally
            {
                _isRefreshing = false;
            }
        }

        /// <summary>
        /// A number from 1 to 999 is taken at once; anything else is put back to the current count when focus leaves.
        /// </summary>
        private void Copies_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (_isRefreshing)
                return;
            int copies;
            if (int.TryParse(_copies.Text, out copies) && copies >= 1 && copies <= MaxCopies)
            {
                Context.Copies = copies;
                Context.Save();
            }
        }
    }
}
