/*
 * A one-way converter that turns an array of ItemType values into a list of ItemTypeWithName
 * entries with Japanese combo box labels. It covers eight item types, including withholding tax,
 * deposit and the tax-excluded totals. The list is built on the first call to Convert and kept in
 * a static field, so every instance and every later call returns that same list object, whatever
 * value is passed. ConvertBack is not supported.
 */
using System;
using System.Collections.Generic;
using Obtato.Common.Core;
using System.Windows.Data;
using System.Globalization;
using Obtato.Seikyu.Model;

namespace Obtato.Seikyu.Presentation.FormEdit.UIComponents.DetailsTable
{
    public class ItemTypeDetailConverter : IValueConverter
    {
        /// <summary>
        /// The field is static, so all instances of this converter share it;
        /// ItemTypeNormalConverter keeps a separate list of its own.
        /// </summary>
        static List<ItemTypeWithName> cache = null;
        #region IValueConverter メンバ

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only the first call builds the list, and the value given to later calls is ignored.
            if (cache == null)
            {
                cache = new List<ItemTypeWithName>();
                // The value must be an ItemType array. Entries keep the array's order, types
                // without a case are skipped, and a type repeated in the array is added again.
                foreach (Obtato.Seikyu.Model.ItemType type in (value as Obtato.Seikyu.Model.ItemType[]))
                {
                    switch (type)
                    {
                        case Obtato.Seikyu.Model.ItemType.BillGensen:
                            cache.Add(new ItemTypeWithName() { Display = "源泉徴収税額", ItemType = ItemType.BillGensen });
                            break;
                        case Obtato.Seikyu.Model.ItemType.Product:
                            cache.Add(new ItemTypeWithName() { Display = "通常", ItemType = ItemType.Product });
                            break;
                        case Obtato.Seikyu.Model.ItemType.摘要:
                            cache.Add(new ItemTypeWithName() { Display = "摘要", ItemType = ItemType.摘要 });
                            break;
                        case Obtato.Seikyu.Model.ItemType.Deposit:
                            cache.Add(new ItemTypeWithName() { Display = "入金", ItemType = ItemType.Deposit });
                            break;
                        case Obtato.Seikyu.Model.ItemType.小計:
                            cache.Add(new ItemTypeWithName() { Display = "小計", ItemType = ItemType.小計 });
                            break;
                        case Obtato.Seikyu.Model.ItemType.BillTax:
                            cache.Add(new ItemTypeWithName() { Display = "消費税", ItemType = ItemType.BillTax });
                            break;
                        case Obtato.Seikyu.Model.ItemType.税抜き合計額:
                            cache.Add(new ItemTypeWithName() { Display = "税別合計額", ItemType = ItemType.税抜き合計額 });
                            break;
                        case Obtato.Seikyu.Model.ItemType.税抜き消費税額:
                            cache.Add(new ItemTypeWithName() { Display = "税別消費税額", ItemType = ItemType.税抜き消費税額 });
                            break;
                        default:
                            break;
                    }
                }
            }

            return cache;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Values cannot be converted back, so any binding that uses this converter can only
            // flow from source to target.
            throw new NotImplementedException();
        }

        #endregion
    }
}
