/*
 * Lets the user print every page or a page-number range, and writes the resulting list of page
 * numbers into PrintPageControlJobInfo.PrintRange. Checking either radio button calls ApplyRange,
 * which rebuilds the list from the current controls. Editing a text box also calls it while the
 * range option is on, and focusing a box selects the range option first. ResetPageRange rewrites
 * the boxes with _isResetting set, so the text changes it causes write nothing, and then applies
 * the range once at the end. Page numbers are 1-based and are always kept within 1..PageCount.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Obtato.CommonApp.Print.OutputDevice.Controls
{
    /// <summary>
    /// 印刷範囲 (すべてのページ、またはページ番号の範囲) を選ぶコントロール。選ばれた範囲をジョブの情報に書き込む。
    /// </summary>
    public class PrintPageControl : PrintControlBase
    {
        private readonly RadioButton _all = new RadioButton { Content = "すべてのページ", IsChecked = true };
        private readonly RadioButton _range = new RadioButton { Content = "ページ指定", Margin = new Thickness(0, 4, 0, 0) };
        private readonly TextBox _from = new TextBox { Width = 50 };
        private readonly TextBox _to = new TextBox { Width = 50 };
        /// <summary>
        /// True while ResetPageRange rewrites the text boxes; ApplyRange returns early for that
        /// whole time.
        /// </summary>
        private bool _isResetting;

        public PrintPageControl(IPrintControlContext context)
            : base(context)
        {
            var rangePanel = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(16, 4, 0, 0) };
            rangePanel.Children.Add(_from);
            rangePanel.Children.Add(new TextBlock { Text = " ～ ", VerticalAlignment = VerticalAlignment.Center });
            rangePanel.Children.Add(_to);
            var body = new StackPanel();
            body.Children.Add(_all);
            body.Children.Add(_range);
            body.Children.Add(rangePanel);
            SetBody("印刷範囲", body);

            _all.Checked += (s, e) => ApplyRange();
            _range.Checked += (s, e) => ApplyRange();
            _from.TextChanged += (s, e) => { if (_range.IsChecked == true) ApplyRange(); };
            _to.TextChanged += (s, e) => { if (_range.IsChecked == true) ApplyRange(); };
            // Typing into a box implies a range; checking _range raises Checked, which applies the
            // range.
            _from.GotKeyboardFocus += (s, e) => _range.IsChecked = true;
            _to.GotKeyboardFocus += (s, e) => _range.IsChecked = true;
        }

        /// <summary>
        /// 範囲を書き込むジョブの情報
        /// </summary>
        public IPrintPageControlJobInfo PrintPageControlJobInfo { get; set; }

        /// <summary>
        /// 範囲を文書のページ数に合わせ直す。all が true のときは「すべてのページ」を選んで 1 ページ目から最後のページまでにする。
        /// false のときは選ばれている範囲を文書のページ数の中に収める。
        /// </summary>
        public void ResetPageRange(bool all)
        {
            var pageCount = PageCount;
            _isResetting = true;
            try
            {
                if (all)
                {
                    _all.IsChecked = true;
                    _from.Text = "1";
                    _to.Text = pageCount.ToString();
                }
                else
                {
                    // Text that does not parse falls back to 1 for the start and to the last page
                    // for the end, and is then clamped: with 5 pages, "abc" and "9" become 1 and
                    // 5.
                    _from.Text = Clamp(ParseOr(_from.Text, 1), pageCount).ToString();
                    _to.Text = Clamp(ParseOr(_to.Text, pageCount), pageCount).ToString();
                }
            }
            finally
            {
                _isResetting = false;
            }
            ApplyRange();
        }

        /// <summary>
        /// At least 1, even without job info or for an empty document, so the ranges built from it
        /// are never empty.
        /// </summary>
        private int PageCount
        {
            get { return PrintPageControlJobInfo == null ? 1 : Math.Max(1, PrintPageControlJobInfo.PageCount); }
        }

        /// <summary>
        /// Writes the chosen pages to the job information: every page, or from..to within the document
        /// (a reversed range is read the other way round).
        /// </summary>
        private void ApplyRange()
        {
            if (_isResetting || PrintPageControlJobInfo == null)
                return;
            var pageCount = PageCount;
            if (_all.IsChecked == true)
            {
                PrintPageControlJobInfo.PrintRange = Enumerable.Range(1, pageCount).ToList();
                return;
            }
            // With 10 pages, from "7" and to "3" give from 7 and to 3, which are swapped to 3..7
            // and yield 3, 4, 5, 6, 7.
            var from = Clamp(ParseOr(_from.Text, 1), pageCount);
            var to = Clamp(ParseOr(_to.Text, pageCount), pageCount);
            if (from > to)
            {
                var swap = from;
                from = to;
                to = swap;
            }
            PrintPageControlJobInfo.PrintRange = Enumerable.Range(from, to - from + 1).ToList();
        }

        private static int ParseOr(string text, int fallback)
        {
            int value;
            return int.TryParse(text, out value) ? value : fallback;
        }

        /// <summary>
        /// Keeps the value within 1..pageCount; pageCount is never below 1 here because PageCount
        /// returns at least 1.
        /// </summary>
        private static int Clamp(int value, int pageCount)
        {
            return Math.Min(Math.Max(value, 1), pageCount);
        }
    }
}
