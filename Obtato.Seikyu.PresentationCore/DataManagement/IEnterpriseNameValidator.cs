namespace Obtato.Seikyu.Presentation.DataManagement.Common
{
    /// <summary>
    /// 事業所データ名の検証。
    /// </summary>
    public interface IEnterpriseNameValidator
    {
        /// <summary>作業フォルダでの事業所データ名を検証する。</summary>
        bool Validate(string enterpriseName);

        /// <summary>作業フォルダでの事業所データ名を検証する。同名ファイルの確認を省けるもの。</summary>
        bool Validate(string enterpriseName, bool ignoreSameFilenameValidate);

        /// <summary>指定したフォルダでの事業所データ名を検証する。</summary>
        bool Validate(string directory, string enterpriseName);

        /// <summary>事業所データ名の文字列としての検証。</summary>
        bool ValidateNameString(string enterpriseName);
    }
}
