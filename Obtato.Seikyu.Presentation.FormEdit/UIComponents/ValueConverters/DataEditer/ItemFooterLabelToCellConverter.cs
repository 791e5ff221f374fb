/*
 * Turns a layout control view model into an AdjustText for a footer cell, styled from the view
 * model's text-style properties. The converter parameter selects what the text shows. "Label"
 * binds to the Text of the data context of the nearest DetailsTableRow. Any other value builds a
 * one-way MultiBinding of an amount under ParentContent plus the view model's comma, prefix,
 * suffix and negation settings, formatted by one of two shared number converters. "Gensenzei" and
 * "ConsumptionTax" also bind the tax counting setting and use the tax-aware converter.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Unity;
using Obtato.Seikyu.BizLogic.DI;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents;
using Obtato.Seikyu.Presentation.FormEdit.UIComponents.DetailsTable;
using Obtato.Seikyu.PresentationCore.Controls;
using Obtato.Seikyu.Presentation.FormEdit.UIComponents.ValueConverters.PrintViewer;

namespace Obtato.Seikyu.Presentation.FormEdit.UIComponents.ValueConverters.DataEditer {
    /// <summary>
    /// LayoutControlViewModel型からControlへ変換する変換実装クラス
    /// </summary>
    [ValueConversion(typeof(LayoutControlViewModel), typeof(FrameworkElement))]
    public class ItemFooterLabelToCellConverter : IValueConverter {

        /// <summary>
        /// ロガークラス
        /// </summary>
        private static readonly Slf.ILogger _logger = UnitySingleton
            .Instance
            .Container
            .Resolve<Slf.ILogger>();

        /// <summary>
        /// 変換処理ヘルパークラス
        /// </summary>
        private static readonly ViewModelToControlHelper _helper = UnitySingleton.Instance
                                                                                 .Container
                                                                                 .Resolve<ViewModelToControlHelper>();

        /// <summary>
        /// テキスト部分のマージン
        /// </summary>
        private static readonly Thickness _adjustTextMargin = new Thickness(5, 0, 5, 0);
        /// <summary>
        /// One instance of each number-formatting converter is shared by every MultiBinding this
        /// class builds.
        /// </summary>
        private static readonly NumFormatToDisplayTextConverter _numFormatToDisplayTextConverter = new NumFormatToDisplayTextConverter();
        private static readonly NumFormatWithTaxCountingToDisplayTextConverter _numFormatWithTaxCountinToDisplayTextConverter = new NumFormatWithTaxCountingToDisplayTextConverter();
        /// <summary>
        /// LayoutControlViewModel型からControlへ変換するメソッド
        /// </summary>
        /// <param name="value">バインディングしてきた元のオブジェクト</param>
        /// <param name="targetType">バインディング先のType</param>
        /// <param name="parameter">表示種別</param>
        /// <param name="culture">未使用</param>
        /// <returns>LayoutControlViewModel型のオブジェクトをFrmaeworkElement型に変換したオブジェクト</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {

            // Values that are not a LayoutControlViewModel, including null, return
            // Binding.DoNothing.
            LayoutControlViewModel vm = value as LayoutControlViewModel;
            if (vm == null)
                return Binding.DoNothing;

            // The converter parameter is required: ToString is called on it, so a null parameter
            // throws here.
            return CreateAdjustText(vm, parameter.ToString());
        }

        /// <summary>
        /// 変換実装を持たないので使用できない
        /// </summary>
        /// <param name="value">バインディング先のオブジェクト</param>
        /// <param name="targetType">バインディング元のType</param>
        /// <param name="parameter">未使用</param>
        /// <param name="culture">未使用</param>
        /// <returns>なし（常にNotImplementedExceptionをスローする）</returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            throw new NotImplementedException();
        }

        #region private メソッド

        /// <summary>
        /// テキスト表示コントロールを生成する
        /// </summary>
        /// <param name="dataContext">バインディングコレクション</param>
        /// <returns>AdjustText</returns>
        public AdjustText CreateAdjustText(object dataContext, string type) {
            // The text is not focusable and has fixed left and right margins of 5.
            AdjustText adjustText = new AdjustText() {
                DataContext = dataContext,
                IsTabStop = false,
                Focusable = false,
                TextMargin = _adjustTextMargin
            };

            // テキストのスタイルをXamlファイルから移植
            ITextStyle text = dataContext as ITextStyle;
            // Style values are assigned rather than bound, so later changes to the view model's
            // font settings do not reach this control. A context without ITextStyle keeps the
            // AdjustText defaults.
            if (text != null) {
                adjustText.FontSize = text.FontSize;
                adjustText.FontFamily = text.FontFamily;
                adjustText.Foreground = text.Foreground;
                adjustText.FontWeight = text.IsBold ? System.Windows.FontWeights.Bold : System.Windows.FontWeights.Normal;
                adjustText.FontStyle = text.IsItalic ? System.Windows.FontStyles.Italic : System.Windows.FontStyles.Normal;
                adjustText.IsUnderLine = text.IsUnderline;
                adjustText.TextVerticalAlignment = text.VerticalAlignment;
                adjustText.TextHorizontalAlignment = text.HorizontalAlignment;
            }

            // データと表示テキストをバインド
            SetAdjustTextBinding(adjustText, type);

            return adjustText;
        }

        private void SetAdjustTextBinding(AdjustText adjustText, string type) {
            // The comparison is exact and case-sensitive. Only "Label" shows row text; every other
            // string is treated as an amount type.
            if (type == "Label") {
                //  テキストへのバインド
                adjustText.SetBinding(AdjustText.TextProperty, CreateDisplayTextBinding(adjustText.DataContext));
                return;
            }
            adjustText.SetBinding(AdjustText.TextProperty, CreateNumTextBinding(adjustText.DataContext,type));
        }

        /// <summary>
        /// The value, comma, prefix, suffix and negate bindings all read from the same data context
        /// and are all one-way.
        /// </summary>
        private BindingBase CreateNumTextBinding(object dataContext,string type) {
            Binding valueBinding = new Binding();
            valueBinding.Source = dataContext;
            valueBinding.Mode = BindingMode.OneWay;
            // Each type names one amount under ParentContent. An unmatched type leaves Path unset,
            // and a Binding with a source but no path yields the source object itself.
            switch(type){
                case "ConsumptionTax":
                    valueBinding.Path = new PropertyPath("ParentContent.ConsumptionTax.Value");
                    break;

                case "Gensenzei":
                    valueBinding.Path = new PropertyPath("ParentContent.GensenZeigaku.Value");
                    break;

                case "TotalWithoutTax":
                    valueBinding.Path = new PropertyPath("ParentContent.TotalWithoutTax.Value");
                    break;
                //  税計算区分が外税の場合の税率別集計欄バインドパス
                case "ItemReduceFooterTax10Amount":
                    valueBinding.Path = new PropertyPath("ParentContent.TaxRate10Amount.Value");
                    break;
                case"ItemReduceFooterTax8Amount":
                    valueBinding.Path = new PropertyPath("ParentContent.TaxRate8Amount.Value");
                    break;
                case "ItemReduceFooterTax5Amount":
                    valueBinding.Path = new PropertyPath("ParentContent.TaxRate5Amount.Value");
                    break;
                case "ItemReduceFooterTax0Amount":
                    valueBinding.Path = new PropertyPath("ParentContent.TaxRate0Amount.Value");
                    break;
                case "ItemReduceFooterReduceTax8Amount":
                    valueBinding.Path = new PropertyPath("ParentContent.ReduceTaxRate8Amount.Value");
                    break;
                //  税計算区分が内税または内外非課税の場合の税率別集計欄バインドパス
                case "ItemReduceFooterConsumptionTax10Amount":
                    valueBinding.Path = new PropertyPath("ParentContent.ConsumptionTaxRate10Amount.Value");
                    break;
                case "ItemReduceFooterConsumptionTax8Amount":
                    valueBinding.Path = new PropertyPath("ParentContent.ConsumptionTaxRate8Amount.Value");
                    break;
                case "ItemReduceFooterConsumptionTax5Amount":
                    valueBinding.Path = new PropertyPath("ParentContent.ConsumptionTaxRate5Amount.Value");
                    break;
                case "ItemReduceFooterConsumptionReduceTax8Amount":
                    valueBinding.Path = new PropertyPath("ParentContent.ConsumptionReduceTaxRate8Amount.Value");
                    break;
            }

            Binding comaBinding = new Binding();
            comaBinding.Source = dataContext;
            comaBinding.Mode = BindingMode.OneWay;
            comaBinding.Path = new PropertyPath("IsDisplayComma");

            Binding prefixBinding = new Binding();
            prefixBinding.Source = dataContext;
            prefixBinding.Mode = BindingMode.OneWay;
            prefixBinding.Path = new PropertyPath("NumberPrefix");

            Binding suffixBinding = new Binding();
            Binding negatedBinding = new Binding();

            suffixBinding.Source = dataContext;
            suffixBinding.Mode = BindingMode.OneWay;
            suffixBinding.Path = new PropertyPath("NumberSuffix");

            negatedBinding.Source = dataContext;
            negatedBinding.Mode = BindingMode.OneWay;
            negatedBinding.Path = new PropertyPath("NumberNegate");

            // Only "Gensenzei" and "ConsumptionTax" count as tax-aware; the rate-specific
            // consumption tax amounts do not.
            bool isWithTaxCountin = false;

            if (type == "Gensenzei" || type == "ConsumptionTax") {
                isWithTaxCountin = true;
            }

            var multibinding = new MultiBinding();
            if (isWithTaxCountin) {
                multibinding.Converter = _numFormatWithTaxCountinToDisplayTextConverter;
            }
            else {
                multibinding.Converter = _numFormatToDisplayTextConverter;
            }
            // A MultiBinding passes values to its converter in the order the bindings are added:
            // value, comma, prefix, suffix, negate. This order must match what the converters
            // read.
            multibinding.Bindings.Add(valueBinding);
            multibinding.Bindings.Add(comaBinding);
            multibinding.Bindings.Add(prefixBinding);
            multibinding.Bindings.Add(suffixBinding);
            multibinding.Bindings.Add(negatedBinding);

            // Tax counting is appended sixth, after the other five, so the first five positions
            // are the same for both converters.
            if (isWithTaxCountin) {
                Binding taxCountin = new Binding();
                taxCountin.Source = dataContext;
                taxCountin.Mode = BindingMode.OneWay;
                taxCountin.Path = new PropertyPath("ParentContent.TaxCounting.Value");

                multibinding.Bindings.Add(taxCountin);
            }

            return multibinding;
        }

        /// <summary>
        /// The source is found in the visual tree, not in the cell's own context. The text
        /// therefore appears only once the cell sits inside a DetailsTableRow, and it is that row's
        /// Text.
        /// </summary>
        private BindingBase CreateDisplayTextBinding(object dataContext) {
            return new Binding() {
                // DataContextのTextへのBinding
                Mode = BindingMode.OneWay,
                Path = new PropertyPath("DataContext.Text"),
                RelativeSource = new RelativeSource() { AncestorType = typeof(DetailsTableRow) }
            };
        }
        #endregion
    }
}
