/*
 * Runs the TransferEng engine end to end against the test database, with a fixed-width definition
 * whose SQL export selects each code and then updates or inserts its row in engine_codes. For each
 * test a new MainForm's SetDatabaseInformation loads the settings that both the engine's
 * connection request and TestDb.Query use, and the table is then dropped so that run_at_start_cmd
 * recreates it empty. Transfer writes the definition and input to a new folder, routes the
 * engine's log, connection request and posted rows into the test's fields, and checks afterward
 * that the input file is free. The tests then compare the stored rows, the posted names, the last
 * record count and the log.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using TransferEng;
using Xunit;

namespace NDDFLoader.Tests
{
    /// <summary>
    /// xUnit makes a new instance for each test and disposes it afterward, so the lists and count
    /// start empty every time and each form is released.
    /// </summary>
    public class EngineTests : IDisposable
    {
        // A definition of the test's own, whose connection string is refused: the one that
        // RequestDBConectInfo hands in must be used.
        private const string Definition =
            "<definitions><definition name=\"codes\">" +
            "<import format=\"fixed\"><column name=\"CODE\" start=\"0\" length=\"3\"/><column name=\"NAME\" start=\"4\" length=\"20\"/></import>" +
            "<export format=\"sql\" connection_string=\"data source=localhost;user id=nobody;pwd=wrong;\" database=\"nowhere\">" +
            "<run_at_start_cmd text=\"create table if not exists engine_codes (CODE varchar(3), NAME varchar(20))\"/>" +
            "<select_cmd text=\"select CODE from engine_codes where CODE = '#CODE#'\"/>" +
            "<update_cmd text=\"update engine_codes set NAME = '#NAME#' where CODE = '#CODE#'\"/>" +
            "<insert_cmd text=\"insert into engine_codes (CODE, NAME) values ('#CODE#', '#NAME#')\"/>" +
            "</export></definition></definitions>";

        private readonly List<string> m_lstLog = new List<string>();
        private readonly List<string> m_lstPosted = new List<string>();
        /// <summary>
        /// The RecordCount seen with the most recently posted row.
        /// </summary>
        private int m_nLastCount;
        private readonly MainForm m_form = new MainForm();

        public EngineTests()
        {
            // This must run before TestDb.Query, which builds its connection from the settings
            // that this call loads.
            m_form.SetDatabaseInformation();
            // Dropping the table lets each test start with no rows from an earlier one.
            TestDb.Query("drop table if exists engine_codes");
        }

        public void Dispose()
        {
            m_form.Dispose();
        }

        /// <summary>
        /// Moves the lines into engine_codes through the definition, with sOnError added to
        /// its export, joining the engine to the form as MainForm does.
        /// </summary>
        private void Transfer(string sOnError, params string[] lines)
        {
            string sDir = TestDb.NewFolder();
            string sXml = Path.Combine(sDir, "test.xml");
            string sInput = Path.Combine(sDir, "codes.txt");
            // sOnError goes in just before the closing export tag, so an empty string leaves the
            // definition as it is.
            File.WriteAllText(sXml, Definition.Replace("</export>", sOnError + "</export>"));
            File.WriteAllLines(sInput, lines);

            // Engine.Logger is static, so it is set again on every Transfer and collects the text
            // of every engine's log lines.
            Engine.Logger = (level, sText) => m_lstLog.Add(sText);
            Engine eng = new Engine();
            eng.RequestDBConectInfo += m_form.ProvideConnectionString;
            eng.PostTranslateEvent += (DataRow dr, TranslationArgs args) =>
            {
                // The line pads NAME to 20 characters, yet the expected names have no trailing
                // spaces, so the value is already trimmed when it gets here.
                m_lstPosted.Add(dr["NAME"].ToString());
                m_nLastCount = args.RecordCount;
                return true;
            };
            try
            {
                eng.DoTransfer(sXml, "codes", sInput, null);
            }
            finally
            {
                // The engine must have let go of the input file.
                File.Open(sInput, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();
            }
        }

        [Fact]
        public void MovesAFixedWidthFileIntoItsTable()
        {
            Transfer("", "TAB Tablet".PadRight(24), "AB", "OBR O'Brien".PadRight(24));

            // O'Brien is stored with its quote intact, even though insert_cmd puts the value
            // inside a quoted literal.
            Assert.Equal(new string[] { "OBR|O'Brien", "TAB|Tablet" }, TestDb.Query("select CODE, NAME from engine_codes order by CODE"));
            Assert.Equal(new string[] { "Tablet", "O'Brien" }, m_lstPosted);
            // The count is 3, not 2, because the failed line is counted as well.
            Assert.Equal(3, m_nLastCount);
            Assert.Contains(m_lstLog, sLine => sLine.StartsWith("Line Number: 2 in definition: codes"));

            // The same codes again: select finds each row, so update replaces it.
            Transfer("", "TAB Tablets".PadRight(24), "OBR O'Brien".PadRight(24));
            // TAB's name changes while the table still holds two rows, which shows that update ran
            // rather than insert.
            Assert.Equal(new string[] { "OBR|O'Brien", "TAB|Tablets" }, TestDb.Query("select CODE, NAME from engine_codes order by CODE"));
        }

        [Fact]
        public void TerminateOnErrorStopsAtTheFirstBadLine()
        {
            // ThrowsAny also accepts derived types, so the exact type is checked by its full name
            // below.
            Exception ex = Assert.ThrowsAny<Exception>(() =>
                Transfer("<on_error terminate=\"true\"/>", "TAB Tablet".PadRight(24), "AB", "OBR O'Brien".PadRight(24)));

            Assert.Equal("TransferEng.TransferException", ex.GetType().FullName);
            // Only the row before the bad line is stored, and OBR, which comes after it, is never
            // inserted.
            Assert.Equal(new string[] { "TAB|Tablet" }, TestDb.Query("select CODE, NAME from engine_codes"));
        }
    }
}
