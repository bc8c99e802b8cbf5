/*
 * A message-only window that registers hardware key code 91 as a hotkey on itself. When WM_HOTKEY
 * arrives, it sends the current game form behind other windows. Every message it receives is
 * also written, by arrival number, into test.param in the application folder, and the file is
 * rewritten each time.
 */
using System;
using Microsoft.Win32;
using Microsoft.WindowsCE.Forms;
using System.Runtime.InteropServices;
using System.IO;
using System.Reflection;
using SmartGame;

namespace Balls
{
    class MessageHandler : MessageWindow
    {
        [DllImport("coredll.dll")]
        private static extern bool RegisterHotKey(IntPtr hWnd, int id, int fsModifiers, int vlc);
        [DllImport("coredll.dll")]
        protected static extern bool UnregisterFunc1(uint fsModifiers, int id);

        public static uint MOD_WIN = 0x0008;
        public static int VK_THOME = 91;
        public static int WM_HOTKEY = 0x0312;
        public static int MOD_KEYUP = 0x1000;

        private int cpt;
        private ParamFile messageFile;
        private string applicationDirectory;

        /// <summary>
        /// The hotkey is registered on this window's own handle, so WndProc receives WM_HOTKEY.
        /// </summary>
        public MessageHandler()
        {
            cpt = 0;
            Assembly assembly = Assembly.GetExecutingAssembly();
            applicationDirectory = Path.GetDirectoryName(assembly.GetModules()[0].FullyQualifiedName);
            if (!applicationDirectory.EndsWith("\\")) applicationDirectory += "\\";
            messageFile = new ParamFile(applicationDirectory + "test.param", false);
            // Any existing claim on the key is released before it is registered for this window.
            UnregisterFunc1(0, VK_THOME);
            RegisterHotKey(Hwnd, VK_THOME, 0, VK_THOME);
        }

        protected override void WndProc(ref Message msg)
        {
            // The counter grows with each message, giving keys Mess0, Mess1 and so on.
            messageFile.SetInt("Mess"+cpt.ToString(), msg.Msg);
            messageFile.WriteFile(applicationDirectory + "test.param");
            cpt++;

            base.WndProc(ref msg);

            // This check runs only after the base handler has processed the message.
            if (msg.Msg == WM_HOTKEY)
            {
                SGGlobals.gCurrentForm.SendToBack();
            }
        }
    }
}
