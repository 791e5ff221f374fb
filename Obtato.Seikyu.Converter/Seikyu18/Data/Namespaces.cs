// 請求18のデータ層の HQL と Criteria(検索条件)の名前空間。コンバートで使う型はない。
namespace Obtato.Seikyu.Converter.Seikyu18.Data.HQL
{
}

namespace Obtato.Seikyu.Converter.Seikyu18.Data.DataSource.Criteria
{
}
