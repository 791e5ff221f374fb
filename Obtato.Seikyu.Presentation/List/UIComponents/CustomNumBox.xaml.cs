/*
 * Wraps the inner numeric box numBoxEx in a user control. The CheckLength, DecimalDigit and Value
 * dependency properties each push a changed value into numBoxEx through their change callbacks. In
 * the other direction, the text-changed handler parses the typed text and writes it back into
 * Value, which then feeds numBoxEx again.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Obtato.CommonApp.WPF.Control.Misc;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.BizLogic.Media;
using YControl = Obtato.CommonApp.WPF.Control;
using YClcMisc= Obtato.CommonApp.WPF.Control.Misc;

namespace Obtato.Seikyu.Presentation.List.UIComponents
{
    /// <summary>
    /// CustomNumBox.xaml の相互作用ロジック
    /// </summary>
    public partial class CustomNumBox : UserControl
    {
        public CustomNumBox()
        {
            InitializeComponent();
        }

        #region 依存プロパティ
        /// <summary>
        /// Defaults to 0. WPF calls the callback only when the value changes, so numBoxEx keeps its
        /// own setting until this property is given a different value.
        /// </summary>
        public static readonly DependencyProperty CheckLengthProperty =
            DependencyProperty.Register("CheckLength", typeof(int),
                typeof(CustomNumBox),
                new UIPropertyMetadata(0, new PropertyChangedCallback(CheckLengthChangedCallBack)));

        public int CheckLength
        {
            get { return (int)GetValue(CheckLengthProperty); }
            set { SetValue(CheckLengthProperty, value); }
        }

        private static void CheckLengthChangedCallBack(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CustomNumBox Inst = d as CustomNumBox;
            Inst.UpdateToNumBoxCheckLenght((int)e.NewValue);
        }

        private void UpdateToNumBoxCheckLenght(int val)
        {
            this.numBoxEx.CheckLength = val;
        }

        public static readonly DependencyProperty DecimalDigitProperty =
            DependencyProperty.Register("DecimalDigit", typeof(int),
                typeof(CustomNumBox),
                new UIPropertyMetadata(0, new PropertyChangedCallback(DecimalDigitChangedCallBack)));

        public int DecimalDigit
        {
            get { return (int)GetValue(DecimalDigitProperty); }
            set { SetValue(DecimalDigitProperty, value); }
        }

        private static void DecimalDigitChangedCallBack(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CustomNumBox Inst = d as CustomNumBox;
            Inst.UpdateToNumBoxDecimalDigit((int)e.NewValue);
        }

        private void UpdateToNumBoxDecimalDigit(int val)
        {
            this.numBoxEx.DecimalDigit = val;
        }

        /// <summary>
        /// Defaults to null, which is also what empty or unparsable text produces.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(decimal?),
                typeof(CustomNumBox),
                new UIPropertyMetadata(null, new PropertyChangedCallback(ValueChangedCallBack)));

        public decimal? Value
        {
            get { return (decimal?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        private static void ValueChangedCallBack(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CustomNumBox Inst = d as CustomNumBox;
            Inst.UpdateToNumBoxValue((decimal?)e.NewValue);
        }

        private void UpdateToNumBoxValue(decimal? val)
        {

            this.numBoxEx.Value = val;
        }



        #endregion

        /// <summary>
        /// Text that fails to parse, such as an empty box, is stored as null. Value is first set to
        /// decimal.MaxValue so that the second assignment differs from the current value unless tmp
        /// is decimal.MaxValue itself. That makes ValueChangedCallBack run and write tmp back into
        /// numBoxEx even when tmp equals the previous Value.
        /// </summary>
        private void textbox1_TextChanged(object sender, TextChangedEventArgs e)
        {
            var textbox1 = sender as NumBoxBase;

            //保存値
            decimal? tmp = TryParseNullable(textbox1.Text);
            //親要素を取得
            DependencyObjectHelper.GetParentObject<NumBox>(sender as DependencyObject);

            //一旦値を変える
            this.Value = decimal.MaxValue;
            this.Value = tmp;
        }

        /// <summary>
        /// Parses with decimal.TryParse and the current culture, so "12.5" gives 12.5, while "abc"
        /// or "" gives null instead of throwing.
        /// </summary>
        private static decimal? TryParseNullable(string val)
        {
            decimal result;
            return decimal.TryParse(val, out result) ? result : (decimal?)null;

        }
    }
}
