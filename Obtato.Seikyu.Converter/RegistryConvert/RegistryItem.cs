using System;
using Microsoft.Win32;

namespace Obtato.Seikyu.Converter.RegistryConvert
{
    /// <summary>
    /// 指定したパスに書き込まれたレジストリ情報クラス
    /// </summary>
    public class RegistryItem
    {
        /// <summary>
        /// 指定したパスに書き込まれたレジストリ情報を構築します。
        /// </summary>
        /// <param name="path">パス
        /// <remarks>指定しない場合はルートキーに設定値が登録されます。</remarks>
        /// </param>
        /// <param name="name">名前
        /// <remarks>基本的には設定名を名前に入れる必要がある。</remarks>
        /// </param>
        /// <param name="valueKind">値の種類</param>
        /// <param name="defaultValue">デフォルト値</param>
        public RegistryItem(string path, string name, RegistryValueKind valueKind, object defaultValue)
        {
            // Path may be null or empty to store the value directly under the root key.
            Path = path;
            Name = name;
            ValueKind = valueKind;
            // DefaultValue is written whenever the source value cannot be read, so its runtime
            // type must match valueKind.
            DefaultValue = defaultValue;
        }

        /// <summary>
        /// パスを取得または設定します。
        /// </summary>
        internal string Path { get; private set; }

        /// <summary>
        /// 名前を取得または設定します。
        /// </summary>
        /// <remarks>基本的には設定名を名前に入れる必要がある。</remarks>
        internal string Name { get; private set; }

        /// <summary>
        /// 値の種類を取得または設定します。
        /// </summary>
        internal RegistryValueKind ValueKind { get; private set; }

        /// <summary>
        /// 値を取得または設定します。
        /// </summary>
        internal object DefaultValue { get; private set; }
    }
}
