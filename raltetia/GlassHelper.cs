/*
 * Extends the desktop window manager's glass frame into a WPF window's client area through
 * P/Invoke. ExtendGlassFrame first checks that composition is on and then gets the window's Win32
 * handle. It makes both the WPF background and the HWND's composition background transparent, then
 * passes the Thickness, converted into MARGINS, to dwmapi.
 */
using System;
using System.Windows.Interop;
using System.Windows;
using System.Windows.Media;
using System.Runtime.InteropServices;
using raltetia;

namespace raltetia
{
    /// <summary>
    /// The frame margins DwmExtendFrameIntoClientArea takes, in pixels.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct MARGINS
    {
        public int cxLeftWidth;
        public int cxRightWidth;
        public int cyTopHeight;
        public int cyBottomHeight;

        /// <summary>
        /// Takes the margins from a Thickness.
        /// </summary>
        public MARGINS(Thickness t)
        {
            // Casting to int truncates fractional values, e.g. a Left of 5.7 becomes 5.
            cxLeftWidth = (int)t.Left;
            cxRightWidth = (int)t.Right;
            cyTopHeight = (int)t.Top;
            cyBottomHeight = (int)t.Bottom;
        }
    }

    public class GlassHelper
    {
        /// <summary>
        /// PreserveSig = false makes the marshaler turn a failing HRESULT into a thrown exception
        /// instead of returning it.
        /// </summary>
        [DllImport("dwmapi.dll", PreserveSig = false)]
        private static extern void DwmExtendFrameIntoClientArea(IntPtr hWnd, ref MARGINS pMarInset);

        [DllImport("dwmapi.dll", PreserveSig = false)]
        public static extern bool DwmIsCompositionEnabled();

        public static bool ExtendGlassFrame(Window window, System.Windows.Thickness margin)
        {
            // Returns false without changing the window when composition is off, so the caller
            // keeps its own background.
            if (!DwmIsCompositionEnabled())
            {
                return false;
            }

            IntPtr windowHandle = (new WindowInteropHelper(window)).Handle;

            // The handle stays zero until the window's HWND has been created, so calling this
            // before the window is shown throws.
            if (windowHandle == IntPtr.Zero)
            {
                throw new InvalidOperationException("The Window must be shown before extending glass.");
            }

            // Set the background to transparent from both the WPF and Win32 perspectives
            window.Background = Brushes.Transparent;
            HwndSource.FromHwnd(windowHandle).CompositionTarget.BackgroundColor = Colors.Transparent;

            MARGINS mgn = new MARGINS(margin);
            DwmExtendFrameIntoClientArea(windowHandle, ref mgn);
            return true;
        }
    }
}
