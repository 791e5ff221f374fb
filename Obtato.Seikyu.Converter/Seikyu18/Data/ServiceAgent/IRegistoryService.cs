/*
 * Reads and writes typed values in the Seikyu18 registry, with one read and write pair per value
 * type, each value addressed by a RegistoryKey.
 */
namespace Obtato.Seikyu.Converter.Seikyu18.Data.ServiceAgent
{
    using Obtato.Seikyu.BizLogic.Data.ServiceAgent;

    /// <summary>
    /// 請求18のレジストリのサービスアダプターです。
    /// </summary>
    public interface IRegistoryService
    {
        string ReadString(RegistoryKey key);

        int ReadInt(RegistoryKey key);

        bool ReadBool(RegistoryKey key);

        /// <summary>
        /// The signature does not constrain T to an enum type.
        /// </summary>
        T ReadEnum<T>(RegistoryKey key);

        byte[] ReadBinary(RegistoryKey key);

        void WriteString(RegistoryKey key, string val);

        void WriteInt(RegistoryKey key, int val);

        void WriteBool(RegistoryKey key, bool val);

        void WriteEnum<T>(RegistoryKey key, T val);

        void WriteBinary(RegistoryKey key, byte[] val);
    }
}
