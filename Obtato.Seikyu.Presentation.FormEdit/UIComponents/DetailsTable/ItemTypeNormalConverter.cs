/*
 * A one-way converter that turns an array of ItemType values into ItemTypeWithName entries for the
 * normal item type choice. Only Product, 摘要, 小計 and BillTax are kept; every other type is dropped.
 * The list is built once and held in a static field, so later calls return the same list
 * regardless of the value passed. ConvertBack is not supported.
 */
using System;
using System.Collections.Generic;
using Obtato.Common.Core;
using System.Windows.Data;
using Obtato.Seikyu.Model;
using System.Globalization;

namespace Obtato.Seikyu.Presentation.FormEdit.UIComponents.DetailsTable
{
    public class ItemTypeNormalConverter : IValueConverter
    {
        /// <summary>
        /// This list is shared by all instances of this class and is kept separate from
        /// ItemTypeDetailConverter's list.
        /// </summary>
        static List<ItemTypeWithName> cache = null;
        #region IValueConverter メンバ

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (cache == null)
            {
                cache = new List<ItemTypeWithName>();
                // The value must be an ItemType array. The output keeps the array's order, and a
                // repeated type is added again.
                foreach (Obtato.Seikyu.Model.ItemType type in (value as Obtato.Seikyu.Model.ItemType[]))
                {
                    switch (type)
                    {
                        case Obtato.Seikyu.Model.ItemType.Product:
                            cache.Add(new ItemTypeWithName() { Display = "通常", ItemType = ItemType.Product });
                            break;
                        case Obtato.Seikyu.Model.ItemType.摘要:
                            cache.Add(new ItemTypeWithName() { Display = "摘要", ItemType = ItemType.摘要 });
                            break;
                        case Obtato.Seikyu.Model.ItemType.小計:
                            cache.Add(new ItemTypeWithName() { Display = "小計", ItemType = ItemType.小計 });
                            break;
                        case Obtato.Seikyu.Model.ItemType.BillTax:
                            cache.Add(new ItemTypeWithName() { Display = "消費税", ItemType = ItemType.BillTax });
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
            // Values cannot be converted back, so bindings through this converter only flow from
            // source to target.
            throw new NotImplementedException();
        }

        #endregion
    }
}
