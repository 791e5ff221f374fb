/*
 * Converts the 1.8 abstract records into the 1.9 database. It passes this class's fixed storage ID
 * to the inherited general-input conversion, which clears the CommonStorage rows with that ID and
 * recreates them from the 1.8 data.
 */
using System;
using ModelType18 = Obtato.Seikyu.Converter.Seikyu18.Model;
using ModelType20 = Obtato.Seikyu.Converter.Seikyu20.Model;
using Dao18 = Obtato.Seikyu.Converter.Seikyu18.Data.DataSource;
using Dao20 = Obtato.Seikyu.Converter.Seikyu20.Data.DataSource;
using HQL18Type = Obtato.Seikyu.Converter.Seikyu18.Data.HQL;
using HQL20Type = Obtato.Seikyu.Converter.Seikyu20.Data.HQL;

namespace Obtato.Seikyu.Converter.DataConvert.To19
{
    /// <summary>
    ///	v1.8貯蓄ファイル見積送付書提出文章変換クラス
    /// </summary>
    class ConvertAbstract : To19ConvertGeneralInputBase<Dao18.IAbstractDao, Dao20.IAbstractDao>
    {
        #region Propperty

        /// <summary>
        /// Parsed into a Guid at call time. The Guid constructor accepts the braced form.
        /// </summary>
        private const string ID = "{6315E2F3-5749-4400-AAD8-C2E285508310}";

        #endregion

        #region Override

        /// <summary>
        ///   変換
        /// </summary>
        internal void Convert()
        {
            Convert(new Guid(ID));
        }

        #endregion
    }
}
