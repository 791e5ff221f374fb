namespace Obtato.Seikyu.Model
{
    /// <summary>
    /// 帳票編集画面で扱うデータの種類(どこに保存するか、どこから開いたか)。
    /// </summary>
    public enum DataSourceType
    {
        /// <summary>帳票(帳票データとして保存する。既定)</summary>
        帳票,
        /// <summary>帳票テンプレート</summary>
        Template,
        /// <summary>帳票の履歴</summary>
        Local,
    }
}
