using System;
using System.Data.SqlServerCe;

using Obtato.Seikyu.Converter.Utilities;
using Obtato.Seikyu.Converter.Seikyu20.Model;
using Obtato.Seikyu.Converter.Seikyu20.Data.DataSource;
using Obtato.Seikyu.Converter.Seikyu21.Data.DataSource;
using Obtato.Seikyu.PresentationCore.DataConvert;

namespace Obtato.Seikyu.Converter.DataConvert.To21
{
    /// <summary>
    /// FormTemplateクラスのコンバートクラス
    /// </summary>
    internal class ConvertFormTemplate : To21ConvertBasicBaseTemplate<Seikyu20.Model.FormBase, IFormTemplateDao, Model.FormBase, BizLogic.Data.DataSource.IFormTemplateDao>
    {
    }
}
