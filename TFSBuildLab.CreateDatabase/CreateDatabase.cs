/*
 * Creates a SQL Server database during installation and fills it from SQL scripts embedded in the
 * assembly. Install reads the installer context parameters and passes them to
 * ExecuteCreateDatabase, which connects to master with Windows authentication and issues CREATE
 * DATABASE. Only when that succeeds does ExecuteCreateTablesAndData run the table, login and data
 * scripts, in that order, on a new connection to the new database. A SqlException from any of
 * these steps is caught, and it is shown in a message box unless it reports that the database
 * already exists; it is not rethrown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;
using System.Reflection;
using System.IO;
using System.Data.SqlClient;
using System.Data;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace TFSBuildLab.CreateDatabase
{
    /// <summary>
    /// RunInstaller(true) lets installer tools discover and run this class.
    /// </summary>
    [RunInstaller(true)]
    public class CreateDatabase : Installer
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }

        #endregion

        public CreateDatabase() {
            InitializeComponent();
        }

        /// <summary>
        /// Reads the dbserver, dbname and dbaccount parameters after the base install runs; a
        /// missing key yields null.
        /// </summary>
        public override void Install(System.Collections.IDictionary stateSaver) {
            base.Install(stateSaver);
            System.Collections.Specialized.StringDictionary parameters = this.Context.Parameters;
            this.ExecuteCreateDatabase(parameters["dbserver"], parameters["dbname"], parameters["dbaccount"]);
        }

        private string GetSqlScript(string name) {
            // Looks up the resource named by the assembly name, a dot and the script file name.
            Stream resStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(Assembly.GetExecutingAssembly().GetName().Name + "." + name);
            // Reads the script as UTF-16; a missing resource gives a null stream, which
            // StreamReader rejects with an exception that is not a SqlException.
            using (StreamReader reader = new StreamReader(resStream, System.Text.Encoding.Unicode)) {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// Wraps a name in brackets and doubles each closing bracket, so "a]b" becomes "[a]]b]";
        /// null is returned unchanged.
        /// </summary>
        private static string QuoteIdentifier(string value) {
            if (value == null) {
                return value;
            }
            return "[" + value.Replace("]", "]]") + "]";
        }

        private void ExecuteCreateDatabase(string server, string name, string login) {
            using (SqlConnection con = new SqlConnection("Integrated Security=SSPI;Persist Security Info=False;Data Source=" + server)) {
                con.Open();
                con.ChangeDatabase("master");
                using (SqlCommand cmd = new SqlCommand("CREATE DATABASE " + QuoteIdentifier(name), con)) {
                    try {
                        cmd.CommandType = CommandType.Text;
                        cmd.ExecuteNonQuery();
                        ExecuteCreateTablesAndData(server, name, login);
                    }
                    catch (SqlException ex) {
                        //see if the error is because the db exists
                        if (ex.Number != 1801) {
                            MessageBox.Show("Could not create database please revert to manually install the database!" + Environment.NewLine + Environment.NewLine + "The error occuring was: " + ex.ToString(),
                            "Unable to install database for TfsBuildLab", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        }
                    }
                }
            }
        }

        private void ExecuteCreateTablesAndData(string server, string name, string login) {
            using (SqlConnection con = new SqlConnection("Integrated Security=SSPI;Persist Security Info=False;Data Source=" + server)) {
                con.Open();
                con.ChangeDatabase(name);
                string sql = GetSqlScript("CreateDatabase.sql");
                // GO is a client batch separator rather than T-SQL, so the script is split on a
                // case-insensitive GO with one whitespace character on each side, and each piece
                // is sent as its own batch.
                string[] sqlcommands = Regex.Split(sql, @"\s[Gg][Oo]\s");
                foreach (string sqlcommand in sqlcommands) {
                    // Carriage returns in the table script are replaced by spaces before
                    // execution.
                    string sqlnew = sqlcommand.Replace("\r", " ");
                    using (SqlCommand cmd = new SqlCommand(sqlnew, con)) {
                        cmd.CommandType = CommandType.Text;
                        cmd.ExecuteNonQuery();
                    }
                }

                sql = GetSqlScript("CreateLogin.sql");
                sqlcommands = Regex.Split(sql, @"\s[Gg][Oo]\s");
                foreach (string sqlcommand in sqlcommands) {
                    // Substitutes the install account for the DOMAIN\ACCOUNT placeholder text in
                    // each login batch.
                    string sqlnew = sqlcommand.Replace("DOMAIN\\ACCOUNT", login);
                    using (SqlCommand cmd = new SqlCommand(sqlnew, con)) {
                        cmd.CommandType = CommandType.Text;
                        cmd.ExecuteNonQuery();
                    }
                }

                // The data script is sent as one batch without splitting on GO.
                sql = GetSqlScript("InsertData.sql");
                using (SqlCommand cmd = new SqlCommand(sql, con)) {
                    cmd.CommandType = CommandType.Text;
                    cmd.ExecuteNonQuery();
                }
            }
        }
    }
}
