/*
 * Releases a view-model object graph by reflection. Starting from one object, it nulls command
 * fields, recurses into fields holding ViewModelBaseEX subclasses, walks and clears list,
 * observable-collection and dictionary fields, resets every other field to its type's default, and
 * finally disposes the object if it is a ViewModelBaseEX. RemoveField is the recursive entry
 * point; RemoveCollectionItem and the RemoveCollection overloads feed collection elements back
 * into it. The shared _fetchedItem list lets each object be processed once. Every loop stops as
 * soon as Application.Current is null.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using Microsoft.Win32;

namespace Obtato.Seikyu.Presentation.Dialog
{
    internal class ViewModelReleaseHelper : IDisposable
    {
        /// <summary>
        /// Objects already visited or seeded to be left alone; RemoveField skips anything in here,
        /// which ends recursion on cyclic references and protects the ignore list given to
        /// RemoveFieldAsync.
        /// </summary>
        private List<object> _fetchedItem;

        internal ViewModelReleaseHelper()
        {
            _fetchedItem = new List<object>();
        }

        /// <summary>
        /// Copies the given items into the visited list, so none of them is ever released; a null
        /// argument makes ToList throw.
        /// </summary>
        internal ViewModelReleaseHelper(IEnumerable<object> preparedList)
        {
            _fetchedItem = preparedList.ToList();
        }

        /// <summary>
        /// Visits each screen-model element; stops as soon as the application has shut down, since clearing then
        /// has nothing left to release.
        /// </summary>
        private static void RemoveCollection<T>(ViewModelReleaseHelper thisObject, IEnumerable<T> collection)
        {
            foreach (var item in collection)
            {
                if (Application.Current == null)
                {
                    return;
                }
                if (item is ViewModels.ViewModelBaseEX)
                    thisObject.RemoveField(item);
            }
        }

        /// <summary>
        /// Dictionary counterpart: a key and a value are each released on their own if they are
        /// view models.
        /// </summary>
        private static void RemoveCollection<TKey, TValue>(ViewModelReleaseHelper thisObject, Dictionary<TKey, TValue> collection)
        {
            foreach (var keyValuePair in collection)
            {
                if (Application.Current == null)
                {
                    return;
                }
                if (keyValuePair.Key is ViewModels.ViewModelBaseEX)
                    thisObject.RemoveField(keyValuePair.Key);
                if (keyValuePair.Value is ViewModels.ViewModelBaseEX)
                    thisObject.RemoveField(keyValuePair.Value);
            }
        }

        /// <summary>
        /// The parameter only lets a Func&lt;object, object&gt; delegate bind to this method so its
        /// generic definition can be recovered by reflection; its value is never read.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA1801:RemoveUnusedParameters", MessageId = "type")]

        private static T GetDefaultValue<T>(T type)
        {
            return default(T);
        }

        /// <summary>
        /// Handles the fields declared on one level of the type hierarchy. Each field is treated by
        /// the first matching rule only. Every reflection call sits in its own empty catch, so one
        /// failing field does not stop the rest.
        /// </summary>
        private void RemoveFieldInternal(object obj, IEnumerable<FieldInfo> fields)
        {
            foreach (FieldInfo field in fields)
            {
                if (Application.Current == null)
                {
                    return;
                }
                // Only fields declared exactly as ICommand match; a field typed as a concrete
                // command class falls through to the default reset.
                if (field.FieldType == typeof(ICommand))
                {
                    try
                    {
                        field.SetValue(obj, null);
                    }
                    catch
                    {
                    }
                    continue;
                }
                if (field.FieldType.IsSubclassOf(typeof(ViewModels.ViewModelBaseEX)))
                {
                    try
                    {
                        // The value is read before the field is nulled so the child can still be
                        // walked after its parent lets go of it.
                        object fieldValue = field.GetValue(obj);
                        field.SetValue(obj, null);
                        RemoveField(fieldValue);
                        fieldValue = null;
                    }
                    catch
                    {
                    }
                    continue;
                }
                if (field.FieldType.GUID == typeof(ObservableCollection<>).GUID ||
                    field.FieldType.GUID == typeof(List<>).GUID ||
                    field.FieldType.GUID == typeof(Dictionary<,>).GUID)
                {
                    try
                    {
                        // Elements are released before the collection is cleared, since clearing
                        // first would leave nothing to walk.
                        RemoveCollectionItem(field.FieldType, field.GetValue(obj));
                    }
                    catch { }
                    try
                    {
                        Action action=null;
                        {
                        // Clear is found by name and run on the UI thread; Dispatcher.Invoke
                        // blocks here until it has run or failed, so the field is nulled only
                        // afterwards.
                        var ClearMethodInfo = field.FieldType.GetMethod("Clear", Type.EmptyTypes);
                        if (Application.Current != null)
                            Application.Current.Dispatcher.Invoke(action ?? (action = () =>
                            {
                                try
                                {
                                    ClearMethodInfo.Invoke(field.GetValue(obj), null);
                                }
                                catch { }
                            }));
                        }
                    }
                    catch
                    {
                    }
                    try
                    {
                        field.SetValue(obj, null);
                    }
                    catch
                    {
                    }
                    continue;
                }
                try
                {
                    // Builds GetDefaultValue<FieldType> and stores its result: an int field
                    // becomes 0, a string or class field becomes null.
                    MethodInfo getDefaultValueMaethodInfo = new Func<object, object>(GetDefaultValue<object>).Method.GetGenericMethodDefinition();
                    MethodInfo getDefaultValueMaethodInfoGenelic = getDefaultValueMaethodInfo.MakeGenericMethod(field.FieldType);
                    field.SetValue(obj, getDefaultValueMaethodInfoGenelic.Invoke(null, new object[] { field.GetValue(obj) }));
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// The delegate selects the overload, GetGenericMethodDefinition drops its object type
        /// arguments, and MakeGenericMethod puts in the real ones: List&lt;OrderViewModel&gt;
        /// invokes RemoveCollection&lt;OrderViewModel&gt;. Other types are ignored.
        /// </summary>
        private void RemoveCollectionItem(Type type, object obj)
        {
            if (type.GUID == typeof(ObservableCollection<>).GUID ||
                type.GUID == typeof(List<>).GUID)
            {
                MethodInfo removeMethodInfo = new Action<ViewModelReleaseHelper, IEnumerable<object>>(RemoveCollection).Method.GetGenericMethodDefinition();
                MethodInfo removeMethodInfoGeneric = removeMethodInfo.MakeGenericMethod(type.GetGenericArguments());
                removeMethodInfoGeneric.Invoke(null, new[] { this, obj });
            }
            else if (type.GUID == typeof(Dictionary<,>).GUID)
            {
                MethodInfo removeMethodInfo = new Action<ViewModelReleaseHelper, Dictionary<object, object>>(RemoveCollection).Method.GetGenericMethodDefinition();
                MethodInfo removeMethodInfoGeneric = removeMethodInfo.MakeGenericMethod(type.GetGenericArguments());
                removeMethodInfoGeneric.Invoke(null, new[] { this, obj });
            }

        }

        /// <summary>
        /// Null and already-visited objects return at once; the object is recorded before recursing
        /// so references back to it stop there.
        /// </summary>
        internal void RemoveField(object obj)
        {
            if (Application.Current == null)
            {
                return;
            }
            if (obj == null || _fetchedItem.Contains(obj))
            {
                return;
            }
            _fetchedItem.Add(obj);
            Type type = obj.GetType();
            // GetFields does not return private fields declared in base classes, so each level up
            // to object is queried separately.
            while (type != typeof(object))
            {
                RemoveCollectionItem(type, obj);
                var fields = type.GetFields(
                    BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.GetField);
                RemoveFieldInternal(obj,fields);
                type = type.BaseType;
                if (Application.Current == null)
                {
                    return;
                }
            }
            // Disposal comes last and is skipped when the application shut down midway.
            var viewModelBaseEx = obj as ViewModels.ViewModelBaseEX;
            if (viewModelBaseEx != null) viewModelBaseEx.Dispose();

        }

        /// <summary>
        /// Runs the release on a lowest-priority thread and returns at once. A nonzero NOREMOVELINK
        /// registry value turns it off; a missing key makes OpenSubKey return null, and that
        /// exception or a non-int value is caught, leaving 0.
        /// </summary>
        internal static void RemoveFieldAsync(object obj, IEnumerable<object> ignorelist)
        {

            int NOREMOVELINK = 0;
            try
            {
                NOREMOVELINK = (int)Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Wow6432Node\Obtato\Seikyu\11.0").GetValue("NOREMOVELINK", 0);
            }
            catch
            {
            }
            if (NOREMOVELINK != 0) return;

            new System.Threading.Thread(() =>
                {
                    // Exceptions from the walk are discarded; the helper is disposed afterwards.
                    using (var helper = new ViewModelReleaseHelper(ignorelist))
                    {
                        try
                        {
                            helper.RemoveField(obj);
                        }
                        catch
                        {

                        }
                    }
                })
            { Priority = System.Threading.ThreadPriority.Lowest }.Start();
        }

        public void Dispose()
        {
            try
            {
                _fetchedItem.Clear();
            }
            catch
            {

            }
        }
    }
}
