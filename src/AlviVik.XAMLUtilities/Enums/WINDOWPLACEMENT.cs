using System;
using System.Windows;

namespace AlviVik.XAMLUtilities
{
    /// <summary>
    /// WINDOWPLACEMENT stores the position, size, and state of a window
    /// </summary>
    public struct WINDOWPLACEMENT
    {
        /// <summary>
        /// Length of the structure.
        /// </summary>
        public int length;

        /// <summary>
        /// Flags for the placement.
        /// </summary>
        public int flags;

        /// <summary>
        /// ShowCmd for the window.
        /// </summary>
        public int showCmd;

        /// <summary>
        /// Minimum position.
        /// </summary>
        public System.Drawing.Point minPosition;

        /// <summary>
        /// Maximum position.
        /// </summary>
        public System.Drawing.Point maxPosition;

        /// <summary>
        /// What is the normal position.
        /// </summary>
        public RECT normalPosition;
    }

    /// <summary>
    /// A rectangle in Win32's layout: its left, top, right and bottom edges.
    /// </summary>
    public struct RECT
    {
        /// <summary>
        /// Keep the order Left, Top, Right, Bottom so the fields lay out like Win32's RECT. Width
        /// is Right minus Left, so Left 100 and Right 900 give 800.
        /// </summary>
        public int Left, Top, Right, Bottom;
    }
}
