/*
 * Chooses the text shown for a detail input control in an editor table, taking the element as the
 * first bound value. When no cell element is found, or the cell is not in the item-row footer, the
 * text comes from a shared LayoutControlTypeToDisplayStringConverter applied to the control type.
 * Inside that footer the text comes from the footer row's view model instead. Conversion back is
 * not supported.
 */
using Obtato.Seikyu.BizLogic.Media;
using Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents;
using Obtato.Seikyu.Presentation.FormEdit.UIComponents.ValueConverters;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Obtato.Seikyu.Presentation.FormEdit.UIComponents.EditorTable
{
    public class EditorTableDetailInputControlTextConverter : IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            // Empty input, a first value that is not a FrameworkElement, or a DataContext other
            // than DetailInputFormItemViewModel leaves the target unchanged through
            // Binding.DoNothing.
            if (value.Length == 0)
            {
                return Binding.DoNothing;
            }

            var controlEntry = value[0] as FrameworkElement;
            if (controlEntry == null)
            {
                return Binding.DoNothing;
            }

            var viewmodel = controlEntry.DataContext as DetailInputFormItemViewModel;
            if (viewmodel == null)
            {
                return Binding.DoNothing;
            }

            var cell = controlEntry.GetParentHavingDataContext<TableCellViewModel>();
            if (cell == null) { return ApplyDefaultConverter(viewmodel); }

            var cellVm = cell.DataContext as TableCellViewModel;
            if (!cellVm.IsInItemRowFooter) { return ApplyDefaultConverter(viewmodel); }

            var viewmodelFooter = cellVm.Row as TableItemFooterRowViewModel;
            // A footer cell whose row is not a TableItemFooterRowViewModel shows an empty string.
            if (viewmodelFooter == null) { return string.Empty; }

            // Text controls show the footer's Text. A TableItemFooter control shows its footer
            // type in angle brackets, or nothing when the type is None. Any other control type
            // gives an empty string.
            switch (viewmodel.LayoutControlType)
            {
                case Model.LayoutControlType.Text:
                    return viewmodelFooter.Text;
                case Model.LayoutControlType.TableItemFooter:
                    if (viewmodelFooter.ItemFooterType == Model.ItemFooterType.None)
                    {
                        return string.Empty;
                    }
                    return "<" + FormEdit.Helpers.ItemFooterTypeHelper.ToDisplayString(viewmodelFooter.ItemFooterType) + ">";
            }

            return string.Empty;
        }

        /// <summary>
        /// 独自変換の必要がないコントロールプロパティのデフォルトコンバータを適用する
        /// </summary>
        /// <param name="vm">ビューモデル</param>
        /// <returns>変換結果</returns>
        private object ApplyDefaultConverter(DetailInputFormItemViewModel vm)
        {
            return _defaultConv.Convert(vm.LayoutControlType, null, null, null);
        }

        /// <summary>
        /// One static instance serves every converter and is called with a null target type,
        /// parameter and culture.
        /// </summary>
        private static LayoutControlTypeToDisplayStringConverter _defaultConv = new LayoutControlTypeToDisplayStringConverter();

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
