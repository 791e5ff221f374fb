/*
 * Builds a new element tree for each bound date-input view model. The tree is an outer Border
 * holding a Grid, with an optional RichBorder between them. The Grid's first child is an
 * AdjustText and its second is a DateBox that starts hidden. The DateBox is two-way bound to the
 * view model's Data.Value. When it becomes active it grows to the control type's minimum size;
 * when it stops being active it shows the text again, collapses itself and restores the border
 * size. When the DateBox unloads, its handlers are detached and its bindings and children are
 * stripped. The logger and helper are resolved from the Unity container once, when the class is
 * first used.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Unity;
using Obtato.CommonApp.WPF.Control.Misc;
using Obtato.Seikyu.BizLogic.DI;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents;
using Obtato.Seikyu.Presentation.FormEdit.Helpers;
using Obtato.Seikyu.PresentationCore.AttachedBehaviours;
using Obtato.Seikyu.PresentationCore.Controls;
using Obtato.Seikyu.Presentation.FormEdit.UIComponents.ValueConverters.PrintViewer;

namespace Obtato.Seikyu.Presentation.FormEdit.UIComponents.ValueConverters.DataEditer {
    /// <summary>
    /// TextBoxViewModel型からControlへ変換する変換実装クラス
    /// </summary>
    [ValueConversion(typeof(DateTextBoxToControlConverter), typeof(FrameworkElement))]
    public class DateTextBoxToControlConverter : IValueConverter {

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
        /// テキストボックスのパディング
        /// </summary>
        private static readonly Thickness _textBoxPadding = new Thickness(0);

        /// <summary>
        /// TextBoxViewModel型からControlへ変換するメソッド
        /// </summary>
        /// <param name="value">バインディングしてきた元のオブジェクト</param>
        /// <param name="targetType">バインディング先のType</param>
        /// <param name="parameter">未使用</param>
        /// <param name="culture">未使用</param>
        /// <returns>TextBoxViewModel型のオブジェクトをFrmaeworkElement型に変換したオブジェクト</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            // Any other value, including null, returns Binding.DoNothing, so the target keeps its
            // current content.
            DateInputItemBaseViewModel vm = value as DateInputItemBaseViewModel;
            if (vm == null)
                return Binding.DoNothing;

            // Every call creates fresh controls, so no element is shared between two bound items.
            Grid grid = _helper.CreateInnerGrid(vm);
            _helper.AddGridEventHandler(grid);

            AdjustText adjustText = _helper.CreateAdjustText(vm);
            _helper.AddAdjustTextEventHandler(adjustText);
            // The AdjustText must be added before the DateBox. DateBoxIsActiveChanged assumes
            // Children[0] is the text and Children[1] is the box when it swaps their visibility.
            grid.Children.Add(adjustText);

            grid.Children.Add(CreateDateBox(vm));

            Border outerBorder = _helper.CreateOuterBorder(vm);
            // With a border, the grid becomes the RichBorder's content. DateBoxIsActiveChanged
            // reaches that RichBorder through the grid's Parent to reset its size, and finds none
            // when the grid sits directly in the outer Border.
            if (_helper.IsUseBorder(vm)) {
                RichBorder setBorder = _helper.CreateRichBorder(vm);
                setBorder.Content = grid;
                outerBorder.Child = setBorder;
            } else {
                outerBorder.Child = grid;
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
            // Because this always throws, any binding using this converter must not push values
            // back to the source.
            throw new NotImplementedException();
        }

        #region private メソッド

        /// <summary>
        /// 日付表示テキストボックスを生成する
        /// </summary>
        /// <param name="dataContext">バインディングコレクション</param>
        /// <returns>DateBox</returns>
        private DateBox CreateDateBox(object dataContext) {
            // The box starts Hidden and outside the tab order. HideWatermarkIfVisibilityIsHidden
            // keeps its watermark hidden along with it.
            DateBox dateBox = new DateBox() {
                DataContext = dataContext,
                IsTabStop = false,
                Focusable = true,
                Padding = _textBoxPadding,
                HideWatermarkIfVisibilityIsHidden = true,
                Visibility = System.Windows.Visibility.Hidden,
                BOP = new DateTime(1989, 1, 1),
                ReturnToMoveFocus = true,
            };

            // Watermark, IME mode and initial size are set only when the context is a date-input
            // view model. They come from its layout control type and stored size.
            DateInputItemBaseViewModel vm = dataContext as DateInputItemBaseViewModel;
            if (vm != null) {
                dateBox.Watermark = LayoutControlTypeHelper.ToDisplayString(vm.LayoutControlType);
                ImeControlBehavior.SetIMEType(dateBox, _helper.LayoutControlTypeToIMEType(vm.LayoutControlType));
                dateBox.Height = vm.Height;
                dateBox.Width = vm.Width;
            }

            FormEditChildViewModel detail = dataContext as FormEditChildViewModel;
            if (detail != null) {
                // The format depends on whether the founder's Era is None. Contexts that are not a
                // FormEditChildViewModel keep the DateBox's default format.
                dateBox.Format = detail.Founder.Era == Model.Era.None ? DEF.YMD : DEF.EMD;
            }

            // DataプロパティのValueをバインド
            Binding binding = new Binding();
            binding.Source = dataContext;
            binding.Mode = BindingMode.TwoWay;
            binding.Path = new PropertyPath("Data.Value");
            // The binding is TwoWay, so a date entered in the box is written back to Data.Value on
            // the view model.
            dateBox.SetBinding(DateBox.DateProperty, binding);

            // These handlers are removed again in DateBoxUnloaded.
            AddDateBoxEventHandler(dateBox);

            return dateBox;
        }

        #region テキストボックスをフォーカスにあわせて表示と非表示の切替を行う

        /// <summary>
        /// 日付テキストボックスのイベントハンドラを登録する
        /// </summary>
        /// <param name="dateBox">作成した日付テキストボックス</param>
        private void AddDateBoxEventHandler(DateBox dateBox) {
            dateBox.IsActiveChanged += this.DateBoxIsActiveChanged;
            dateBox.Unloaded += this.DateBoxUnloaded;
        }

        private void DateBoxIsActiveChanged(object sender, DependencyPropertyChangedEventArgs e) {
            
            _logger.Debug("IsActiveChanged({1}):{0}", DateTime.Now.ToString("yyyy/MM/dd hh:mm:ss:fffffff"), e.NewValue);

            DateBox current = sender as DateBox;
            if (current == null)
                return;

            // On activation each dimension is raised to at least the type's control size and never
            // shrunk. For example, if ToControlHeight returned 20, a stored height of 12 becomes
            // 20 while a stored height of 30 stays 30.
            if ((bool)e.NewValue) {
                DateInputItemBaseViewModel vm = current.DataContext as DateInputItemBaseViewModel;
                if (vm != null) {
                    double height = LayoutControlTypeHelper.ToControlHeight(vm.LayoutControlType);
                    current.Height = vm.Height < height ? height : vm.Height;
                    double width = LayoutControlTypeHelper.ToControlWidth(vm.LayoutControlType);
                    current.Width = vm.Width < width ? width : vm.Width;
                }
            } else {
                // On deactivation the box's parent is the grid built in Convert. The text at index
                // 0 is shown and the box at index 1 is collapsed.
                Grid parent = current.Parent as Grid;
                parent.Children[0].Visibility = System.Windows.Visibility.Visible;
                parent.Children[1].Visibility = System.Windows.Visibility.Collapsed;
                // This is a direct cast, so the DataContext must implement ILayout here.
                ILayout layout = (ILayout)current.DataContext;
                RichBorder outBorder = parent.Parent as RichBorder;

                // The RichBorder goes back to the layout's stored size after the active box may
                // have enlarged the cell.
                if (outBorder != null) {
                    outBorder.Height = layout.Height;
                    outBorder.Width = layout.Width;
                }

                _helper.ClearZIndex(parent);   
            }
        }

        private void DateBoxUnloaded(object sender, System.Windows.RoutedEventArgs e) {
            DateBox current = sender as DateBox;
            if (current == null)
                return;

            // Removing both subscriptions drops the box's references to this converter before its
            // bindings and children are cleared.
            current.IsActiveChanged -= this.DateBoxIsActiveChanged;
            current.Unloaded -= this.DateBoxUnloaded;
            WindowResouceHelper.RemoveChildsBindings<DependencyObject>(current);
            WindowResouceHelper.RemoveChildren(current);
        }

        #endregion

        # endregion
    }
}
