// 請求21形式のデータは現行のデータアクセス層 (Obtato.Seikyu.BizLogic.Data.DataSource) で扱うため、
// この名前空間には型がありません (21形式への変換クラスが using しています)。
namespace Obtato.Seikyu.Converter.Seikyu21.Data.DataSource
{
}
