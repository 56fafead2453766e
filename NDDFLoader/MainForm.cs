/*
 * Loads a set of data files into a database through transfer engines and reports progress on this
 * form. MainForm_Shown asks the user, then starts LoadFiles on a worker thread and a timer.
 * LoadFiles extracts the archive, counts the lines to load, and runs the first transfer
 * synchronously. It then runs five transfers in parallel, then the optional ones in parallel, then
 * a final version update. Engines report through OnPostTranslate into a locked dictionary, which
 * the timer reads on the UI thread to fill the text box, bar and label. m_bFinished is shared by
 * all of these: it ends the polling loops, stops the timer and decides whether closing must be
 * confirmed.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.IO;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.Threading;
using System.Resources;
using ICSharpCode.SharpZipLib.Zip;

using Wasp.Utility;

using TransferEng;

namespace NDDFLoader
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Built by SetDatabaseInformation before any engine runs, and handed to every engine
        /// through ProvideConnectionString.
        /// </summary>
        string m_sConnectionString = string.Empty;
        /// <summary>
        /// Status line written by the loader thread through UpdateMessage and read at the top of
        /// the details text on each timer tick.
        /// </summary>
        string m_sMessage = string.Empty;
        /// <summary>
        /// Line count of every text file, from GetRecordCounts; it is the denominator for the
        /// progress bar and the remaining-time estimate.
        /// </summary>
        double m_dTotalRecords = 0;
        DateTime m_dtStart = DateTime.Now;
        /// <summary>
        /// Starts true, so closing the form before a load begins asks nothing. It is set false only
        /// while a load is under way.
        /// </summary>
        bool m_bFinished = true;
        bool m_bFailed = false;
        /// <summary>
        /// Holds one thread per transfer after the first; slot i-1 runs engine i.
        /// </summary>
        Thread[] m_threads;
        Thread m_ThreadMain;
        /// <summary>
        /// Keyed by transfer definition; holds the first args object reported for it, whose
        /// RecordCount the timer sums.
        /// </summary>
        Dictionary<string, TranslationArgs> m_dictCounts = new Dictionary<string, TranslationArgs>();

        // Constructor
        public MainForm()
        {
            InitializeComponent();

            // The log file lives in the shared application-data folder, so it does not depend on
            // the working directory the loader reads its data from.
            WaspLogger.LogFileName = Application.CommonAppDataPath + @"\NDDFLoader.log";
            WaspLogger.LogFileSize = 10485760;  // 10 megs
            WaspLogger.LogMachineInfo = false;

            // The engines write to the same log, and only Error-level entries are kept. For that
            // reason the loader's own summary lines are logged as Error.
            TransferEng.Engine.Logger = new WaspLoggerDelegate(WaspLogger.Log);
            WaspLogger.LogLevel = (int)WtLogLevel.Error;

            // The form starts collapsed, hiding the details text box; btnDetail_Click toggles the
            // height between 150 and 500.
            this.Height = 150;
        }

        /// <summary>
        /// Load the NDC database
        /// </summary>
        private void LoadFiles()
        {
            // Runs first so that m_sConnectionString is filled before any engine asks for it.
            SetDatabaseInformation();

            try
            {
                m_bFinished = false;

                // Unzip the Data
                UpdateMessage("Initializing NDC Data...");
                // The load goes ahead if either the archive or an already extracted lookup file is
                // present, so a folder with only extracted text files still works.
                if ((!File.Exists(".\\NDDF.zip")) && (!File.Exists(".\\tblprodt.txt")))
                {
                    // The box and the close run on the form's own thread.
                    Invoke((MethodInvoker)delegate
                    {
                        MessageBox.Show(this, "Unable to find Data Files.\n\nPlease put the NDC Data Files in the sample location as the NDDFLoader.exe", "Warning", 
                            MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
                        // Set before Close so that MainForm_FormClosing does not ask the user to
                        // confirm quitting an unfinished load.
                        m_bFinished = true;
                        Close();
                    });
                    return;
                }

                if (File.Exists(".\\NDDF.zip"))
                {
                    UpdateMessage("Decompressing NDC Data...");
                    FastZip zip = new FastZip();
                    // Extracts into the working directory and always overwrites, so text files
                    // from an earlier load are replaced by the archive's copies.
                    zip.ExtractZip(".\\NDDF.zip", ".\\", FastZip.Overwrite.Always, null, string.Empty, string.Empty, true);
                }

                UpdateMessage("Initializing NDC Data Loader...");

                // Counted after extraction, so the lines of the newly extracted files are
                // included.
                m_dTotalRecords = GetRecordCounts();

                // Create an xml engine for each transfer
                Engine[] engs = new Engine[12];
                // The twelve slots hold one clearing transfer, five fixed transfers and up to six
                // optional ones. With all six optional files present, all twelve slots are used.
                for (int i = 0; i < engs.Length; i++)
                {
                    engs[i] = new Engine();
                    // Removing the handler before adding it keeps at most one subscription per
                    // engine, even if this code runs on an engine again.
                    engs[i].PostTranslateEvent -= new Engine.TransferCallback(OnPostTranslate);
                    engs[i].PostTranslateEvent += new Engine.TransferCallback(OnPostTranslate);

                    engs[i].RequestDBConectInfo -= new Engine.GetConnectionString(ProvideConnectionString);
                    engs[i].RequestDBConectInfo += new Engine.GetConnectionString(ProvideConnectionString);
                }

                m_dtStart = DateTime.Now;
                int count = 0;
                // After this line count is the number of engines configured; for example, 6 once
                // the five fixed transfers are added, and up to 12 with every optional file.
                engs[count++].SetParmsForTransfer("Import.xml", "delete all records", null, null); // Clear the tables
                engs[count++].SetParmsForTransfer("Import.xml", "dosage_lookup", "tbldosag.txt", null);
                engs[count++].SetParmsForTransfer("Import.xml", "unit_lookup", "tblunit.txt", null);
                engs[count++].SetParmsForTransfer("Import.xml", "route_lookup", "tblroute.txt", null);
                engs[count++].SetParmsForTransfer("Import.xml", "firms", "firms.txt", null);
                engs[count++].SetParmsForTransfer("Import.xml", "listings", "listings.txt", null);
                if (File.Exists("doseform.txt"))
                {
                    engs[count++].SetParmsForTransfer("Import.xml", "dosage", "doseform.txt", null);
                }
                if (File.Exists("routes.txt"))
                {
                    engs[count++].SetParmsForTransfer("Import.xml", "routes", "routes.txt", null);
                }
                if (File.Exists("applicat.txt"))
                {
                    engs[count++].SetParmsForTransfer("Import.xml", "application_data", "applicat.txt", null);
                }
                if (File.Exists("schedule.txt"))
                {
                    engs[count++].SetParmsForTransfer("Import.xml", "schedule", "schedule.txt", null);
                }
                if (File.Exists("packages.txt"))
                {
                    engs[count++].SetParmsForTransfer("Import.xml", "packages", "packages.txt", null);
                }
                if (File.Exists("formulat.txt"))
                {
                    engs[count++].SetParmsForTransfer("Import.xml", "formulations", "formulat.txt", null);
                }

                UpdateMessage("Clearing Old NDC Data...");

                // Now Perform the transfer
                engs[0].RequestDBConectInfo -= new Engine.GetConnectionString(ProvideConnectionString);
                engs[0].RequestDBConectInfo += new Engine.GetConnectionString(ProvideConnectionString);
                // Runs on this loader thread and blocks, so no parallel transfer starts until the
                // first transfer returns.
                engs[0].DoTransfer();
                // count now indexes the last configured engine and equals the number of threaded
                // transfers. With three optional files, 9 becomes 8, giving threads for engines 1
                // to 8.
                count--;

                m_threads = new Thread[count];

                // Engines 1 to 5 always exist and run together as the first wave; the optional
                // engines wait for all of them to end.
                for (int i = 1; i < 6; i++)
                {
                    UpdateMessage("Performing " + engs[i].TransferID);

                    m_threads[i - 1] = new Thread(new ThreadStart(engs[i].DoTransfer));
                    m_threads[i - 1].Start();
                }

                bool bRun = true;
                // The loop ends when no started thread is alive, or when m_bFinished is set by
                // closing the form; in either case it may take up to one more 5-second sleep to
                // notice.
                while (bRun && !m_bFinished)
                {
                    // Starts at 1 because thread slot k belongs to engine k+1. Slots not yet
                    // started are null and are skipped.
                    int nCurrentIndex = 1;
                    bRun = false;
                    foreach (Thread thrd in m_threads)
                    {
                        if (thrd != null && thrd.IsAlive)
                        {
                            UpdateMessage("Running - " + engs[nCurrentIndex].TransferID);
                            bRun = true;
                        }
                        nCurrentIndex++;
                    }

                    // Wait for 5 seconds before testing again.
                    System.Threading.Thread.Sleep(5000);
                }

                if (!m_bFinished)
                {
                    // Starts engines 6 through count. When no optional file exists, count is 5 and
                    // no thread starts here, so the next loop only finds the first wave finished.
                    for (int i = 6; i <= count; i++)
                    {
                        UpdateMessage("Performing " + engs[i].TransferID);
                        m_threads[i - 1] = new Thread(new ThreadStart(engs[i].DoTransfer));
                        m_threads[i - 1].Start();
                    }

                    bRun = true;
                    while (bRun && !m_bFinished)
                    {
                        int nCurrentIndex = 1;
                        bRun = false;
                        foreach (Thread thrd in m_threads)
                        {
                            if (thrd != null && thrd.IsAlive)
                            {
                                UpdateMessage("Running - " + engs[nCurrentIndex].TransferID);
                                bRun = true;
                            }
                            nCurrentIndex++;
                        }
                        // Wait for 5 seconds before testing again.
                        System.Threading.Thread.Sleep(5000);
                    }

                    // The version update runs on a fresh engine and only after every transfer
                    // thread has ended.
                    Engine eng = new Engine();

                    eng.RequestDBConectInfo -= new Engine.GetConnectionString(ProvideConnectionString);
                    eng.RequestDBConectInfo += new Engine.GetConnectionString(ProvideConnectionString);
                    eng.DoTransfer("Import.xml", "update version", null, null);

                    // The message is written directly here, not through UpdateMessage, and becomes
                    // the first line of the details text.
                    m_sMessage = Environment.NewLine + "**** Finished ****" + Environment.NewLine;
                    m_bFinished = true;

                    WaspLogger.Log(WtLogLevel.Error, "ID     Records");
                    WaspLogger.Log(WtLogLevel.Error, "----------- ---------------");

                    WaspLogger.Log(WtLogLevel.Error, "***********************END******************************");
                }
            }
            catch (Exception ex)
            {
                WaspLogger.Log(WtLogLevel.Error, "******** NDDF Loader Exception ******");
                WaspLogger.Log(WtLogLevel.Error, ex.ToString());
                // Any failure ends the load; setting m_bFinished afterwards lets the timer stop
                // and the form close, and m_bFailed keeps it from showing the load as finished.
                MessageBox.Show(ex.ToString());
                m_bFailed = true;
                m_bFinished = true;
            }
        }

        /// <summary>
        /// Called when a line is written after a transfer.
        /// 
        /// Counts the records written.
        /// </summary>
        /// <param name="dr"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public bool OnPostTranslate(DataRow dr, TranslationArgs args)
        {
            // Shares its lock with UpdateCounts, so the dictionary cannot change while a timer
            // tick enumerates it.
            lock (m_dictCounts)
            {
                // Later reports for a definition already present are not stored. The count shown
                // comes from the args object stored first.
                if (!m_dictCounts.ContainsKey(args.Definition))
                {
                    m_dictCounts.Add(args.Definition, args);
                }
            }
            return true;
        }

        public bool OnTranslate(DataRow dr, TranslationArgs args)
        {
            Console.WriteLine(dr[0].ToString());
            return true;
        }
        /// <summary>
        /// Update the status message.
        /// </summary>
        /// <param name="sText">Message to Display</param>
        public void UpdateMessage(string sText)
        {
            lock (m_sMessage)
            {
                m_sMessage = sText;
            }
        }

        /// <summary>
        /// Update the messages with the current record counts for each nodes.
        /// </summary>
        private void UpdateCounts()
        {
            // Runs on the UI thread from the timer, so it can set the controls directly while
            // holding the dictionary lock.
            lock (m_dictCounts)
            {
                string sText = m_sMessage + Environment.NewLine;
                double total = 0;
                foreach (TranslationArgs transArgs in m_dictCounts.Values)
                {
                    sText += string.Format("{0,-20}", transArgs.Definition) + " " + transArgs.RecordCount + Environment.NewLine;
                    total += transArgs.RecordCount;
                }

                // Measured from the form's start until the engines are configured, then from that
                // moment, so the time spent clearing tables counts as elapsed.
                TimeSpan time = DateTime.Now.Subtract(m_dtStart);
                // Example: 30000 records after 60 seconds gives 500 per second. With 330000 in
                // total, 300000 remain and rem is about 599.999, so span shows 00:09:59.
                double rps = (total / time.TotalSeconds);
                // The added 0.001 keeps the divisor above zero before any record is counted.
                double rem = ((m_dTotalRecords - total)/(rps + 0.001));
                System.TimeSpan span = new System.TimeSpan(0,0,(int)rem);

                tbCounts.Text = sText + Environment.NewLine 
                    + string.Format("{0,-8} Elapsed{1}{2,-8} Remaining", time.ToString().Substring(0,8),Environment.NewLine, span.ToString());
                
                // Truncated to a whole percent, for example 30000 of 330000 gives 9. The bar is
                // only set once this is above zero.
                double progress = (int)((total / m_dTotalRecords)*100);
                if (progress > 0)
                {
                    pbPercent.Value = (int)progress;
                }
                lblProgress.Text = string.Format("{0} of {1}", (int)total, (int)m_dTotalRecords);
            }
        }

        /// <summary>
        /// Start the data loader when we are shown.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MainForm_Shown(object sender, EventArgs e)
        {
            if (MessageBox.Show(this, "Loading the NDC database can take from 15 minutes to more than an hour on slower machines.\n\n" +
                    "Do you want to load it now?", "Message", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk) == DialogResult.Yes)
            {
                // Set before the worker starts, so a close in the meantime still asks for
                // confirmation.
                m_bFinished = false;
                tbCounts.Text = "Deleting current NDC data...";
                // Lets the new text paint before the worker thread and the 3-second timer begin.
                Application.DoEvents();
                m_ThreadMain = new Thread(new ThreadStart(LoadFiles));
                m_ThreadMain.Start();
                timerUpdateCounts.Start();
            }
            else
            {
                Close();
            }
        }

        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (!m_bFinished)
            {
                if (MessageBox.Show(this, "Records have not finish loading!\nAre you sure you want to quit the application?", "Warning",
                    MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                {
                    m_bFinished = true;
                    // Killing the process also ends the transfer threads, which are foreground
                    // threads and would otherwise keep the process alive after the form closes.
                    System.Diagnostics.Process.GetCurrentProcess().Kill();
                }
                else
                {
                    // Cancelling keeps the form open and leaves the load running.
                    e.Cancel = true;
                }
            }
        }

        /// <summary>
        /// Loads the database name, server name and credentials from the Windows registry.
        /// </summary>
        public void SetDatabaseInformation()
        {
            // Database initialization.
            WaspRegistry.BaseProductKey = @"Software\LanroRix\WaspLabeler db Tracker\";
            WaspRegistry.BaseKey = @"Software\LanroRix\";

            WaspMembers.ServerName = WaspRegistry.GetRegistryValueAsString("Options", "Server", @"(local)\waspdbexpress");
            WaspMembers.DatabaseName = WaspRegistry.GetRegistryValueAsString("Options", "Database", "dbTracker");
            WaspMembers.DatabaseLogin = WaspRegistry.GetRegistryValueAsString("Options", "User", "sa");
            WaspMembers.DatabasePassword = WaspRegistry.GetRegistryValueAsString("Options", "Password", "DEFAULT_PASSWORD");
            WaspMembers.Integrated = WaspRegistry.GetRegistryValueAsString("Options", "Integrated Security", "NO");
             WaspMembers.DatabasePassword = WaspCrypt.Decrypt(WaspMembers.DatabasePassword);

            // The connection opens on the master catalog. The target database name reaches the
            // engines separately, through ProvideConnectionString.
            string cs = "data source=" + WaspMembers.ServerName +
                ";initial catalog=master" +
                ";persist security info=False" +
                ";workstation id=LanroRix" +
                ";packet size=4096;";

            // "YES" in any letter case selects Windows authentication; any other value adds the
            // stored login and password.
            if (WaspMembers.Integrated.ToUpper().Equals("YES"))
                cs += "Integrated Security=SSPI;";
            else
            {
                cs += "user id=" + WaspMembers.DatabaseLogin;
                cs += ";pwd=" + WaspMembers.DatabasePassword + ";";
            }

            m_sConnectionString = cs;
        }

        /// <summary>
        /// Sets the connection string for the Xml Engine
        /// </summary>
        /// <param name="arg"></param>
        public void ProvideConnectionString(TranslationArgs arg)
        {
            // Called by each engine through RequestDBConectInfo, so every transfer uses the same
            // connection values set by SetDatabaseInformation.
            arg.ConnectionString = m_sConnectionString;
            arg.DatabaseName = WaspMembers.DatabaseName;
        }

        /// <summary>
        /// Helper function to count the number of records we are loading
        /// </summary>
        /// <returns></returns>
        public double GetRecordCounts()
        {
            double count = 0;

            try
            {
                // Counts the lines of every .txt file in the working directory, headers and files
                // that are not imported included, so the total can be larger than the records
                // written.
                string[] sFiles = Directory.GetFiles(".\\", "*.txt");

                foreach (string sFile in sFiles)
                {
                    StreamReader sr = new StreamReader(sFile);
                    while (sr.ReadLine() != null)
                        count++;

                    sr.Close();
                } 
            }
            catch (Exception ex)
            {
                // On an error the count so far is returned and the load continues, so progress is
                // measured against a smaller total.
                WaspLogger.Log(WtLogLevel.Error, "Error Getting Record Counts");
                WaspLogger.Log(WtLogLevel.Error, ex.ToString());
            }

            return count;
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void btnDetail_Click(object sender, EventArgs e)
        {
            // 450 lies between the collapsed height of 150 and the expanded height of 500, so the
            // check tells which state the form is in.
            if (this.Height > 450)
            {
                this.Height = 150;
                btnDetail.Text = "Details >>";
            }
            else
            {
                this.Height = 500;
                btnDetail.Text = "Details <<";
            }
        }

        private void timerUpdateCounts_Tick(object sender, EventArgs e)
        {
            // Once the load ends, Cancel becomes Close; the bar shows full only when it did not fail.
            if (m_bFinished)
            {
                timerUpdateCounts.Stop();
                if (m_bFailed)
                {
                    lblProgress.Text = "Failed";
                }
                else
                {
                    pbPercent.Value = 100;
                    lblProgress.Text = "Finished";
                }
                btnCancel.Text = "Close";
            }
            else
            {
                // While the load runs, the counts are refreshed on every tick, every 3 seconds at
                // the interval set in the designer.
                UpdateCounts();
            }          
        }

        private void MainForm_Load(object sender, EventArgs e)
        {
        }
    }
}
