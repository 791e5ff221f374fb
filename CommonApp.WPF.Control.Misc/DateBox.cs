/*
 * Holds a nullable date in a text box. Typed text reaches Date only when keyboard focus leaves the
 * control or Enter is pressed, and any change of Date or Format rewrites Text through ShowDate.
 * CommitText parses with TryParseDate, which tries Western patterns first, then Japanese-era
 * patterns, then month-day patterns. A parsed date earlier than BOP is refused, and the current
 * Date is shown again. A grey watermark sits on the adorner layer while the text is empty and
 * focus is elsewhere; UpdateWatermark reruns on load, visibility, focus, text and
 * watermark-property changes. IsActive mirrors keyboard focus within and raises IsActiveChanged.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace Obtato.CommonApp.WPF.Control.Misc
{
    /// <summary>
    /// 日付の表示形式
    /// </summary>
    public enum DEF
    {
        /// <summary>西暦 年/月/日 (2019/04/01)</summary>
        YMD,
        /// <summary>和暦 元号年/月/日 (平成31/04/01)</summary>
        EMD,
    }

    /// <summary>
    /// 日付を入力するテキストボックス。入力した文字列はフォーカスを失ったときか Enter で Date に確定し、
    /// Date は Format の形式で表示する。空欄のときは Watermark を薄く表示する。
    /// </summary>
    public class DateBox : TextBox
    {
        /// <summary>
        /// Shared by formatting and parsing of era dates: ja-JP with its calendar replaced by
        /// JapaneseCalendar, so "gg" yields the era name and "y" the year within that era.
        /// </summary>
        private static readonly CultureInfo JapaneseEraCulture = CreateJapaneseEraCulture();

        /// <summary>
        /// Two-way by default, so a bound source receives the date that CommitText settles on;
        /// OnDateChanged then rewrites the text.
        /// </summary>
        public static readonly DependencyProperty DateProperty =
            DependencyProperty.Register("Date", typeof(DateTime?), typeof(DateBox),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnDateChanged));

        /// <summary>
        /// Format only decides how Date is shown; TryParseDate accepts every pattern whatever
        /// Format is.
        /// </summary>
        public static readonly DependencyProperty FormatProperty =
            DependencyProperty.Register("Format", typeof(DEF), typeof(DateBox), new PropertyMetadata(DEF.YMD, OnFormatChanged));

        public static readonly DependencyProperty WatermarkProperty =
            DependencyProperty.Register("Watermark", typeof(string), typeof(DateBox), new PropertyMetadata(string.Empty, OnWatermarkStateChanged));

        public static readonly DependencyProperty HideWatermarkIfVisibilityIsHiddenProperty =
            DependencyProperty.Register("HideWatermarkIfVisibilityIsHidden", typeof(bool), typeof(DateBox), new PropertyMetadata(false, OnWatermarkStateChanged));

        /// <summary>
        /// Only this class can set IsActive, through the key; other code can only read
        /// IsActiveProperty.
        /// </summary>
        private static readonly DependencyPropertyKey IsActivePropertyKey =
            DependencyProperty.RegisterReadOnly("IsActive", typeof(bool), typeof(DateBox), new PropertyMetadata(false, OnIsActiveChanged));

        public static readonly DependencyProperty IsActiveProperty = IsActivePropertyKey.DependencyProperty;

        /// <summary>
        /// Non-null exactly while an adorner created here is in the adorner layer; UpdateWatermark
        /// and RemoveWatermark keep this in step.
        /// </summary>
        private WatermarkAdorner _watermark;

        public DateBox()
        {
            // With DateTime.MinValue as the lower bound, every parsed date passes the BOP check
            // until a caller raises it.
            BOP = DateTime.MinValue;
            // The adorner layer can only be found once the control is in a loaded tree, so the
            // watermark is first created on Loaded and taken off the layer on Unloaded.
            Loaded += (s, e) => UpdateWatermark();
            Unloaded += (s, e) => RemoveWatermark();
            IsVisibleChanged += (s, e) => UpdateWatermark();
        }

        /// <summary>
        /// 入力値。空欄のときは null。
        /// </summary>
        public DateTime? Date
        {
            get { return (DateTime?)GetValue(DateProperty); }
            set { SetValue(DateProperty, value); }
        }

        public DEF Format
        {
            get { return (DEF)GetValue(FormatProperty); }
            set { SetValue(FormatProperty, value); }
        }

        /// <summary>
        /// 空欄のときに表示する案内文字列
        /// </summary>
        public string Watermark
        {
            get { return (string)GetValue(WatermarkProperty); }
            set { SetValue(WatermarkProperty, value); }
        }

        /// <summary>
        /// true のとき、Visibility が Hidden の間は案内文字列も表示しない (案内文字列は装飾層に描くので、既定では残る)。
        /// </summary>
        public bool HideWatermarkIfVisibilityIsHidden
        {
            get { return (bool)GetValue(HideWatermarkIfVisibilityIsHiddenProperty); }
            set { SetValue(HideWatermarkIfVisibilityIsHiddenProperty, value); }
        }

        /// <summary>
        /// 入力できる最初の日付。これより前の日付を入力したときは元の日付に戻す。
        /// </summary>
        public DateTime BOP { get; set; }

        /// <summary>
        /// true のとき、Enter で入力を確定して次のコントロールへフォーカスを移す。
        /// </summary>
        public bool ReturnToMoveFocus { get; set; }

        /// <summary>
        /// フォーカスがこのコントロールの中にある間 true。
        /// </summary>
        public bool IsActive
        {
            get { return (bool)GetValue(IsActiveProperty); }
        }

        /// <summary>
        /// IsActive が変わったときに発生する。
        /// </summary>
        public event DependencyPropertyChangedEventHandler IsActiveChanged;

        /// <summary>
        /// When focus leaves (new value false), the text is committed before IsActive changes, so
        /// IsActiveChanged handlers already see the final Date; the watermark is rechecked last
        /// because it depends on focus.
        /// </summary>
        protected override void OnIsKeyboardFocusWithinChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnIsKeyboardFocusWithinChanged(e);
            if (!(bool)e.NewValue)
                CommitText();
            SetValue(IsActivePropertyKey, (bool)e.NewValue);
            UpdateWatermark();
        }

        /// <summary>
        /// Enter commits in the preview phase, before the base text box handles the key. With
        /// ReturnToMoveFocus the focus change runs CommitText once more through
        /// OnIsKeyboardFocusWithinChanged, and Handled stops the key going further.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                CommitText();
                if (ReturnToMoveFocus)
                {
                    MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                    e.Handled = true;
                }
            }
            base.OnPreviewKeyDown(e);
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            UpdateWatermark();
        }

        /// <summary>
        /// Passes the dependency-property arguments straight to the event, so handlers get both the
        /// old and the new IsActive value.
        /// </summary>
        private static void OnIsActiveChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var box = (DateBox)d;
            box.IsActiveChanged?.Invoke(box, e);
        }

        private static void OnDateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DateBox)d).ShowDate();
        }

        private static void OnFormatChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DateBox)d).ShowDate();
        }

        private static void OnWatermarkStateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DateBox)d).UpdateWatermark();
        }

        /// <summary>
        /// Replaces the whole text, discarding any uncommitted typing; the text change also reruns
        /// UpdateWatermark through OnTextChanged.
        /// </summary>
        private void ShowDate()
        {
            Text = FormatDate(Date, Format);
        }

        /// <summary>
        /// Turns the typed text into Date. Empty text clears the date; text that is no date, or a date before BOP,
        /// puts the current date back on display.
        /// </summary>
        private void CommitText()
        {
            // Whitespace-only text counts as empty and clears Date.
            var text = (Text ?? string.Empty).Trim();
            if (text.Length == 0)
            {
                Date = null;
                return;
            }
            DateTime date;
            // Example: with BOP at 2020/01/01, "2019/12/31" parses but fails the bound, so control
            // drops to ShowDate and the previous Date's text returns.
            if (TryParseDate(text, out date) && date >= BOP)
            {
                // A dependency property raises no change callback when the same value is set
                // again, so for an equal date ShowDate is called directly to normalise the text,
                // e.g. "2019-4-1" back to "2019/04/01".
                if (Date == date)
                    ShowDate();
                else
                    Date = date;
                return;
            }
            ShowDate();
        }

        private static string FormatDate(DateTime? date, DEF format)
        {
            if (!date.HasValue)
                return string.Empty;
            // Dates earlier than the JapaneseCalendar's minimum supported date have no era form,
            // so they fall through to the Western format even when Format is EMD.
            if (format == DEF.EMD && date.Value >= JapaneseEraCulture.DateTimeFormat.Calendar.MinSupportedDateTime)
                return date.Value.ToString("ggyy/MM/dd", JapaneseEraCulture);
            // InvariantCulture keeps "/" as the separator, since "/" in a custom format pattern
            // stands for the culture's date separator.
            return date.Value.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Single M and d accept one or two digits, so "2019/4/1" and "2019/04/01" both parse;
        /// "yyyyMMdd" needs exactly eight digits, as in "20190401".
        /// </summary>
        private static readonly string[] WesternFormats = { "yyyy/M/d", "yyyy-M-d", "yyyy.M.d", "yyyyMMdd", "yyyy年M月d日" };
        private static readonly string[] EraFormats = { "ggy/M/d", "ggy年M月d日", "ggy.M.d" };
        /// <summary>
        /// "MMdd" needs four digits, e.g. "0401"; the year is supplied after parsing.
        /// </summary>
        private static readonly string[] MonthDayFormats = { "M/d", "MMdd", "M月d日" };

        private static bool TryParseDate(string text, out DateTime date)
        {
            // The first pattern group that matches wins, so a text that fits a Western pattern is
            // never read as an era or month-day date.
            if (DateTime.TryParseExact(text, WesternFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                return true;
            if (DateTime.TryParseExact(text, EraFormats, JapaneseEraCulture, DateTimeStyles.None, out date))
                return true;
            // A month and day alone fall in the current year.
            if (DateTime.TryParseExact(text, MonthDayFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
            {
                // Rebuilds the date at midnight from today's year and the parsed month and day.
                date = new DateTime(DateTime.Today.Year, date.Month, date.Day);
                return true;
            }
            return false;
        }

        private static CultureInfo CreateJapaneseEraCulture()
        {
            var culture = new CultureInfo("ja-JP");
            culture.DateTimeFormat.Calendar = new JapaneseCalendar();
            return culture;
        }

        /// <summary>
        /// All five conditions must hold, e.g. a non-empty Watermark, empty Text, focus elsewhere,
        /// a loaded control, and either the flag off or Visibility being Visible.
        /// </summary>
        private void UpdateWatermark()
        {
            var show = !string.IsNullOrEmpty(Watermark)
                && string.IsNullOrEmpty(Text)
                && !IsKeyboardFocusWithin
                && IsLoaded
                && !(HideWatermarkIfVisibilityIsHidden && Visibility != Visibility.Visible);
            if (!show)
            {
                RemoveWatermark();
                return;
            }
            // An existing adorner is only redrawn, so changes to Watermark or font show without
            // adding a second adorner.
            if (_watermark != null)
            {
                _watermark.InvalidateVisual();
                return;
            }
            var layer = AdornerLayer.GetAdornerLayer(this);
            // Without a layer nothing is created; a later trigger such as Loaded or a text change
            // tries again.
            if (layer == null)
                return;
            _watermark = new WatermarkAdorner(this);
            layer.Add(_watermark);
        }

        /// <summary>
        /// _watermark is cleared even when no layer is found any more, so the next UpdateWatermark
        /// builds a fresh adorner.
        /// </summary>
        private void RemoveWatermark()
        {
            if (_watermark == null)
                return;
            var layer = AdornerLayer.GetAdornerLayer(this);
            if (layer != null)
                layer.Remove(_watermark);
            _watermark = null;
        }

        /// <summary>
        /// Draws the watermark text in grey inside the box's padding.
        /// </summary>
        private sealed class WatermarkAdorner : Adorner
        {
            private readonly DateBox _box;

            public WatermarkAdorner(DateBox box) : base(box)
            {
                _box = box;
                // The adorner lies over the text box, and turning off hit testing lets clicks
                // reach the box underneath.
                IsHitTestVisible = false;
            }

            protected override void OnRender(DrawingContext drawingContext)
            {
                var typeface = new Typeface(_box.FontFamily, _box.FontStyle, _box.FontWeight, _box.FontStretch);
                var text = new FormattedText(_box.Watermark, CultureInfo.CurrentUICulture, _box.FlowDirection, typeface,
                    _box.FontSize, Brushes.Gray, VisualTreeHelper.GetDpi(_box).PixelsPerDip);
                // The text starts inside the border and padding, plus two device-independent units
                // to the right. Max(1, …) keeps the size limits positive when the box is smaller
                // than these insets.
                var left = _box.Padding.Left + _box.BorderThickness.Left + 2;
                var top = _box.Padding.Top + _box.BorderThickness.Top;
                text.MaxTextWidth = Math.Max(1, _box.ActualWidth - left);
                text.MaxTextHeight = Math.Max(1, _box.ActualHeight - top);
                drawingContext.DrawText(text, new Point(left, top));
            }
        }
    }
}
