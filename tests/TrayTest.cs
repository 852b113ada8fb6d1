/*
 * Runs the program's private Main twice on one background thread through reflection. The test
 * waits until the process field holds a live process, then clicks the tray menu's first item and
 * checks that Main returns, the icon is hidden and the process exits. With the SignerApp folder
 * renamed, a second Main must then fail with a Win32Exception, and the folder is restored either
 * way.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

public class TrayTest
{
    const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Static;
    static readonly Type Program = Type.GetType("IxleNo.Program, IxleNo");

    static object Field(string name) => Program.GetField(name, Private).GetValue(null);

    static void Main() => Program.GetMethod("Main", Private).Invoke(null, null);

    static bool Running(object process)
    {
        try { return process is Process p && !p.HasExited; }
        catch (InvalidOperationException) { return false; } // assigned, not yet started
    }

    // One thread runs every call of Main (see shared notes on Mono's Windows Forms).
    [Fact]
    public void ExitEndsTrayAndSigner_MissingSignerStopsStart()
    {
        string signer = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SignerApp");
        Exception error = null, missing = null;
        Directory.SetCurrentDirectory(Path.GetTempPath()); // not the program's folder
        var ui = new Thread(() =>
        {
            try
            {
                Main();
                // This only runs after the first Main has returned, so the rename cannot disturb
                // the running process.
                Directory.Move(signer, signer + "~");
                try { Main(); }
                catch (TargetInvocationException e) { missing = e.InnerException; }
                finally { Directory.Move(signer + "~", signer); }
            }
            catch (Exception e) { error = e; }
        }) { IsBackground = true };
        ui.Start();

        // The field is read again on each poll because the UI thread assigns it.
        Assert.True(SpinWait.SpinUntil(() => Running(Field("_apiProcess")), 20000));
        var icon = (NotifyIcon)Field("_trayIcon");
        var process = (Process)Field("_apiProcess");
        Assert.True(icon.Visible);
        icon.ContextMenuStrip.Items[0].PerformClick();
        Assert.True(ui.Join(20000));
        Assert.Null(error);
        Assert.False(icon.Visible);
        Assert.True(process.WaitForExit(5000));
        // The reflection wrapper was unwrapped when caught, so this checks the program's own
        // error.
        Assert.IsType<Win32Exception>(missing);
    }
}
