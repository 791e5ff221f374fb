using System.Collections.Generic;
using Obtato.Seikyu.Model;

namespace Obtato.Seikyu.BizLogic.Data.ServiceAgent
{
    /// <summary>
    /// 得意先台帳、商品台帳を CSV ファイルに書き出します。
    /// </summary>
    public interface ICsvService
    {
        /// <summary>得意先を CSV ファイルに書き出します。</summary>
        void OutputCustomerCsv(string filePath, List<Customer> customers);

        /// <summary>単価を一括変更した商品を CSV ファイルに書き出します。</summary>
        void OutputProductUnitUpdateCsv(string filePath, List<Product> products);
    }
}
