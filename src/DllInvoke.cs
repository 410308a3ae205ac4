using System;
using System.Runtime.InteropServices;

namespace CydeVo
{
    /// <summary>
    /// Loads a native DLL by path and hands back its exports as delegates.
    /// </summary>
    public class DllInvoke
    {
        [DllImport("kernel32.dll")]
        private static extern IntPtr LoadLibrary(string path);

        [DllImport("kernel32.dll")]
        private static extern IntPtr GetProcAddress(IntPtr lib, string funcName);

        private readonly IntPtr hLib;

        public DllInvoke(string DLLPath)
        {
            hLib = LoadLibrary(DLLPath);
        }

        /// <summary>
        /// The export named APIName as a delegate of type t.
        /// </summary>
        public Delegate Invoke(string APIName, Type t)
        {
            IntPtr api = GetProcAddress(hLib, APIName);
            return Marshal.GetDelegateForFunctionPointer(api, t);
        }
    }
}
