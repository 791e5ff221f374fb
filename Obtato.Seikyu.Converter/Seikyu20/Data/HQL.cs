// 請求20の HQL (検索条件) の名前空間。変換処理が using で取り込みますが、使う型はありません。
namespace Obtato.Seikyu.Converter.Seikyu20.Data.HQL
{
}
