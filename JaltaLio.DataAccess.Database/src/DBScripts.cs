/*
 * Tracks and runs database upgrade scripts using the dbscripts table. Execute splits a script's
 * text on semicolons and joins back pieces whose backtick and quote counts are unbalanced. It then
 * strips comments and jaltalio qualifiers from each statement, runs it, and records the script
 * name so IsExecuted finds it later. CreateTableIfNeeded has to run before the tracking queries
 * touch dbscripts. GetLastExecutedScript and GetDatabaseSchema read back what has been applied, by
 * script name and by table and view layout.
 */
using System;
using System.Collections.Generic;
using JaltaLio.Tracing;
using JaltaLio.DataAccess;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class DBScripts : DataAccessObject, IDBScripts
    {
        /// <summary>
        /// Only rows not flagged deleted are counted, so a soft-deleted record makes the script
        /// count as not run.
        /// </summary>
        public bool IsExecuted(string strScriptName)
        {
            string sql = @"SELECT COUNT(*) FROM dbscripts WHERE scriptName = ?scriptName AND NOT deleted;";

            Dictionary<string, object> pars = new Dictionary<string, object>
            {
                { "?scriptName", strScriptName }
            };

            int recordCount = Client.GetValue<int>(sql, pars);
            return recordCount > 0;
        }
        public void Execute(string strScriptName, string strCommand, int nCommandTimeout = 30)
        {
            processCommandInstructions(strCommand, nCommandTimeout);
            // The name is recorded only after every statement has run. An exception from any
            // statement skips insert, so IsExecuted still returns false for that script.
            insert(strScriptName);
        }
        public string GetLastExecutedScript()
        {
            // Picks the highest name starting with DIS in string order, so names compare
            // lexically: DIS010 sorts above DIS009, but DIS10 sorts below DIS9.
            string sql = @"SELECT ScriptName FROM dbscripts WHERE Scriptname like 'DIS%' ORDER BY ScriptName DESC LIMIT 1;";

            return Client.GetValue<string>(sql);
        }
        public void CreateTableIfNeeded()
        {
            // IF NOT EXISTS lets this run repeatedly without error, and deleted defaults to 0, so
            // rows added by insert count as executed.
            string sql = @"
                    CREATE TABLE IF NOT EXISTS `dbscripts` (
                      `entryid` int(11) NOT NULL auto_increment,
                      `scriptName` varchar(255) NOT NULL default '',
                      `dateexecuted` datetime NOT NULL default '1900-01-01 00:00:00',
                      `deleted` int(11) NOT NULL default '0',
                      PRIMARY KEY  (`entryid`)
                    ) ENGINE=InnoDB DEFAULT CHARSET=latin1; 
			";

            Client.Execute(sql);
        }
        public DataSet GetDatabaseSchema(string strDatabaseName)
        {
            string sql = @"
                SELECT TABLE_NAME, COLUMN_NAME, ORDINAL_POSITION, IS_NULLABLE, COLUMN_TYPE, COLUMN_KEY, EXTRA
                FROM information_schema.`COLUMNS`
                WHERE TABLE_SCHEMA = ?database
                ORDER BY TABLE_NAME, COLUMN_NAME;

                SELECT TABLE_NAME, '' AS CREATE_VIEW
                FROM information_schema.VIEWS
                WHERE TABLE_SCHEMA = ?database
                ORDER BY TABLE_NAME;";

            Dictionary<string, object> pars = new Dictionary<string, object>();
            pars.Add("?database", strDatabaseName);

            var ds = Client.GetDataSet(sql, pars);

            // The first result set, column details from information_schema.COLUMNS, is renamed
            // Tables. The second, view names with an empty CREATE_VIEW column, is renamed Views.
            if (ds != null && ds.Tables.Count > 0)
            {
                ds.Tables[0].TableName = "Tables";
                ds.Tables[1].TableName = "Views";
            }

            return ds;
        }

        public void insert(string strScriptName)
        {
            string sql = "INSERT INTO dbscripts (scriptName, dateExecuted) VALUES(?scriptName, NOW());";
            Dictionary<string, object> pars = new Dictionary<string, object>()
            {
                { "?scriptName", strScriptName }
            };

            Client.Execute(sql, pars);
        }

        private void processCommandInstructions(string strCommand, int nCommandTimeout)
        {
            // bOk marks that the buffered statement was finished (run or skipped), so the next
            // piece starts a fresh buffer. letTheInstructionBeWhat is set once create database
            // appears in the buffer and stays set for the rest of the script.
            bool bOk = false;
            string strFinalInstruction = string.Empty;
            bool letTheInstructionBeWhat = false;
            foreach (string curInstruction in strCommand.Split(';'))
            {
                if (bOk)
                {
                    strFinalInstruction = string.Empty;
                }
                if (curInstruction.Trim() != string.Empty)
                {
                    // Split dropped the semicolon, so it is put back; a semicolon inside a quoted
                    // string is restored this way when the next piece is appended.
                    strFinalInstruction += curInstruction + ";";
                    if (strFinalInstruction.ToLower().IndexOf("create database") >= 0)
                    {
                        letTheInstructionBeWhat = true;
                    }
                    // After a create database statement has been seen, USE statements go through
                    // the same completeness check and run like any other statement.
                    if (letTheInstructionBeWhat)
                    {
                        if (isInstructionComplete(strFinalInstruction))
                        {
                            bOk = true;

                            try
                            {
                                instructionParse(strFinalInstruction, nCommandTimeout); //instruction ok runs instruction
                            }
                            catch (Exception e)
                            {
                                throw e;
                            }
                        }
                        else
                        {
                            bOk = false;
                        }
                    }
                    else
                    {
                        // Before any create database, a buffer whose first three characters
                        // (untrimmed, case-insensitive) are use is dropped without running. bOk is
                        // set so the buffer is then cleared.
                        if (strFinalInstruction.Substring(0, 3).ToLower() != "use")
                        {
                            if (isInstructionComplete(strFinalInstruction))
                            {
                                bOk = true;

                                try
                                {
                                    instructionParse(strFinalInstruction, nCommandTimeout); //instruction ok runs instruction
                                }
                                catch (Exception e)
                                {
                                    throw e;
                                }
                            }
                            else
                            {
                                bOk = false;
                            }
                        }
                        else
                        {
                            bOk = true;
                        }
                    }
                }
            }
            if (!bOk && strFinalInstruction != string.Empty)
            {
                // The remaining text is passed on as is, so the database reports it if it is invalid.
                instructionParse(strFinalInstruction, nCommandTimeout);
            }

        }
        private bool isInstructionComplete(string Str)
        {
            // The difference has the same parity as backticks plus unescaped single quotes, so an
            // odd value means a quote is still open. Example: INSERT INTO t VALUES('a; has one
            // quote, so it is incomplete; appending b'); brings it to two, so it is complete.
            if (Math.Abs(countOccurences(Str, "`") - (countOccurences(Str, "'") - countOccurences(Str, "\\'"))) % 2 == 1)
            {
                //if there is a mysterious ` or ' then the instruction is not complete
                return false;
            }
            else return true;
        }
        private int countOccurences(string original, string str)
        {
            int i = 0;
            int occurr = 0;

            i = original.ToLower().IndexOf(str.ToLower(), i);
            while (i != -1)
            {
                ++occurr;
                // Searching again from i + 1 counts overlapping matches, and lowercasing both
                // strings makes the match ignore case.
                i = original.ToLower().IndexOf(str.ToLower(), i = i + 1);
            }

            return occurr;

        }
        private void instructionParse(string strFinalInstruction, int nCommandTimeout)
        {
            // References qualified with `jaltalio`. or 'jaltalio'. are stripped, so the statement
            // runs against whichever database the connection uses.
            strFinalInstruction = removeComments(strFinalInstruction.Replace("`jaltalio`.", "").Replace("'jaltalio'.", ""));

            Client.Execute(strFinalInstruction, null, nCommandTimeout, true);
        }
        private string removeComments(string strFinalInstruction)
        {
            int i;
            while ((i = strFinalInstruction.IndexOf("/*")) != -1)
            {

                i = strFinalInstruction.IndexOf("/*", i);
                int i1 = strFinalInstruction.IndexOf("*/", i);

                strFinalInstruction = strFinalInstruction.Remove(i, i1 - i + 2);
            }

            return strFinalInstruction;
        }
    }
}
