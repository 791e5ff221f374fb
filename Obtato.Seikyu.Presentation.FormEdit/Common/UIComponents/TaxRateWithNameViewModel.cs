/*
 * Pairs a tax rate type ID with the text a combo box shows for it. Setting a non-empty
 * TaxRateTypeID resolves ITaxRateTypeUtility from the Unity container, looks up that type's rate
 * and reduction type, and passes both to DisplayUtility.TaxRateToDisplay to fill Display.
 */
using System;
using System.ComponentModel;

using Unity;
using Obtato.Common.Core;
using Obtato.Seikyu.BizLogic.Data.DataSourceUtlities;
using Obtato.Seikyu.PresentationCore.Utilities;
using Obtato.Seikyu.BizLogic.DI;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.PresentationCore;

namespace Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents
{
	/// <summary>
	/// 税率表示用コンボボックスViewModel
	/// </summary>
	public class TaxRateWithNameViewModel
    {
        /// <summary>
        /// 税率種別ID
        /// </summary>
        private Guid _taxRaeTypeId;

        /// <summary>
        /// コンボボックス表示用
        /// </summary>
        public string Display { get; private set; }

        /// <summary>
        /// 税率種別ID
        /// </summary>
        public Guid TaxRateTypeID 
        {
            get
            {
                return _taxRaeTypeId;
            }
            set
            {
                // Guid.Empty is ignored, so the earlier ID and Display stay as they were, and
                // Display stays null until a non-empty ID is set once.
                if ( value != Guid.Empty) 
                {
					// The utility is resolved again on every non-empty set, not held in a field.
					var calclib = UnitySingleton.Instance.Container.Resolve<ITaxRateTypeUtility>();
                    _taxRaeTypeId = value;
                    // The ID is stored first because both lookups read the field rather than the
                    // incoming value.
                    Display = DisplayUtility.TaxRateToDisplay(calclib.GetTaxRateFromTaxRateTypeID(_taxRaeTypeId),calclib.GetReductionTypeFromTaxRateType(_taxRaeTypeId));
                }
            }
        }
    }
}
