/*
 * Converts a layout control view model into a label: the helper's AdjustText inside an outer
 * Border, with a RichBorder between them when the helper says the view model uses a border. Every
 * call builds new controls. Values that are not a LayoutControlViewModel, including null, return
 * Binding.DoNothing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Unity;
using Obtato.Seikyu.BizLogic.DI;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents;
using Obtato.Seikyu.PresentationCore.Controls;
using Obtato.Seikyu.Presentation.FormEdit.UIComponents.ValueConverters.PrintViewer;

namespace Obtato.Seikyu.Presentation.FormEdit.UIComponents.ValueConverters.DataEditer {
    /// <summary>
    /// LayoutControlViewModel型からControlへ変換する変換実装クラス
    /// </summary>
    [ValueConversion(typeof(LayoutControlViewModel), typeof(FrameworkElement))]
    public class LabelToControlConverter : IValueConverter {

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
        /// LayoutControlViewModel型からControlへ変換するメソッド
        /// </summary>
        /// <param name="value">バインディングしてきた元のオブジェクト</param>
        /// <param name="targetType">バインディング先のType</param>
        /// <param name="parameter">未使用</param>
        /// <param name="culture">未使用</param>
        /// <returns>LayoutControlViewModel型のオブジェクトをFrmaeworkElement型に変換したオブジェクト</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {

            LayoutControlViewModel vm = value as LayoutControlViewModel;
            if (vm == null)
                return Binding.DoNothing;

            // Unlike the date converter, no event handlers are attached here to the text or to its
            // containers.
            AdjustText adjustText = _helper.CreateAdjustText(vm);

            Border outerBorder = _helper.CreateOuterBorder(vm);
            // The view model is passed as IBoxBorder, and the helper's answer alone decides the
            // nesting.
            if (_helper.IsUseBorder(vm as IBoxBorder)) {
                // With a border, the nesting is Border, then RichBorder, then AdjustText. Without
                // one, the text is the Border's direct child.
                RichBorder setBorder = _helper.CreateRichBorder(vm);
                setBorder.Content = adjustText;
                outerBorder.Child = setBorder;
            } else { 
                outerBorder.Child = adjustText;
            }
            return outerBorder;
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
            // Every call throws, so bindings using this converter must be one-way.
            throw new NotImplementedException();
        }
    }
}
