/*
 * Rebuilds the taskbar jump list through shell COM interfaces declared in this class.
 * RefreshJumpList begins a list, turns each JumpListParameter into a shell link with its path,
 * arguments, icon and title, adds the links to one collection, appends that as a single custom
 * category and commits. Any failure aborts the list and rethrows. Titles pass through the link's
 * property store as a string PROPVARIANT whose native memory is freed after use. The ComImport
 * interfaces must keep the shell's method order.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using Obtato.Seikyu.Model;

namespace Obtato.Seikyu.BizLogic.Data.ServiceAgent
{
    /// <summary>
    /// タスクバーのジャンプリストを更新するサービス。Through the Windows shell's
    /// ICustomDestinationList: each item is a shell link to AppPath with Arguments, shown under
    /// Title in the category; the list replaces the one shown before. Windows only.
    /// </summary>
    public class JumpListService : IJumpListService
    {
        public void RefreshJumpList(string category, IEnumerable<JumpListParameter> items)
        {
            // Creating the COM class makes the shell's destination list object, and the cast
            // queries it for ICustomDestinationList.
            var destinationList = (ICustomDestinationList)new CDestinationList();
            try
            {
                uint minSlots;
                var removedIid = typeof(IObjectArray).GUID;
                object removed;
                // BeginList must come before AppendCategory and CommitList. It also returns the
                // minimum slot count and the items the user removed, neither of which is used
                // here.
                destinationList.BeginList(out minSlots, ref removedIid, out removed);

                // Links are added in the order of items, which is the order they appear in the
                // category.
                var collection = (IObjectCollection)new CEnumerableObjectCollection();
                foreach (var item in items)
                {
                    collection.AddObject(CreateShellLink(item));
                }

                // All the links go under one category named by category.
                destinationList.AppendCategory(category, (IObjectArray)collection);
                // CommitList replaces the list shown before with the new one.
                destinationList.CommitList();
            }
            catch
            {
                // AbortList discards the list begun by BeginList, and throw; then rethrows the
                // original exception unchanged.
                destinationList.AbortList();
                throw;
            }
        }

        private static IShellLinkW CreateShellLink(JumpListParameter item)
        {
            var link = (IShellLinkW)new CShellLink();
            // AppPath also serves as the icon source, and index 0 takes its first icon.
            link.SetPath(item.AppPath);
            link.SetArguments(item.Arguments);
            link.SetIconLocation(item.AppPath, 0);

            // The link object also exposes IPropertyStore, so the cast queries it for the title
            // property.
            var store = (IPropertyStore)link;
            var title = new PropVariant(item.Title);
            try
            {
                // Copied to a local so the shared static key is not passed by ref.
                var key = PKEY_Title;
                store.SetValue(ref key, ref title);
                // Commit stores the title on the link before the link is added to the collection.
                store.Commit();
            }
            finally
            {
                // Frees the string allocated in the PropVariant constructor, on success and on
                // failure alike.
                title.Clear();
            }
            return link;
        }

        /// <summary>
        /// Key passed to SetValue for the item title: a format ID and a property ID, handed to the
        /// shell as they stand.
        /// </summary>
        private static PropertyKey PKEY_Title = new PropertyKey(new Guid("F29F85E0-4FF9-1068-AB91-08002B27B3D9"), 2);

        #region shell COM

        /// <summary>
        /// Must match the native PROPERTYKEY layout, a GUID followed by a 32-bit ID in this order;
        /// reordering the fields breaks every call that passes it.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        private struct PropertyKey
        {
            private readonly Guid _formatId;
            private readonly uint _propertyId;

            public PropertyKey(Guid formatId, uint propertyId)
            {
                this._formatId = formatId;
                this._propertyId = propertyId;
            }
        }

        /// <summary> A PROPVARIANT holding a string (VT_LPWSTR). </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct PropVariant
        {
            /// <summary>
            /// Type tag that marks the value as a pointer to a Unicode string.
            /// </summary>
            private const ushort VT_LPWSTR = 31;

            /// <summary>
            /// The field order and sizes follow the native PROPVARIANT: a 2-byte type, three
            /// reserved words, then a value union two pointers wide, the same size as the native
            /// struct on 32-bit and 64-bit.
            /// </summary>
            private ushort _vt;
            private ushort _reserved1;
            private ushort _reserved2;
            private ushort _reserved3;
            private IntPtr _value;
            private IntPtr _value2;

            public PropVariant(string value)
            {
                this._vt = VT_LPWSTR;
                this._reserved1 = 0;
                this._reserved2 = 0;
                this._reserved3 = 0;
                // Allocates an unmanaged copy of the string that the struct owns until Clear.
                this._value = Marshal.StringToCoTaskMemUni(value);
                this._value2 = IntPtr.Zero;
            }

            public void Clear()
            {
                // PropVariantClear frees the value according to its type tag; copies of the struct
                // share the same pointer, so Clear must run exactly once per constructed value.
                PropVariantClear(ref this);
            }

            [DllImport("ole32.dll")]
            private static extern int PropVariantClear(ref PropVariant pvar);
        }

        /// <summary>
        /// A ComImport class: new creates the shell object with this class ID, and the object is
        /// used only through interface casts. The same holds for the two classes below.
        /// </summary>
        [ComImport, Guid("77f10cf0-3db5-4966-b520-b7c54fd35ed6"), ClassInterface(ClassInterfaceType.None)]
        private class CDestinationList
        {
        }

        [ComImport, Guid("2d3468c1-36a7-43b6-ac24-d3f02fd9607a"), ClassInterface(ClassInterfaceType.None)]
        private class CEnumerableObjectCollection
        {
        }

        [ComImport, Guid("00021401-0000-0000-C000-000000000046"), ClassInterface(ClassInterfaceType.None)]
        private class CShellLink
        {
        }

        /// <summary>
        /// Methods are declared in the native interface order, including the unused ones, because
        /// COM calls them by slot position; removing or reordering one shifts every call after it.
        /// </summary>
        [ComImport, Guid("6332debf-87b5-4670-90c0-5e57b408a49e"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface ICustomDestinationList
        {
            void SetAppID([MarshalAs(UnmanagedType.LPWStr)] string pszAppID);

            void BeginList(out uint pcMinSlots, ref Guid riid, [MarshalAs(UnmanagedType.Interface)] out object ppv);

            void AppendCategory([MarshalAs(UnmanagedType.LPWStr)] string pszCategory, [MarshalAs(UnmanagedType.Interface)] IObjectArray poa);

            void AppendKnownCategory(int category);

            void AddUserTasks([MarshalAs(UnmanagedType.Interface)] IObjectArray poa);

            void CommitList();

            void GetRemovedDestinations(ref Guid riid, [MarshalAs(UnmanagedType.Interface)] out object ppv);

            void DeleteList([MarshalAs(UnmanagedType.LPWStr)] string pszAppID);

            void AbortList();
        }

        [ComImport, Guid("92ca9dcd-5622-4bba-a805-5e9f541bd8c9"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IObjectArray
        {
            void GetCount(out uint pcObjects);

            void GetAt(uint uiIndex, ref Guid riid, [MarshalAs(UnmanagedType.Interface)] out object ppv);
        }

        /// <summary>
        /// Repeats IObjectArray's two methods first because a ComImport interface does not take
        /// slots from a base interface; AddObject is the only member called here.
        /// </summary>
        [ComImport, Guid("5632b1a4-e38a-400a-928a-d4cd63230295"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IObjectCollection
        {
            // IObjectArray
            void GetCount(out uint pcObjects);

            void GetAt(uint uiIndex, ref Guid riid, [MarshalAs(UnmanagedType.Interface)] out object ppv);

            // IObjectCollection
            void AddObject([MarshalAs(UnmanagedType.Interface)] object punk);

            void AddFromArray([MarshalAs(UnmanagedType.Interface)] IObjectArray poaSource);

            void RemoveObjectAt(uint uiIndex);

            void Clear();
        }

        /// <summary>
        /// Keeps the native slot order as well; only SetPath, SetArguments and SetIconLocation are
        /// called here.
        /// </summary>
        [ComImport, Guid("000214F9-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IShellLinkW
        {
            void GetPath([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszFile, int cchMaxPath, IntPtr pfd, uint fFlags);

            void GetIDList(out IntPtr ppidl);

            void SetIDList(IntPtr pidl);

            void GetDescription([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszName, int cchMaxName);

            void SetDescription([MarshalAs(UnmanagedType.LPWStr)] string pszName);

            void GetWorkingDirectory([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszDir, int cchMaxPath);

            void SetWorkingDirectory([MarshalAs(UnmanagedType.LPWStr)] string pszDir);

            void GetArguments([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszArgs, int cchMaxPath);

            void SetArguments([MarshalAs(UnmanagedType.LPWStr)] string pszArgs);

            void GetHotkey(out short pwHotkey);

            void SetHotkey(short wHotkey);

            void GetShowCmd(out int piShowCmd);

            void SetShowCmd(int iShowCmd);

            void GetIconLocation([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszIconPath, int cchIconPath, out int piIcon);

            void SetIconLocation([MarshalAs(UnmanagedType.LPWStr)] string pszIconPath, int iIcon);

            void SetRelativePath([MarshalAs(UnmanagedType.LPWStr)] string pszPathRel, uint dwReserved);

            void Resolve(IntPtr hwnd, uint fFlags);

            void SetPath([MarshalAs(UnmanagedType.LPWStr)] string pszFile);
        }

        /// <summary>
        /// Only SetValue and Commit are called; the other methods are kept so that both land in the
        /// right slots.
        /// </summary>
        [ComImport, Guid("886d8eeb-8cf2-4446-8d02-cdba1dbdcf99"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IPropertyStore
        {
            void GetCount(out uint cProps);

            void GetAt(uint iProp, out PropertyKey pkey);

            void GetValue(ref PropertyKey key, out PropVariant pv);

            void SetValue(ref PropertyKey key, ref PropVariant pv);

            void Commit();
        }

        #endregion
    }
}
