/*
 * Checks a file's Authenticode signature through the WinVerifyTrust function in wintrust.dll.
 * Verify copies a WinTrustFileInfo holding the path into unmanaged memory, points a WinTrustData
 * at that block, and asks for the generic verify action with no UI and no revocation check. The
 * block is freed in a finally, and a missing DLL or entry point counts as an unverified file.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Obtato.Seikyu.Presentation
{
    /// <summary>
    /// ファイルのデジタル署名 (Authenticode) を検証する
    /// </summary>
    public static class DigitalSign
    {
        private static readonly Guid WINTRUST_ACTION_GENERIC_VERIFY_V2 = new Guid("00AAC56B-CD44-11d0-8CC2-00C04FC295EE");
        private const uint WTD_UI_NONE = 2;
        private const uint WTD_REVOKE_NONE = 0;
        private const uint WTD_CHOICE_FILE = 1;
        private const uint WTD_STATEACTION_IGNORE = 0;

        /// <summary>
        /// Sequential layout with Unicode marshaling sends pcwszFilePath as a pointer to a UTF-16
        /// string, and cbStruct records the marshaled size.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private class WinTrustFileInfo
        {
            public uint cbStruct = (uint)Marshal.SizeOf(typeof(WinTrustFileInfo));
            public string pcwszFilePath;
            public IntPtr hFile = IntPtr.Zero;
            public IntPtr pgKnownSubject = IntPtr.Zero;
        }

        /// <summary>
        /// Fields must stay in the declared order, because Sequential layout maps each one onto the
        /// native structure in turn; pFile is the only field set per call.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private class WinTrustData
        {
            public uint cbStruct = (uint)Marshal.SizeOf(typeof(WinTrustData));
            public IntPtr pPolicyCallbackData = IntPtr.Zero;
            public IntPtr pSIPClientData = IntPtr.Zero;
            public uint dwUIChoice = WTD_UI_NONE;
            public uint fdwRevocationChecks = WTD_REVOKE_NONE;
            public uint dwUnionChoice = WTD_CHOICE_FILE;
            public IntPtr pFile;
            public uint dwStateAction = WTD_STATEACTION_IGNORE;
            public IntPtr hWVTStateData = IntPtr.Zero;
            public IntPtr pwszURLReference = IntPtr.Zero;
            public uint dwProvFlags = 0;
            public uint dwUIContext = 0;
        }

        [DllImport("wintrust.dll", ExactSpelling = true, SetLastError = false, CharSet = CharSet.Unicode)]
        private static extern int WinVerifyTrust(IntPtr hwnd, [MarshalAs(UnmanagedType.LPStruct)] Guid pgActionID, [In] WinTrustData pWVTData);

        /// <summary>
        /// ファイルに有効なデジタル署名があるかどうかを検証する。
        /// </summary>
        /// <param name="filePath">検証するファイル</param>
        /// <returns>有効な署名があれば true。ファイルが無い、署名が無い、署名が無効、検証できない場合は false</returns>
        public static bool Verify(string filePath)
        {
            if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
            {
                return false;
            }

            var fileInfo = new WinTrustFileInfo { pcwszFilePath = filePath };
            var pFile = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(WinTrustFileInfo)));
            try
            {
                // The false argument skips freeing old contents, since the block is freshly
                // allocated; this call also allocates a native copy of the path string.
                Marshal.StructureToPtr(fileInfo, pFile, false);
                var data = new WinTrustData { pFile = pFile };
                // Only a zero result counts as trusted; every other status gives false.
                return WinVerifyTrust(new IntPtr(-1), WINTRUST_ACTION_GENERIC_VERIFY_V2, data) == 0;
            }
            catch (DllNotFoundException)
            {
                // 検証する仕組みが無い環境では、署名を確かめられないので有効としない
                return false;
            }
            catch (EntryPointNotFoundException)
            {
                return false;
            }
            finally
            {
                // DestroyStructure must run before FreeHGlobal, because it reads the string
                // pointer stored in the block and frees that copy.
                Marshal.DestroyStructure(pFile, typeof(WinTrustFileInfo));
                Marshal.FreeHGlobal(pFile);
            }
        }
    }
}
