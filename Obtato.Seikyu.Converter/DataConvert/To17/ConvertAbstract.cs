/*
 * Runs the shared general-input conversion with the abstract DAOs of the 16 and 18 models; the
 * fixed ID selects the CommonStorage row that is deleted first.
 */
using System;
using System.Text;

namespace Obtato.Seikyu.Converter.DataConvert.To17
{
    /// <summary>
    /// 摘要
    /// </summary>
    internal class ConvertAbstract : To17ConvertGeneralInputBase<Seikyu16.Data.DataSource.IAbstractDao, Seikyu18.Data.DataSource.IAbstractDao>
    {
        /// <summary>
        /// ID
        /// </summary>
        private const string ID = "{6315E2F3-5749-4400-AAD8-C2E285508310}";

        internal void Convert()
        {
            this.Convert(new Guid(ID));
        }
    }
}
