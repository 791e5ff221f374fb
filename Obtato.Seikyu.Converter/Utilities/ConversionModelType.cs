/*
 * Moves model data between versions of the model types in two ways. Serialize and ExtractFrom
 * round-trip an object graph through BinaryFormatter, and ExtractFrom installs
 * SeikyuConvertSerializationBinder so that stored model type names bind to same-named types in T's
 * namespace. ConverModel instead walks the graph by reflection with a fresh ModelCopier. Its
 * Convert dispatches each value as an enum, a simple value, a collection or a model, and recurses
 * through CopyProperties, while an identity map per call keeps shared and cyclic references
 * shared.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace Obtato.Seikyu.Converter.Utilities
{
    /// <summary>
    /// あるバージョンのモデルを別のバージョンのモデルに変換します。
    /// 
    /// Serialize / ExtractFrom はモデルをシリアライズし、同じ名前の型を変換先のバージョンの名前空間から探して
    /// デシリアライズするため、両方の型のシリアライズされる形 (フィールド名と型) が同じである必要があります。
    /// ConverModel は同じ名前のプロパティの値を写します。値はプロパティの型に合わせて変換します
    /// (モデルは変換先の名前空間の同じ名前の型、列挙値は同じ名前の値か同じ数値、コレクションは要素ごと、
    /// 数値の文字列は数値)。変換先にないプロパティは読み捨て、変換元にないプロパティと変換できない値は既定値のままです。
    /// </summary>
    public static class ConversionModelType
    {
        /// <summary>
        /// モデルを変換します。
        /// </summary>
        /// <typeparam name="TNew">変換先の型</typeparam>
        /// <typeparam name="TOld">変換元の型</typeparam>
        /// <param name="model">変換元のモデル</param>
        /// <returns>変換後のモデル。null の場合は既定値</returns>
        public static TNew ConverModel<TNew, TOld>(TOld model)
        {
            if (model == null)
            {
                return default(TNew);
            }
            // A new copier per call scopes the identity map to this graph; the target namespace is
            // TNew's, so every nested model is looked up by simple name there, not in each
            // property type's own namespace.
            return (TNew)new ModelCopier(typeof(TNew).Namespace).Convert(model, typeof(TNew));
        }

        /// <summary>
        /// モデルをバイト列にシリアライズします。
        /// </summary>
        /// <typeparam name="T">モデルの型</typeparam>
        /// <param name="model">モデル</param>
        /// <returns>バイト列</returns>
        public static byte[] Serialize<T>(T model)
        {
            using (var stream = new MemoryStream())
            {
                new BinaryFormatter().Serialize(stream, model);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// バイト列を、T の名前空間のモデルとしてデシリアライズします。
        /// </summary>
        /// <typeparam name="T">読み込む型</typeparam>
        /// <param name="data">バイト列</param>
        /// <returns>モデル。data が null の場合は既定値</returns>
        public static T ExtractFrom<T>(byte[] data)
        {
            if (data == null)
            {
                return default(T);
            }
            using (var stream = new MemoryStream(data))
            {
                // The binder rewrites stored model type names, including generic arguments, to T's
                // namespace; names it does not map fall back to the formatter's normal resolution.
                var formatter = new BinaryFormatter
                {
                    Binder = new SeikyuConvertSerializationBinder
                    {
                        ConvertModelNamespace = typeof(T).Namespace
                    }
                };
                return (T)formatter.Deserialize(stream);
            }
        }
    }
    /// <summary>
    /// モデルの値を別のバージョンのモデルへ写します (ConverModel の実装)。
    /// </summary>
    internal class ModelCopier
    {
        /// <summary>
        /// 変換先のモデルの名前空間
        /// </summary>
        private readonly string _targetNamespace;

        /// <summary>
        /// 変換済みのオブジェクト (同じオブジェクトを二度変換しないため)
        /// </summary>
        private readonly Dictionary<object, object> _converted = new Dictionary<object, object>(new ReferenceComparer());

        internal ModelCopier(string targetNamespace)
        {
            _targetNamespace = targetNamespace;
        }

        /// <summary>
        /// 値を targetType の値に変換します。変換できない場合は既定値を返します。
        /// </summary>
        internal object Convert(object value, Type targetType)
        {
            // Null maps to the target's default, so a null source copied to an int property
            // becomes 0 and one copied to a decimal? property becomes null.
            if (value == null)
            {
                return DefaultOf(targetType);
            }

            // Nullable targets are unwrapped, so a string "12" aimed at int? converts as int and
            // comes back as a boxed 12, which an int? setter accepts.
            var underlying = Nullable.GetUnderlyingType(targetType) ?? targetType;
            var sourceType = value.GetType();

            // Enums are tested before IsSimple, which also counts them, so they go through name
            // matching rather than ChangeType.
            if (underlying.IsEnum)
            {
                return ConvertEnum(value, underlying);
            }
            // Testing the source side too sends a simple value aimed at a model type to
            // ConvertSimple, where it falls to the default; strings and byte arrays stop here
            // before the IEnumerable branch.
            if (IsSimple(underlying) || IsSimple(sourceType))
            {
                return ConvertSimple(value, underlying, targetType);
            }
            // Collections are rebuilt each time and never enter the identity map, so one list
            // shared by two models becomes two lists.
            if (value is IEnumerable && !(value is string))
            {
                return ConvertCollection((IEnumerable)value, targetType);
            }

            object converted;
            if (_converted.TryGetValue(value, out converted))
            {
                return converted;
            }

            var modelType = ResolveModelType(sourceType, targetType);
            if (modelType == null)
            {
                return DefaultOf(targetType);
            }
            var instance = CreateInstance(modelType);
            // The instance is recorded before its properties are copied, so a child pointing back
            // to this object resolves to the instance under construction instead of recursing
            // without end.
            _converted[value] = instance;
            CopyProperties(value, instance);
            return instance;
        }

        /// <summary>
        /// 同じ名前のプロパティの値を写します。
        /// </summary>
        private void CopyProperties(object source, object target)
        {
            // Grouping by name and taking the first keeps one entry when a derived class hides a
            // base property with new, which would otherwise make ToDictionary throw on the
            // duplicate key.
            var sourceProperties = source.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public)
                .Where(p => p.CanRead && p.GetIndexParameters().Length == 0)
                .GroupBy(p => p.Name)
                .ToDictionary(g => g.Key, g => g.First());

            foreach (var property in target.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public)
                .Where(p => p.GetIndexParameters().Length == 0)
                .GroupBy(p => p.Name)
                .Select(g => g.First()))
            {
                PropertyInfo sourceProperty;
                if (!sourceProperties.TryGetValue(property.Name, out sourceProperty))
                {
                    continue;
                }

                object sourceValue;
                try
                {
                    // A throwing getter surfaces as TargetInvocationException; only that property
                    // is skipped and the target keeps its current value.
                    sourceValue = sourceProperty.GetValue(source, null);
                }
                catch (TargetInvocationException)
                {
                    continue;
                }

                var setter = property.GetSetMethod(true);
                if (setter != null)
                {
                    setter.Invoke(target, new[] { Convert(sourceValue, property.PropertyType) });
                }
                else if (property.CanRead && sourceValue is IEnumerable && !(sourceValue is string))
                {
                    // 読み取り専用のコレクションは中身を入れ替える
                    var list = property.GetValue(target, null) as IList;
                    // A get-only collection can only be filled in place: the target's existing
                    // list, usually created by its constructor, is cleared and refilled, and it is
                    // left untouched when null, read-only or fixed-size such as an array.
                    if (list != null && !list.IsReadOnly && !list.IsFixedSize)
                    {
                        // Without a generic element type the items are converted against object,
                        // so simple items pass through unchanged and model items are still mapped
                        // by name.
                        var elementType = ElementType(property.PropertyType) ?? typeof(object);
                        list.Clear();
                        foreach (var item in (IEnumerable)sourceValue)
                        {
                            list.Add(Convert(item, elementType));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 変換先のモデルの型を決めます。変換元と同じ名前の型が変換先の名前空間にあればその型、
        /// なければプロパティの型 (具象型の場合) です。
        /// </summary>
        private Type ResolveModelType(Type sourceType, Type targetType)
        {
            // Only the source type's simple Name is used; the found type must fit the declared
            // type and be concrete, so a FormQuoteDeliveryInvoice behind an abstract FormBase
            // property becomes the target namespace's FormQuoteDeliveryInvoice.
            var named = FindType(_targetNamespace + "." + sourceType.Name);
            if (named != null && targetType.IsAssignableFrom(named) && !named.IsAbstract)
            {
                return named;
            }
            if (!targetType.IsAbstract && !targetType.IsInterface)
            {
                return targetType;
            }
            return null;
        }

        private object ConvertCollection(IEnumerable source, Type targetType)
        {
            if (targetType.IsArray)
            {
                // Each element is converted first: a source [3, null] becomes an int[] of {3, 0},
                // since null maps to the default of int, and Array.Copy then unboxes the object[]
                // into the typed array.
                var arrayElement = targetType.GetElementType();
                var items = source.Cast<object>().Select(x => Convert(x, arrayElement)).ToArray();
                var array = Array.CreateInstance(arrayElement, items.Length);
                Array.Copy(items, array, items.Length);
                return array;
            }

            var elementType = ElementType(targetType);
            if (elementType == null)
            {
                // A target with no generic element type gets the source collection itself only
                // when it is already an instance of that type, otherwise null.
                return targetType.IsInstanceOfType(source) ? source : null;
            }

            var collectionType = targetType;
            // Interface and abstract targets are built as List<T>, so IList<FormItem> becomes
            // List<FormItem>; an interface that List<T> does not implement gives null.
            if (targetType.IsInterface || targetType.IsAbstract)
            {
                collectionType = typeof(List<>).MakeGenericType(elementType);
                if (!targetType.IsAssignableFrom(collectionType))
                {
                    return null;
                }
            }

            var collection = Activator.CreateInstance(collectionType);
            // A concrete collection type needs a public parameterless constructor for
            // Activator.CreateInstance and a public Add taking exactly the element type; without
            // that Add the result is null.
            var add = collectionType.GetMethod("Add", new[] { elementType });
            if (add == null)
            {
                return null;
            }
            foreach (var item in source)
            {
                add.Invoke(collection, new[] { Convert(item, elementType) });
            }
            return collection;
        }

        private static object ConvertEnum(object value, Type enumType)
        {
            // Matching by name first keeps a member's meaning when numbers differ between
            // versions; a name absent from the target, or a combined flags value with no single
            // name, falls to the numeric path.
            if (value.GetType().IsEnum)
            {
                var name = Enum.GetName(value.GetType(), value);
                if (name != null && Enum.IsDefined(enumType, name))
                {
                    return Enum.Parse(enumType, name);
                }
            }
            try
            {
                // Numbers and numeric strings convert by value, so "2" becomes the member whose
                // value is 2; Enum.ToObject also accepts values no member defines, and anything
                // that is not a number gives the zero value.
                return Enum.ToObject(enumType, System.Convert.ToInt64(value));
            }
            catch (Exception)
            {
                return Activator.CreateInstance(enumType);
            }
        }

        private static object ConvertSimple(object value, Type underlying, Type targetType)
        {
            // A value already of the target type is returned as is, so a string or byte array ends
            // up referenced by both models.
            if (underlying.IsInstanceOfType(value))
            {
                return value;
            }
            try
            {
                var text = value as string;
                // Blank strings give the default instead of a parse error: " " aimed at decimal?
                // gives null and aimed at int gives 0.
                if (text != null && string.IsNullOrWhiteSpace(text))
                {
                    return DefaultOf(targetType);
                }
                if (underlying == typeof(Guid))
                {
                    return new Guid(value.ToString());
                }
                // Any failure here, such as "abc" aimed at decimal, is swallowed and yields the
                // default.
                return System.Convert.ChangeType(value, underlying);
            }
            catch (Exception)
            {
                return DefaultOf(targetType);
            }
        }

        private static bool IsSimple(Type type)
        {
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime)
                || type == typeof(Guid) || type == typeof(TimeSpan) || type == typeof(byte[]) || Nullable.GetUnderlyingType(type) != null;
        }

        private static Type ElementType(Type collectionType)
        {
            if (collectionType.IsArray)
            {
                return collectionType.GetElementType();
            }
            // The element type is T of the type itself when it is IEnumerable<T>, else of the
            // first IEnumerable<> it implements, or null for non-generic collections.
            var enumerable = collectionType.IsGenericType && collectionType.GetGenericTypeDefinition() == typeof(IEnumerable<>)
                ? collectionType
                : collectionType.GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>));
            return enumerable == null ? null : enumerable.GetGenericArguments()[0];
        }

        private static object DefaultOf(Type type)
        {
            // A boxed zero for non-nullable value types lets setters, arrays and Add calls receive
            // a valid value; nullable and reference types get null.
            return type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
        }

        private static object CreateInstance(Type type)
        {
            // A parameterless constructor, public or not, is run when present so constructor-made
            // members such as Items and Format exist; otherwise every field starts as zero or null
            // with no constructor run.
            var constructor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return constructor != null ? constructor.Invoke(null) : FormatterServices.GetUninitializedObject(type);
        }

        private static Type FindType(string fullName)
        {
            // Only loaded assemblies are searched, in load order, and the first match wins;
            // nothing is cached.
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                var type = assembly.GetType(fullName, false);
                if (type != null)
                {
                    return type;
                }
            }
            return null;
        }

        /// <summary>
        /// オブジェクトの同一性で比較します。
        /// </summary>
        private class ReferenceComparer : IEqualityComparer<object>
        {
            /// <summary>
            /// Identity comparison keeps distinct source objects apart even when their type
            /// overrides Equals, and RuntimeHelpers.GetHashCode ignores any GetHashCode override.
            /// </summary>
            public new bool Equals(object x, object y)
            {
                return ReferenceEquals(x, y);
            }

            public int GetHashCode(object obj)
            {
                return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(obj);
            }
        }
    }
}
