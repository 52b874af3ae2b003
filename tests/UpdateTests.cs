using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using Xunit;

public class UpdateTests
{
    // Serves body at path on the update server the tests' config names, 404 elsewhere, and records each path asked for.
    static HttpListener Serve(string served, byte[] body, List<string> requested)
    {
        var listener = new HttpListener();
        listener.Prefixes.Add(ConfigurationManager.AppSettings["UpdateServer"] + "/");
        listener.Start();
        new Thread(() =>
        {
            try
            {
                while (true)
                {
                    HttpListenerContext context = listener.GetContext();
                    string path = context.Request.Url.AbsolutePath;
                    lock (requested)
                        requested.Add(path);
                    if (path == served)
                        context.Response.OutputStream.Write(body, 0, body.Length);
                    else
                        context.Response.StatusCode = 404;
                    context.Response.Close();
                }
            }
            catch (Exception)
            {
            }
        }) { IsBackground = true }.Start();
        return listener;
    }

    [Fact]
    public void UpdateLeavesTheServedReleaseInTheNewFile()
    {
        byte[] release = { 0x4D, 0x5A, 1, 2, 3 };
        var requested = new List<string>();
        // Only the release is served: a version file found by the check would end this process.
        HttpListener listener = Serve("/EggoBot/EggoBot_Release.exe", release, requested);
        string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
        Directory.SetCurrentDirectory(folder);
        try
        {
            using (var main = new Forms.Form1())
            {
                main.Show();
                WindowTests.Field<Button>(main, "button2").PerformClick();
                Forms.UpdateForm update = Application.OpenForms.OfType<Forms.UpdateForm>().Last();
                WindowTests.WaitFor(() => !WindowTests.Field<BackgroundWorker>(update, "backgroundWorker1").IsBusy);
                lock (requested)
                    Assert.Equal(new[] { "/EggoBot/Version.exe" }, requested);
                WindowTests.Field<Button>(update, "Update").PerformClick();
            }
            Assert.Equal(release, File.ReadAllBytes(Path.Combine(folder, "EggoBot_New.exe")));
        }
        finally
        {
            listener.Close();
        }
    }

    // Started from EggoBot_New.exe, the check moves it into place as EggoBot.exe, then installs the served
    // version over it and ends the program. That end is a process's own, so the program runs in a child.
    [Fact]
    public void CheckInstallsTheServedVersionOverTheProgramItMovedIntoPlace()
    {
        byte[] version = { 0x4D, 0x5A, 9, 9 };
        HttpListener listener = Serve("/EggoBot/Version.exe", version, new List<string>());
        string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
        File.WriteAllBytes(Path.Combine(folder, "EggoBot_New.exe"), new byte[] { 0x4D, 0x5A, 1 });
        try
        {
            using (Process child = Process.Start(new ProcessStartInfo("mono", "\"" + new Uri(typeof(UpdateTests).Assembly.CodeBase).LocalPath + "\"") { WorkingDirectory = folder, UseShellExecute = false }))
            {
                bool ended = child.WaitForExit(20000);
                if (!ended)
                    child.Kill();
                Assert.True(ended);
            }
            Assert.Equal(version, File.ReadAllBytes(Path.Combine(folder, "EggoBot.exe")));
            Assert.False(File.Exists(Path.Combine(folder, "EggoBot_New.exe")));
        }
        finally
        {
            listener.Close();
        }
    }

    // The child: the main window, its Check for Updates pressed once it shows.
    [STAThread]
    static void Main()
    {
        var main = new Forms.Form1();
        main.Shown += (sender, e) => WindowTests.Field<Button>(main, "button2").PerformClick();
        Application.Run(main);
    }
}
