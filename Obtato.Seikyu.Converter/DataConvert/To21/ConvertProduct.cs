/*
 * Converts Seikyu20 Product records into Seikyu21 ones. With no overrides, every step is inherited
 * from the generic base, selected by the four model and DAO type arguments.
 */
using System;
using Seikyu20Model = Obtato.Seikyu.Converter.Seikyu20.Model;
using Seikyu20DataSource = Obtato.Seikyu.Converter.Seikyu20.Data.DataSource;
using Seikyu21Model = Obtato.Seikyu.Model;
using Seikyu21DataSource = Obtato.Seikyu.BizLogic.Data.DataSource;

namespace Obtato.Seikyu.Converter.DataConvert.To21
{
    internal class ConvertProduct : To21ConvertBasicBaseTemplate<Seikyu20Model.Product, Seikyu20DataSource.IProductDao, Seikyu21Model.Product, Seikyu21DataSource.IProductDao>
    {
    }
}
