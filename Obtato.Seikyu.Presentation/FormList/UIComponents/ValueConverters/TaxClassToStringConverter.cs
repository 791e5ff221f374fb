/*
 * Shows a tax-rate label: the first bound value must be a non-empty Guid, whose rate and reduction
 * type are looked up through an ITaxRateTypeUtility from the Unity container and formatted by
 * DisplayUtility.TaxRateToDisplay.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Unity;
using Obtato.Seikyu.BizLogic.DI;
using Obtato.Seikyu.PresentationCore.Utilities;

namespace Obtato.Seikyu.Presentation.FormList.UIComponents.ValueConverters {
    public class TaxClassToStringConverter : IMultiValueConverter {
        #region IMultiValueConverter
        public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture) {
            if (value == null) {
                return null;
            }

            // Binding.DoNothing, unlike null, leaves the target's current value unchanged when the
            // ID is missing or empty.
            if (!(value[0] is System.Guid)) {
                return Binding.DoNothing;
            }
            Guid taxRateTypeID = (Guid)value[0];
            if (taxRateTypeID== Guid.Empty) {
                return Binding.DoNothing;
            }

            // Resolved again on every conversion; bound values after the first are not read.
            var taxUtility = UnitySingleton.Instance.Container.Resolve<BizLogic.Data.DataSourceUtlities.ITaxRateTypeUtility>();

            return DisplayUtility.TaxRateToDisplay(
                        taxUtility.GetTaxRateFromTaxRateTypeID(taxRateTypeID),
                        taxUtility.GetReductionTypeFromTaxRateType(taxRateTypeID)
                    );
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture) {
            throw new NotImplementedException();
        }
        #endregion
    }
}
