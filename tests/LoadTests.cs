/*
 * Runs the loader's private LoadFiles over small fixed-width data files written by the tests, then
 * checks the database tables, the log file and the form's controls. Each test makes a new folder
 * the process's current directory, which is where the load looks for its files and Import.xml.
 * Load seeds stale rows, runs LoadFiles on a worker thread and pumps the test thread's messages,
 * closing every other form that opens. Private members are reached by reflection, so renaming
 * LoadFiles, UpdateCounts, timerUpdateCounts_Tick or the control fields breaks these tests only
 * when they run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.Zip;
using Wasp.Utility;
using Xunit;

namespace NDDFLoader.Tests
{
    /// <summary>
    /// Loads small NDC data files through MainForm's own LoadFiles, in a folder of their own.
    /// </summary>
    public class LoadTests
    {
        /// <summary>
        /// The order matches the expected counts in LoadsExtractedFiles, and tables that get no
        /// data file are listed too, since they must come out empty.
        /// </summary>
        private static readonly string[] Tables = { "dosage_lookup", "unit_lookup", "route_lookup",
            "firms", "listings", "dosage", "routes", "application_data", "schedule", "packages", "formulations" };

        /// <summary>
        /// A fixed-width line of nLength columns, with each value at its 1-based first column.
        /// </summary>
        private static string Line(int nLength, params object[] fields)
        {
            // For example, Line(104, 1, "TAB", 5, "TABLET") gives "TAB " followed by "TABLET" at
            // index 4, padded with spaces to 104 characters.
            char[] line = new string(' ', nLength).ToCharArray();
            // fields must alternate an int column and a string; an odd count, a wrong type or text
            // that runs past nLength throws rather than truncating.
            for (int i = 0; i < fields.Length; i += 2)
            {
                string sValue = (string)fields[i + 1];
                // Subtracting 1 turns the 1-based column into an array index, and a later value
                // overwrites an earlier one where they overlap.
                sValue.CopyTo(0, line, (int)fields[i] - 1, sValue.Length);
            }
            return new string(line);
        }

        /// <summary>
        /// Writes tblprodt.txt, the five required files, and doseform.txt and packages.txt of the
        /// optional ones. The second line of listings.txt is too short.
        /// </summary>
        private static void WriteDataFiles(string sDir)
        {
            File.WriteAllLines(Path.Combine(sDir, "tblprodt.txt"), new string[] { "product 1", "product 2" });
            File.WriteAllLines(Path.Combine(sDir, "tbldosag.txt"), new string[] { Line(104, 1, "TAB", 5, "TABLET"), Line(104, 1, "CAP", 5, "CAPSULE") });
            File.WriteAllLines(Path.Combine(sDir, "tblunit.txt"), new string[] { Line(115, 1, "MG", 17, "MILLIGRAM"), Line(115, 1, "ML", 17, "MILLILITER") });
            File.WriteAllLines(Path.Combine(sDir, "tblroute.txt"), new string[] { Line(104, 1, "001", 5, "ORAL"), Line(104, 1, "002", 5, "TOPICAL") });
            // The second firm has nothing at column 238, so its STATE loads empty, as
            // LoadsExtractedFiles expects.
            File.WriteAllLines(Path.Combine(sDir, "firms.txt"), new string[] { Line(321, 1, "000001", 8, "ACME PHARMA", 207, "SPRINGFIELD", 238, "IL"),
                Line(321, 1, "000002", 8, "O'BRIEN LABS", 282, "IRELAND") });
            File.WriteAllLines(Path.Combine(sDir, "listings.txt"), new string[] { Line(144, 1, "0000001", 9, "000001", 16, "1234", 21, "10", 32, "MG", 43, "R", 45, "ACMEZOL"),
                "0000002 000001", Line(144, 1, "0000003", 9, "000002", 16, "5678", 21, "5", 32, "ML", 43, "O", 45, "BRIENOL") });
            File.WriteAllLines(Path.Combine(sDir, "doseform.txt"), new string[] { Line(252, 1, "0000001", 9, "TAB", 13, "TABLET"), Line(252, 1, "0000003", 9, "CAP", 13, "CAPSULE") });
            File.WriteAllLines(Path.Combine(sDir, "packages.txt"), new string[] { Line(62, 1, "0000001", 9, "01", 12, "100", 38, "BOTTLE"), Line(62, 1, "0000003", 9, "02", 12, "30", 38, "BLISTER PACK") });
        }

        /// <summary>
        /// A new working folder holding Import.xml, as the exe's folder does.
        /// </summary>
        private static string NewWorkingFolder()
        {
            string sDir = TestDb.NewFolder();
            // BaseDirectory is the test output folder, which must hold Import.xml for the copy to
            // succeed.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Import.xml"), Path.Combine(sDir, "Import.xml"));
            // The current directory belongs to the whole process and stays set after the test, so
            // each test sets its own before loading.
            Environment.CurrentDirectory = sDir;
            return sDir;
        }

        /// <summary>
        /// Runs LoadFiles on a thread of its own, as the form does, after stale rows are put in
        /// the tables that the load must clear. This thread handles the form's messages, as the
        /// form's own thread does, and closes each message box; their captions are returned.
        /// </summary>
        private static List<string> Load(MainForm form)
        {
            // This loads the settings that TestDb.Query connects with, so it has to come before
            // the inserts below.
            form.SetDatabaseInformation();
            // No data file is written for routes, so a count of zero afterward shows that the load
            // emptied it rather than skipping it.
            TestDb.Query("insert into routes (LISTING_SEQ_NO) values ('stale')");
            // Clearing last_loaded lets the one-hour check show that this load set it.
            TestDb.Query("update ndc_version set last_loaded = null");

            List<Form> boxes = new List<Form>();
            MethodInfo loadFiles = typeof(MainForm).GetMethod("LoadFiles", BindingFlags.NonPublic | BindingFlags.Instance);
            // A separate thread keeps this one free to pump messages and close forms while the
            // load runs.
            Thread thread = new Thread(() => loadFiles.Invoke(form, null));
            // As a background thread it cannot keep the test process alive if it is still running
            // at the deadline.
            thread.IsBackground = true;
            // A WinForms timer raises Tick on the thread that pumps its messages, here this one
            // through DoEvents.
            using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer())
            {
                timer.Interval = 100;
                timer.Tick += delegate
                {
                    // ToArray takes a snapshot of the open forms, and the boxes check records each
                    // one only once, since a box can still be open on the next tick after its
                    // Close was posted.
                    foreach (Form box in Application.OpenForms.Cast<Form>().ToArray())
                    {
                        if (box != form && !boxes.Contains(box))
                        {
                            boxes.Add(box);
                            // BeginInvoke posts Close to the box's own thread instead of calling
                            // it from the timer.
                            box.BeginInvoke(new MethodInvoker(box.Close));
                        }
                    }
                };
                timer.Start();
                thread.Start();
                // The two-minute cap keeps a hung load from stalling the test, and the assert
                // below then fails it.
                DateTime dtEnd = DateTime.Now.AddMinutes(2);
                while (thread.IsAlive && DateTime.Now < dtEnd)
                {
                    // DoEvents runs the timer and any messages sent to this thread's forms, and
                    // Sleep keeps the loop from spinning.
                    Application.DoEvents();
                    Thread.Sleep(10);
                }
            }
            Assert.False(thread.IsAlive, "the load did not end");
            // The captions are in the order the boxes were first seen, and an empty list means
            // none opened.
            return boxes.ConvertAll(box => box.Text);
        }

        private static T Control<T>(MainForm form, string sName)
        {
            // GetField gives null for an unknown name, so a wrong control name fails here with a
            // NullReferenceException.
            return (T)typeof(MainForm).GetField(sName, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        [Fact]
        public void LoadsExtractedFiles()
        {
            WriteDataFiles(NewWorkingFolder());
            using (MainForm form = new MainForm())
            {
                // File.Delete does nothing when the file is absent; deleting it means the log
                // check reads only this run's lines.
                File.Delete(WaspLogger.LogFileName);
                Assert.Empty(Load(form));

                // Each entry lines up with Tables; for example listings is 2 because its short
                // line is rejected, and routes is 0 even though a stale row was inserted before
                // the load.
                int[] expected = { 2, 2, 2, 2, 2, 2, 0, 0, 0, 2, 0 };
                for (int i = 0; i < Tables.Length; i++)
                {
                    // Prefixing the table name makes a failed comparison show which table was
                    // wrong.
                    Assert.Equal(Tables[i] + " " + expected[i], Tables[i] + " " + TestDb.Query("select count(*) from " + Tables[i])[0]);
                }
                Assert.Equal(new string[] { "0000001|000001|ACMEZOL", "0000003|000002|BRIENOL" },
                    TestDb.Query("select LISTING_SEQ_NO, LBLCODE, TRADENAME from listings order by LISTING_SEQ_NO"));
                Assert.Equal(new string[] { "ACME PHARMA|IL", "O'BRIEN LABS|" }, TestDb.Query("select FIRM_NAME, STATE from firms order by LBLCODE"));
                Assert.Equal("1", TestDb.Query("select count(*) from ndc_version where last_loaded > now() - interval 1 hour")[0]);
                Assert.Contains("Line Number: 2 in definition: listings", File.ReadAllText(WaspLogger.LogFileName));

                typeof(MainForm).GetMethod("UpdateCounts", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, null);
                string sCounts = Control<TextBox>(form, "tbCounts").Text;
                // Names are padded to 21 characters before the count, as dosage_lookup's 13
                // letters plus 8 spaces, or listings' 8 plus 13, and each entry ends with a line
                // break.
                Assert.Contains("dosage_lookup        2" + Environment.NewLine, sCounts);
                Assert.Contains("listings             3" + Environment.NewLine, sCounts);
                Assert.Contains("packages             2" + Environment.NewLine, sCounts);
                // Until the tick handler runs, the label still shows progress rather than
                // Finished.
                Assert.Equal("15 of 17", Control<Label>(form, "lblProgress").Text);

                // The handler is called directly, with a null sender, instead of waiting for the
                // form's timer.
                typeof(MainForm).GetMethod("timerUpdateCounts_Tick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { null, EventArgs.Empty });
                Assert.Equal("Finished", Control<Label>(form, "lblProgress").Text);
                Assert.Equal(100, Control<ProgressBar>(form, "pbPercent").Value);
                // After a successful load the cancel button becomes Close.
                Assert.Equal("Close", Control<Button>(form, "btnCancel").Text);
            }
        }

        /// <summary>
        /// The cross-thread check that Windows makes under a debugger is on.
        /// </summary>
        [Fact]
        public void MissingDataFilesCloseTheForm()
        {
            // The folder holds only Import.xml and no data files.
            NewWorkingFolder();
            // With this on, WinForms throws InvalidOperationException when a control is used from
            // a thread other than the one that created its handle, so any direct UI call from the
            // worker thread fails the test; the setting is static and is turned off again in
            // finally.
            System.Windows.Forms.Control.CheckForIllegalCrossThreadCalls = true;
            try
            {
                using (MainForm form = new MainForm())
                {
                    // The form's window exists once it is shown.
                    Assert.NotEqual(IntPtr.Zero, form.Handle);
                    // Exactly one box, captioned Warning, appears, and the load then disposes the
                    // form.
                    Assert.Equal(new string[] { "Warning" }, Load(form));
                    Assert.True(form.IsDisposed, "the form is still open");
                }
            }
            finally
            {
                System.Windows.Forms.Control.CheckForIllegalCrossThreadCalls = false;
            }
        }

        /// <summary>
        /// Without Import.xml beside the data files, the load fails.
        /// </summary>
        [Fact]
        public void AFailedLoadIsNotShownAsFinished()
        {
            // The data files are present here, but Import.xml is not copied beside them.
            string sDir = TestDb.NewFolder();
            WriteDataFiles(sDir);
            Environment.CurrentDirectory = sDir;
            using (MainForm form = new MainForm())
            {
                // The box that shows the exception.
                Assert.Single(Load(form));
                typeof(MainForm).GetMethod("timerUpdateCounts_Tick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { null, EventArgs.Empty });
                // A failed load shows Failed and leaves the progress bar short of 100.
                Assert.Equal("Failed", Control<Label>(form, "lblProgress").Text);
                Assert.NotEqual(100, Control<ProgressBar>(form, "pbPercent").Value);
            }
        }

        [Fact]
        public void LoadsFromTheArchive()
        {
            string sStaging = TestDb.NewFolder();
            WriteDataFiles(sStaging);
            string sDir = NewWorkingFolder();
            // With recurse set to false and no filter, FastZip archives every file directly in the
            // staging folder.
            new FastZip().CreateZip(Path.Combine(sDir, "NDDF.zip"), sStaging, false, null);
            // A one-line firms.txt sits loose beside the archive, and the firm names checked below
            // come from the archived file instead.
            File.WriteAllLines(Path.Combine(sDir, "firms.txt"), new string[] { "an older firms.txt" });

            using (MainForm form = new MainForm())
            {
                Assert.Empty(Load(form));

                Assert.Equal(new string[] { "ACME PHARMA", "O'BRIEN LABS" }, TestDb.Query("select FIRM_NAME from firms order by LBLCODE"));
                Assert.Equal("2", TestDb.Query("select count(*) from listings")[0]);
                // The stale routes row is cleared on this path too.
                Assert.Equal("0", TestDb.Query("select count(*) from routes")[0]);
            }
        }
    }
}
