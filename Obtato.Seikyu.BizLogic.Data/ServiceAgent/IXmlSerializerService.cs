namespace Obtato.Seikyu.BizLogic.Data.ServiceAgent
{
    /// <summary>
    /// オブジェクトを XML ファイルに書き出すサービス。
    /// </summary>
    public interface IXmlSerializerService<T>
    {
        void Serialize(string fileName, T obj);

        /// <summary>
        /// Serialize で書いた XML ファイルからオブジェクトを読み込む。
        /// </summary>
        T Deserialize(string fileName);
    }
}
