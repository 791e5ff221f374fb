/*
 * Converts Seikyu20 TaxRateType records into Seikyu21 ones. Nothing is overridden, so the generic
 * base does all the work, picked out by the model and DAO type arguments.
 */
using System;
using Seikyu20Model = Obtato.Seikyu.Converter.Seikyu20.Model;
using Seikyu20DataSource = Obtato.Seikyu.Converter.Seikyu20.Data.DataSource;
using Seikyu21Model = Obtato.Seikyu.Model;
using Seikyu21DataSource = Obtato.Seikyu.BizLogic.Data.DataSource;

namespace Obtato.Seikyu.Converter.DataConvert.To21
{
    internal class ConvertTaxRateType : To21ConvertBasicBaseTemplate<Seikyu20Model.TaxRateType, Seikyu20DataSource.ITaxRateTypeDao, Seikyu21Model.TaxRateType, Seikyu21DataSource.ITaxRateTypeDao>
    {
    }
}
