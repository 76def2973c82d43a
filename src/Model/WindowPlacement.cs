/*
 * Extensions that read and restore a WPF window's placement through the Win32 GetWindowPlacement
 * and SetWindowPlacement calls on the window's native handle.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace AlviVik.XAMLUtilities
{
    public static class WindowPlacement
    {
        [DllImport("user32.dll")]
        private static extern bool SetWindowPlacement(IntPtr hWnd,
            [In] ref WINDOWPLACEMENT lpwndpl);

        [DllImport("user32.dll")]
        private static extern bool GetWindowPlacement(IntPtr hWnd,
            out WINDOWPLACEMENT lpwndpl);

        public static WINDOWPLACEMENT GetWindowPlacement(this Window window)
        {
            // The handle is zero until the window's native source exists, for example before the
            // window is shown.
            var handle = new WindowInteropHelper(window).Handle;
            WINDOWPLACEMENT placement;
            // A failed call yields a default placement instead of throwing.
            if (GetWindowPlacement(handle, out placement))
                return placement;
            else
                return default(WINDOWPLACEMENT);
        }

        public static void SetWindowPlacement(this Window window, ref WINDOWPLACEMENT placement)
        {
            var handle = new WindowInteropHelper(window).Handle;
            // Win32 expects length to hold the structure size, so it is set before the call;
            // because the struct is passed by ref, the caller sees this change.
            placement.length = Marshal.SizeOf(typeof(WINDOWPLACEMENT));
            SetWindowPlacement(handle, ref placement);
        }
    }
}
