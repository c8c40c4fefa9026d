// Test helper: runs a program of the chain under Mono in the test's X display, and closes the
// windows with the given titles as they appear, as a user closes a window (WM_DELETE_WINDOW).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;

static class MonoProgram
{
    [DllImport("libX11.so.6")] static extern IntPtr XOpenDisplay(IntPtr name);
    [DllImport("libX11.so.6")] static extern int XCloseDisplay(IntPtr display);
    [DllImport("libX11.so.6")] static extern IntPtr XDefaultRootWindow(IntPtr display);
    [DllImport("libX11.so.6")] static extern int XQueryTree(IntPtr display, IntPtr w, out IntPtr root, out IntPtr parent, out IntPtr children, out uint count);
    [DllImport("libX11.so.6")] static extern int XFetchName(IntPtr display, IntPtr w, out IntPtr name);
    [DllImport("libX11.so.6")] static extern int XFree(IntPtr data);
    [DllImport("libX11.so.6")] static extern IntPtr XInternAtom(IntPtr display, string name, bool onlyIfExists);
    [DllImport("libX11.so.6")] static extern int XSendEvent(IntPtr display, IntPtr w, bool propagate, IntPtr mask, ref ClientMessage e);
    [DllImport("libX11.so.6")] static extern int XFlush(IntPtr display);
    [DllImport("libX11.so.6")] static extern IntPtr XSetErrorHandler(ErrorHandler handler);
    delegate int ErrorHandler(IntPtr display, IntPtr error);
    // A window that goes away while it is looked at is no error of the test's
    static readonly ErrorHandler ignore = (display, error) => 0;

    // XClientMessageEvent, in the 192 bytes of an XEvent
    [StructLayout(LayoutKind.Sequential, Size = 192)]
    struct ClientMessage
    {
        public int type; public IntPtr serial; public int send_event; public IntPtr display; public IntPtr window;
        public IntPtr message_type; public int format; public IntPtr data0, data1, data2, data3, data4;
    }

    /// <summary>Runs exe under Mono in dir and returns its exit code; closed gets the title of each window closed.</summary>
    public static int Run(string exe, string dir, List<string> closed, params string[] titles)
    {
        XSetErrorHandler(ignore);
        // Opened first, so that Xvfb does not reset between the last test's program and this one
        IntPtr display = XOpenDisplay(IntPtr.Zero);
        if (display == IntPtr.Zero) throw new InvalidOperationException("no X display");
        var p = Process.Start(new ProcessStartInfo("mono", "--debug \"" + exe + "\"") { WorkingDirectory = dir, UseShellExecute = false });
        // When each window was first seen, and when the close was last sent to it (sent again
        // every 2 seconds while the window is there, in case the program was not ready for it)
        var seen = new Dictionary<IntPtr, DateTime>();
        var sent = new Dictionary<IntPtr, DateTime>();
        try
        {
            for (DateTime end = DateTime.Now.AddMinutes(2); !p.WaitForExit(200);)
            {
                if (DateTime.Now > end) { p.Kill(); throw new TimeoutException(exe + " did not end"); }
                foreach (var w in Windows(display, XDefaultRootWindow(display)))
                {
                    if (Array.IndexOf(titles, w.Value) < 0) continue;
                    if (!seen.ContainsKey(w.Key)) { seen[w.Key] = DateTime.Now; continue; }
                    if (DateTime.Now - seen[w.Key] < TimeSpan.FromSeconds(1)) continue;
                    if (sent.ContainsKey(w.Key) && DateTime.Now - sent[w.Key] < TimeSpan.FromSeconds(2)) continue;
                    var e = new ClientMessage { type = 33, display = display, window = w.Key, format = 32,
                        message_type = XInternAtom(display, "WM_PROTOCOLS", false), data0 = XInternAtom(display, "WM_DELETE_WINDOW", false) };
                    XSendEvent(display, w.Key, false, IntPtr.Zero, ref e);
                    XFlush(display);
                    if (!sent.ContainsKey(w.Key)) closed.Add(w.Value);
                    sent[w.Key] = DateTime.Now;
                }
            }
            return p.ExitCode;
        }
        finally { XCloseDisplay(display); }
    }

    static IEnumerable<KeyValuePair<IntPtr, string>> Windows(IntPtr display, IntPtr window)
    {
        IntPtr root, parent, children; uint count;
        if (XQueryTree(display, window, out root, out parent, out children, out count) == 0) yield break;
        var list = new IntPtr[count];
        if (count > 0) { Marshal.Copy(children, list, 0, (int)count); XFree(children); }
        foreach (var child in list)
        {
            IntPtr name;
            if (XFetchName(display, child, out name) != 0 && name != IntPtr.Zero)
            {
                yield return new KeyValuePair<IntPtr, string>(child, Marshal.PtrToStringAnsi(name));
                XFree(name);
            }
            foreach (var w in Windows(display, child)) yield return w;
        }
    }
}
