using System;

namespace Obtato.Seikyu.BizLogic.Data.ServiceAgent
{
    /// <summary>
    /// レジストリの読み書きを行うサービス。
    /// Read/Write methods wrap failures in DataServiceException (NotSupportedException passes as
    /// it is); the Try methods never throw for a failed read or write and give the key's Default
    /// instead.
    /// </summary>
    public interface IRegistoryService
    {
        /// <summary> ウィンドウ状態セクションのパス(ハイブからの相対パス) </summary>
        string WindowStateNodePath { get; }

        string ReadString(RegistoryKey key);

        bool ReadBool(RegistoryKey key);

        T ReadEnum<T>(RegistoryKey key);

        byte[] ReadBinary(RegistoryKey key);

        /// <summary> ウィンドウの位置、大きさを読み込む(WindowGeneral の4つのキーのみ) </summary>
        int ReadWindowPos(RegistoryKey key);

        bool TryReadString(RegistoryKey key, out string val);

        bool TryReadInt(RegistoryKey key, out int val);

        bool TryReadBool(RegistoryKey key, out bool val);

        void WriteString(RegistoryKey key, string val);

        void WriteInt(RegistoryKey key, int val);

        void WriteBool(RegistoryKey key, bool val);

        void WriteEnum<T>(RegistoryKey key, T val);

        bool TryWriteString(RegistoryKey key, string val);

        bool TryWriteInt(RegistoryKey key, int val);

        bool TryWriteBool(RegistoryKey key, bool val);

        /// <summary> 値がなければ既定値を書き込む(既存の値は変えない) </summary>
        void InitializeRegistry(RegistoryKey key);

        /// <summary> 現バージョンのルートキーがあるかどうか </summary>
        bool IsRootKeyFound();

        bool Is15RootKeyFound();

        bool Is16RootKeyFound();

        bool Is17RootKeyFound();

        bool Is18RootKeyFound();

        bool Is19RootKeyFound();

        bool Is20RootKeyFound();

        bool Is21RootKeyFound();

        /// <summary>
        /// データソース(DataDataSource)を書き込み権限を確かめて読み、action(作業フォルダー, 今のデータソース)
        /// の戻り値を新しいデータソースとして書き込み、作業フォルダーを DataFolder に書き込む。
        /// </summary>
        void SecureReadWriteData(string workDirectory, Func<string, string, string> action);
    }
}
