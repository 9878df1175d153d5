/*
 * A hidden window that exists only to receive messages, such as WM_DEVICECHANGE after
 * RegisterDeviceNotification. Every message is handed to the CustomWindowProc given at creation
 * and then to the default window procedure.
 */
using System;
using System.Windows.Forms;

namespace IODevice.Win32
{
    public delegate void CustomWindowProc(ref Message msg);

    public class MessageWindow : NativeWindow
    {
        private CustomWindowProc _windowProc;

        public MessageWindow(CustomWindowProc windowProc)
        {
            _windowProc = windowProc;
            CreateParams cp = new CreateParams();
            cp.Caption = String.Empty;
            CreateHandle(cp);
        }

        /// <summary>
        /// The window's handle, for registering it with the system.
        /// </summary>
        public IntPtr WindowHwnd
        {
            get { return Handle; }
        }

        protected override void WndProc(ref Message m)
        {
            _windowProc(ref m);
            base.WndProc(ref m);
        }
    }
}
