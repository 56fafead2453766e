/*
 * Writes each imported row to a SQL database as insert-or-update, where a select built from the
 * row decides which statement runs. Initialize points the static WtDbConnectionMgr at the
 * definition's connection and runs the optional start-up command, so it must run before
 * WriteRecord. Because those settings are static, they apply to every user of that manager in the
 * process.
 */
using System;
using System.Data;

namespace TransferEng
{
    public class ExportSql : ExportBase
    {

        public ExportSql(XMLDescriptor def)
        {
            XMLExportDescriptor = def;
            TransferFormatType = def.ExportFormatType;
        }

        #region Main Methods
        public override void Initialize()
        {
            base.Initialize();

            Wasp.DataAccess.WtDbConnectionMgr.ConnectionString = XMLExportDescriptor.ConnectionString;
            Wasp.DataAccess.WtDbConnectionMgr.DatabaseName = XMLExportDescriptor.Database;
            Wasp.DataAccess.WtDbConnectionMgr.CommandTimeout = 120;

            // Runs once per Initialize, after the connection settings are in place.
            RunAtStart();

         }

        public void RunAtStart()
        {

            // Only null is skipped here, while the other statements are also skipped when empty.
            if (XMLExportDescriptor.RunAtStartSql != null)
            {
                Wasp.DataAccess.WtDbConnectionMgr.ExecuteSql(XMLExportDescriptor.RunAtStartSql);
            }
        }

        /// <summary>
        /// Replaces each #Name# marker with that column's value passed through FixQuotes; markers
        /// with no matching column stay as written. The names come from the row's own table, which
        /// for fixed-width import holds the import column names, not NameOut. Example: with column
        /// CUST holding 42, the marker #CUST# becomes the FixQuotes result for 42.
        /// </summary>
        private string PrepareSqlStatement(string sStmt, DataRow dr)
        {
            string sFinalStatement = sStmt;
            foreach (DataColumn dc in dr.Table.Columns)
            {
                string sReplaceMarker = "#" + dc.ColumnName + "#";
                sFinalStatement = sFinalStatement.Replace(sReplaceMarker, Wasp.DataAccess.WtSqlBase.FixQuotes(dr[dc.ColumnName].ToString()));
            }

            Log(Wasp.Utility.WtLogLevel.Debug, sFinalStatement);
            return sFinalStatement;
        }

        public override void WriteRecord(DataRow dr)
        {
            //  Determine if this record exists
            bool bExists = false;
            string sTmpStmt = "";
            // With no select statement the row counts as new, so only the insert can run. A row
            // that exists but has no update statement is left as it is.
            if (XMLExportDescriptor.SelectSql != null && XMLExportDescriptor.SelectSql.Length > 0)
            {
                sTmpStmt = PrepareSqlStatement(XMLExportDescriptor.SelectSql, dr);
                Wasp.DataAccess.WtSqlResults r = Wasp.DataAccess.WtDbConnectionMgr.ExecuteSql(sTmpStmt);
                if (r.RowCount > 0)
                {
                    bExists = true;
                }
            }

            if (bExists)
            {
                if (XMLExportDescriptor.UpdateSql != null && XMLExportDescriptor.UpdateSql.Length > 0)
                {
                    sTmpStmt = PrepareSqlStatement(XMLExportDescriptor.UpdateSql, dr);
                    Wasp.DataAccess.WtDbConnectionMgr.ExecuteSql(sTmpStmt);

                }
            }
            else
            {
                if (XMLExportDescriptor.InsertSql != null && XMLExportDescriptor.InsertSql.Length > 0)
                {
                    sTmpStmt = PrepareSqlStatement(XMLExportDescriptor.InsertSql, dr);
                    Wasp.DataAccess.WtDbConnectionMgr.ExecuteSql(sTmpStmt);
                }
            }

        }
        #endregion
    }
}
