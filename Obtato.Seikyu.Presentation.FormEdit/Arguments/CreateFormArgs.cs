/*
 * Immutable creation arguments for the form editing screen, built in one of two modes: from an
 * existing form ID together with a data source, or from a form type alone.
 */
using System;
using System.Windows;
using Obtato.Seikyu.Presentation.ViewModels;
using Obtato.Seikyu.BizLogic;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.Model;

namespace Obtato.Seikyu.Presentation.FormEdit.Arguments
{
    /// <summary>
    /// 帳票編集画面の生成引数
    /// ＦｍｒＲｅｆＦｏｒｍＩｄがＮｕｌｌの場合
    /// ＦｍｒＲｅｆＦｏｒｍⅠｄをコピーして新規登録する。
    /// </summary>
    public class CreateFormArgs
    {
        /// <summary>
        /// Exactly one mode is populated: the first constructor sets SourceFormId and
        /// DataSourceType and nulls CreateFormType, the second does the reverse, so
        /// SourceFormId.HasValue tells which constructor was used.
        /// </summary>
        public Guid? SourceFormId { get; private set; }
        public DataSourceType? DataSourceType { get; private set; }
        public FormType? CreateFormType { get; private set; }

        /// <summary>
        /// 帳票データセットから帳票編集ViewModelを生成する
        /// _fromRef = nullの場合
        /// _fromRefをコピーして新規登録する。
        /// </summary>
        /// <param name="sourceFormId">コピー元の帳票ID</param>
        /// <param name="dataSourceType">データソース</param>
        public CreateFormArgs(Guid sourceFormId, DataSourceType dataSourceType)
        {
            SourceFormId = sourceFormId;
            DataSourceType = dataSourceType;
            CreateFormType = null;
        }

        /// <summary>
        /// 帳票ＩＤがＮｕｌｌで帳票作成の種類を指定して、コピーではない新規帳票を生成する場合
        /// ＦｍｒＲｅｆＦｏｒｍＩｄがＮｕｌｌでも新規登録ではない。
        /// </summary>
        /// <param name="createFormType">帳票の種類</param>
        public CreateFormArgs(FormType createFormType)
        {
            // Both ID-related values are null in this mode, so code reading DataSourceType must
            // first check which mode it has.
            SourceFormId = null;
            DataSourceType = null;
            CreateFormType = createFormType;
        }
    }
}
