/*
 * A one-way converter that turns an array of TaxCounting values into TaxCountingWithName entries
 * labelled 内税 or 外税. Any other value is dropped. The list is built on the first call to Convert
 * and cached in a static field, so every instance and every later call returns the same list
 * object. ConvertBack is not supported.
 */
using System;
using System.Collections.Generic;
using Obtato.Common.Core;
using System.Windows.Data;
using Obtato.Seikyu.Model;
using System.Globalization;

namespace Obtato.Seikyu.Presentation.FormEdit.UIComponents.DetailsTable
{
    public class TaxCountingConverter : IValueConverter
    {
        static List<TaxCountingWithName> cache = null;
        #region IValueConverter メンバ

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (cache == null)
            {
                cache = new List<TaxCountingWithName>();
                // The value must be a TaxCounting array; entries keep its order, and repeated
                // values are added again.
                foreach (Obtato.Seikyu.Model.TaxCounting tax in (value as Obtato.Seikyu.Model.TaxCounting[]))
                {
                    switch (tax)
                    {
                        case Obtato.Seikyu.Model.TaxCounting.TaxIncluded:
                            cache.Add(new TaxCountingWithName() { Display = "内税", TaxCounting = TaxCounting.TaxIncluded });
                            break;
                        case Obtato.Seikyu.Model.TaxCounting.TaxExcluded:
                            cache.Add(new TaxCountingWithName() { Display = "外税", TaxCounting = TaxCounting.TaxExcluded });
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
