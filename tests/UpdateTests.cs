using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using Xunit;

public class UpdateTests
{
    [Fact]
    public void UpdateLeavesTheServedReleaseInTheNewFile()
    {
        byte[] release = { 0x4D, 0x5A, 1, 2, 3 };
        var requested = new List<string>();
        var listener = new HttpListener();
        listener.Prefixes.Add(ConfigurationManager.AppSettings["UpdateServer"] + "/");
        listener.Start();
        // Only the release is served: a version file found by the check would end this process.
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
                    if (path == "/EggoBot/EggoBot_Release.exe")
                        context.Response.OutputStream.Write(release, 0, release.Length);
                    else
                        context.Response.StatusCode = 404;
                    context.Response.Close();
                }
            }
            catch (Exception)
            {
            }
        }) { IsBackground = true }.Start();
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
}
