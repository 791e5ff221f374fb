/*
 * Maps an ItemType to the Japanese label shown for a line's type in the form list; conversion is
 * one-way and ConvertBack throws.
 */
using System;
using System.Globalization;
using Obtato.Seikyu.Model;

namespace Obtato.Seikyu.Presentation.FormList.UIComponents.ValueConverters {
    public class ItemTypeToStringConverter : System.Windows.Data.IValueConverter {
        #region IValueConverter Memebers
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            if (value == null) {
                return null;
            }
            // Null yields null above; a non-null value that is not an ItemType fails this unboxing
            // cast and throws.
            Model.ItemType itemType = (Model.ItemType)value;
            switch (itemType) {
                case ItemType.BillGensen:
                    return "源泉徴収税額";
                case ItemType.小計:
                    return "小計";
                case ItemType.BillTax:
                    return "消費税";
                case ItemType.摘要:
                    return "摘要";
                case ItemType.Deposit:
                    return "入金";
                case ItemType.税抜き合計額:
                    return "税別合計額";
                case ItemType.税抜き消費税額:
                    return "税別消費税額";
                // Product and any value not listed above share the label "通常".
                case ItemType.Product:
                default:
                    return "通常";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            throw new NotImplementedException();
        }
        #endregion
    }
}
