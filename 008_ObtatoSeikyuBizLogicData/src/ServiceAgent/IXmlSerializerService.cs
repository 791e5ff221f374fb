namespace Obtato.Seikyu.BizLogic.Data.ServiceAgent
{
    /// <summary>
    /// オブジェクトを XML ファイルに書き出すサービス。
    /// </summary>
    public interface IXmlSerializerService<T>
    {
        void Serialize(string fileName, T obj);
    }
}
