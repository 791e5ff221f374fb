namespace Obtato.Seikyu.Converter.Seikyu20.Data
{
    /// <summary>
    /// 暗号化管理
    /// </summary>
    public interface IEncryptionManager
    {
        /// <summary>
        /// 文字列を暗号化します。
        /// </summary>
        string Encrypt(string text);

        /// <summary>
        /// 暗号化した文字列を復号化します。
        /// </summary>
        string Decrypt(string text);
    }
}
