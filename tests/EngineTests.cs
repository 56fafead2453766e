using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using TransferEng;
using Xunit;

namespace NDDFLoader.Tests
{
    public class EngineTests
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

        [Fact]
        public void MovesAFixedWidthFileIntoItsTable()
        {
            string sDir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(sDir);
            string sXml = Path.Combine(sDir, "test.xml");
            string sInput = Path.Combine(sDir, "codes.txt");
            File.WriteAllText(sXml, Definition);
            File.WriteAllLines(sInput, new string[] { "TAB Tablet".PadRight(24), "CAP Capsule".PadRight(24) });

            using (MainForm form = new MainForm())
            {
                form.SetDatabaseInformation();
                TestDb.Query("drop table if exists engine_codes");

                Engine eng = new Engine();
                eng.RequestDBConectInfo += form.ProvideConnectionString;
                eng.DoTransfer(sXml, "codes", sInput, null);

                Assert.Equal(new string[] { "CAP|Capsule", "TAB|Tablet" }, TestDb.Query("select CODE, NAME from engine_codes order by CODE"));
            }
        }
    }
}
