namespace Obtato.Seikyu.Converter.Seikyu22
{
    /// <summary>
    /// 請求22形式 (SQLite) のデータファイルへのアクセス。
    /// 22形式は21形式と同じく現行のモデルと現行のデータアクセス層で扱います。
    /// </summary>
    public class Seikyu22DataAccess : Seikyu21.Seikyu21DataAccess
    {
    }
}
