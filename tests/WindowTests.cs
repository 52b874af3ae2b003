/*
 * Drives the launcher and ScanArea windows through their private fields by reflection, pumping the
 * message loop while waiting for changes. Parallel test runs are turned off for the assembly, so
 * these tests see Application.OpenForms and ScanArea's static fields one at a time.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class WindowTests
{
    /// <summary>
    /// Reads a private field by name. Passing a Type reads a static field of that type; anything
    /// else reads an instance field of its runtime type. A name that isn't found throws.
    /// </summary>
    internal static T Field<T>(object owner, string name)
    {
        Type type = owner as Type ?? owner.GetType();
        return (T)type.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static).GetValue(owner is Type ? null : owner);
    }

    internal static void WaitFor(Func<bool> done)
    {
        // Polls up to 200 times, 25 ms apart (about five seconds), pumping messages each time so
        // form and worker events can run, then asserts the condition.
        for (int i = 0; i < 200 && !done(); i++)
        {
            Application.DoEvents();
            Thread.Sleep(25);
        }
        Assert.True(done());
    }

    // ScanArea's worker spins until reading a marker fails. Taking one away ends it, so that it
    // does not hold a core through the tests after it.
    internal static void EndScanAreas()
    {
        // ToList takes a snapshot first, because disposing a form removes it from OpenForms while
        // the loop is still running.
        foreach (Forms.ScanArea scan in Application.OpenForms.OfType<Forms.ScanArea>().ToList())
        {
            typeof(Forms.ScanArea).GetField("pictureBox2", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(scan, null);
            scan.Dispose();
        }
    }

    [Fact]
    public void MainWindowOpensScanAreaAndUpdateFromItsButtons()
    {
        // The test runs with a new, empty temp folder as its current directory.
        Directory.SetCurrentDirectory(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName);
        using (var main = new Forms.Form1())
        {
            main.Show();
            Field<Button>(main, "button1").PerformClick();
            WaitFor(() => Application.OpenForms.OfType<Forms.ScanArea>().Any(f => f.Visible));
            Field<Button>(main, "button2").PerformClick();
            Forms.UpdateForm update = Application.OpenForms.OfType<Forms.UpdateForm>().Single();
            Assert.True(update.Visible);
            // Waits for the update worker to finish so that it does not keep running into later
            // tests.
            WaitFor(() => !Field<BackgroundWorker>(update, "backgroundWorker1").IsBusy);
            EndScanAreas();
            update.Dispose();
        }
    }

    [Fact]
    public void ScanAreaShowsFourMarkersAndItsWorkerRecordsTheirPositions()
    {
        using (var main = new Forms.Form1())
        {
            main.Show();
            Field<Button>(main, "button1").PerformClick();
            Forms.ScanArea scan = Application.OpenForms.OfType<Forms.ScanArea>().Last();
            Assert.Equal(FormBorderStyle.None, scan.FormBorderStyle);
            // Markers are ordered by field name as 2, 1, 3, 4, so markers[i] pairs with the static
            // xPic(i+1) and yPic(i+1) read below.
            PictureBox[] markers = new[] { "pictureBox2", "pictureBox1", "pictureBox3", "pictureBox4" }.Select(n => Field<PictureBox>(scan, n)).ToArray();
            Assert.All(markers, m => Assert.True(m.Visible && m.BackColor == Color.Gold));
            // Moving the third marker shows that the worker picks up a new position: xPic3 must
            // become 40.
            markers[2].Location = new Point(40, 300);
            for (int i = 0; i < 4; i++)
            {
                int marker = i;
                WaitFor(() => Field<int>(typeof(Forms.ScanArea), "xPic" + (marker + 1)) == markers[marker].Left
                    && Field<int>(typeof(Forms.ScanArea), "yPic" + (marker + 1)) == markers[marker].Top);
            }
            Assert.Equal(40, Field<int>(typeof(Forms.ScanArea), "xPic3"));
            EndScanAreas();
        }
    }
}
