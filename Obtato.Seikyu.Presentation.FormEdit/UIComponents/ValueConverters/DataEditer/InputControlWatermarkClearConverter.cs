/*
 * Decides, from a layout control view model and an item type supplied by a multi-binding, whether
 * to pass the view model through or return null. The class summary ties returning null to clearing
 * the watermark.
 */
using System;
using System.Windows.Data;
using Obtato.Seikyu.BizLogic.DI;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents;

namespace Obtato.Seikyu.Presentation.FormEdit.UIComponents.ValueConverters.DataEditer {
    /// <summary>
    /// データ入力系のLayoutControlからDataのItemTypeに合わせてWatarmarkのクリア可否を切り替える変換実装クラス
    /// </summary>
    public class InputControlWatermarkClearConverter : IMultiValueConverter {

        /// <summary>
        /// 複数のバインディングで渡されるLayoutControlとItemTypeからウォータマークをクリアする条件を満たしていれば、
        /// nullを返し、それ以外であればLayoutControlをそのまま返す
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture) {

            // 受け取った値が2つでない場合は処理終了、1つ目がnullの場合はnullを返し処理終了
            if (values.Length != 2) {
                // Anything other than exactly two values leaves the target unchanged.
                return Binding.DoNothing;
            }
            if (values[0] == null) {
                // A null first value yields null, the same result as a clearing match.
                return null;
            }

            //  受け取った1つ目の値がLayoutControlViewModelでない場合は処理終了
            if (!(values[0] is LayoutControlViewModel)) {
                return Binding.DoNothing;
            }

            LayoutControlViewModel vm = (LayoutControlViewModel)values[0];

            //  受け取った2つ目の値がItemTypeでない場合はLayoutControlViewModelを返し終了
            if (!(values[1] is ItemType)) {
                // Without a usable item type, the view model is returned as is, so the watermark
                // is kept.
                return vm;
            }

            LayoutControlType lcType = vm.LayoutControlType;
            ItemType itType = (ItemType)values[1];

            // Null is returned only for two kinds of match: the four text-box types with one of
            // the seven listed item types, or EmdDropDown with Deposit. For example,
            // RightAlignTextBox with Deposit gives null, while EmdDropDown with BillTax gives the
            // view model.
            switch (lcType) {
                case LayoutControlType.LeftAlignTextBox:
                case LayoutControlType.RightAlignTextBox:
                case LayoutControlType.HomeMonth3DigitTextBox:
                case LayoutControlType.HomeDay2DigitTextBox:
                    switch (itType) {                                
                        case ItemType.BillTax:　  
                        case ItemType.小計:
                        case ItemType.BillGensen:
                        case ItemType.摘要:
                        case ItemType.Deposit:
                        case ItemType.税抜き合計額:
                        case ItemType.税抜き消費税額:
                            return null;
                        default:
                            return vm;
                    }
                case LayoutControlType.EmdDropDown:
                    switch (itType) {
                        case ItemType.Deposit:               
                            return null;
                        default:
                            return vm;
                    }
                default:
                    return vm;
            }
        }

        /// <summary>
        /// 逆方向変換で呼ばれるメソッド
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture) {
            // Because this always throws, the multi-binding must not write back to its sources.
            throw new NotImplementedException();
        }
    }
}
