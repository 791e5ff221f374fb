/*
 * Binds type names read by BinaryFormatter to the model types of another version. BindToType lets
 * Type.GetType parse the stored name and, through a type resolver, replaces each piece whose
 * namespace matches a model namespace with the same-named type under ConvertModelNamespace; this
 * covers the outer type and each generic argument. A type is returned only when at least one piece
 * was replaced, and null otherwise leaves resolution to the formatter.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;

namespace Obtato.Seikyu.Converter.Utilities
{
    /// <summary>
    /// バージョン間でモデルの型を読み替えるシリアライズバインダー
    /// 
    /// 保存されたデータの型名のうち、モデルの名前空間
    /// (Obtato.Seikyu.Model または Obtato.Seikyu.Converter.SeikyuNN.Model) にある型を、
    /// ConvertModelNamespace の同じ名前の型として読み込みます。
    /// ジェネリック型の型引数も読み替えます。
    /// </summary>
    public class SeikyuConvertSerializationBinder : SerializationBinder
    {
        /// <summary>
        /// 読み替えの対象となるモデルの名前空間
        /// </summary>
        private static readonly Regex ModelNamespace = new Regex(@"^Obtato\.Seikyu(\.Converter\.Seikyu\d+)?\.Model\.");

        /// <summary>
        /// The cache is shared by every binder instance and thread, hence the lock in FindType;
        /// only found types are cached, so a miss is searched again on the next call.
        /// </summary>
        private static readonly Dictionary<string, Type> TypeCache = new Dictionary<string, Type>();

        /// <summary>
        /// 読み込み先のモデルの名前空間
        /// </summary>
        public string ConvertModelNamespace { get; set; }

        /// <summary>
        /// 保存された型名から読み込む型を決めます。
        /// </summary>
        /// <param name="assemblyName">保存されたアセンブリ名</param>
        /// <param name="typeName">保存された型名</param>
        /// <returns>読み込む型。読み替えない場合は null (既定の解決)</returns>
        public override Type BindToType(string assemblyName, string typeName)
        {
            // Without a target namespace, or for names that lack the common prefix, nothing is
            // rewritten.
            if (string.IsNullOrEmpty(ConvertModelNamespace) || typeName.IndexOf("Obtato.Seikyu", StringComparison.Ordinal) < 0)
            {
                return null;
            }
            var mapped = false;
            var type = Type.GetType(
                typeName + ", " + assemblyName,
                LoadAssembly,
                (assembly, name, ignoreCase) =>
                {
                    if (ModelNamespace.IsMatch(name))
                    {
                        // The matched prefix is replaced, so a name ending in
                        // SeikyuNN.Model.FormItem becomes the FormItem type of
                        // ConvertModelNamespace; if no such type is loaded, the name resolves in
                        // its stored assembly.
                        var target = FindType(ModelNamespace.Replace(name, ConvertModelNamespace + "."));
                        if (target != null)
                        {
                            mapped = true;
                            return target;
                        }
                    }
                    // The assembly is null when LoadAssembly could not load the stored one, and
                    // the name is then looked up with Type.GetType.
                    return assembly != null ? assembly.GetType(name, false, ignoreCase) : Type.GetType(name, false, ignoreCase);
                },
                false);
            return mapped ? type : null;
        }

        /// <summary>
        /// 読み込み済みのアセンブリから名前で型を探します。
        /// </summary>
        private static Type FindType(string fullName)
        {
            lock (TypeCache)
            {
                Type type;
                if (TypeCache.TryGetValue(fullName, out type))
                {
                    return type;
                }
                foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    type = assembly.GetType(fullName, false);
                    if (type != null)
                    {
                        break;
                    }
                }
                if (type != null)
                {
                    TypeCache[fullName] = type;
                }
                return type;
            }
        }

        /// <summary>
        /// アセンブリを読み込みます。見つからない場合は null (型の解決で読み替える)。
        /// </summary>
        private static Assembly LoadAssembly(AssemblyName name)
        {
            try
            {
                return Assembly.Load(name);
            }
            catch (Exception)
            {
                // Returning null instead of throwing lets a name from an assembly that cannot be
                // loaded still reach the type resolver and be mapped.
                return null;
            }
        }
    }
}
