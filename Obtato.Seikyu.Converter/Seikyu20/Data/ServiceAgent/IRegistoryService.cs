namespace Obtato.Seikyu.Converter.Seikyu20.Data.ServiceAgent
{
    /// <summary>
    /// レジストリのサービス
    /// </summary>
    public interface IRegistoryService
    {
        /// <summary>
        /// 文字列の値を読み込みます。
        /// </summary>
        string ReadString(RegistoryKey key);
    }
}
