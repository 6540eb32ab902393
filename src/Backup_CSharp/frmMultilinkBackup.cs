/*
 * Backs up MySQL database folders in four steps: it reads the server's data directory over a local
 * connection, stops the local mysql Windows service, zips every data subfolder whose name starts
 * with proplink into the current working directory, and then restarts the service. btn_go_Click
 * runs the whole sequence and writes progress to the form's text box through add_info. stop_mysql
 * and start_mysql catch any error, report it and return false, which makes the click handler stop
 * at that step. A flag records that the service was stopped, so closing the form calls start_mysql
 * again.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.ServiceProcess;
using System.Windows.Forms;

using MySql.Data.MySqlClient;

namespace MultilinkBackup
{
    public partial class frmMultilinkBackup : Form
    {
        /// <summary>
        /// Set only after stop_mysql succeeds and read by the closing handler.
        /// </summary>
        private bool mysql_was_stopped;

        public frmMultilinkBackup()
        {
            InitializeComponent();
        }

        private void add_info(string s)
        {
            this.textbox_info.AppendText(s + "\n");
            // Refresh repaints at once, so each message appears while the click handler still
            // holds the UI thread.
            this.Refresh();
        }

        private void btn_go_Click(object sender, EventArgs e)
        {
            // Any answer other than Yes returns before the connection is opened or the service is
            // touched.
            if (DialogResult.Yes != MessageBox.Show("This backup will take Multilink off-line for 15 minutes\n" + "Run Now?", "Multilink Backup", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly))
            {
                return;
            }

            this.textbox_info.Text = "";
            this.add_info("Checking MYSQL Data Files..");

            var myConnection = new MySqlConnection();

            var connection_string = "server=127.0.0.1;uid=root;pwd=YOUR_PASSWORD;";
            var datadir = "";
            try
            {
                myConnection.ConnectionString = connection_string;
                myConnection.Open();
                // SHOW VARIABLES returns the columns Variable_name and Value, so index 1 holds the
                // path; if no row comes back, datadir stays empty.
                var cmd = new MySqlCommand("show variables  WHERE Variable_Name = 'datadir' ", myConnection);
                var myReader = cmd.ExecuteReader();
                if (myReader.HasRows)
                {
                    if (myReader.Read())
                    {
                        datadir = myReader.GetString(1);
                    }
                }

                this.add_info("Data Files: " + datadir);
                myConnection.Close();
            }
            catch (MySqlException ex)
            {
                this.add_info("Error: " + ex.Message);
                this.add_info("Could not connect to MYSQL.Proplink on localhost!");

                // Returns before the service is touched, so a failed query leaves MySQL running.
                return;
            }

            // A separator is added so names can be joined directly, e.g. C:\Backup becomes
            // C:\Backup\ and proplink1 gives C:\Backup\proplink1.zip.
            var zip_dir = Directory.GetCurrentDirectory();
            if (!zip_dir.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                zip_dir += Path.DirectorySeparatorChar;
            }

            if (!this.stop_mysql())
            {
                return;
            }

            this.mysql_was_stopped = true;

            this.add_info("Start ZIPPING");
            foreach (var d in Directory.GetDirectories(datadir, "proplink*"))
            {
                var db = Path.GetFileName(d);
                this.add_info(db);

                this.add_info(zip_dir + db);
                this.add_info(datadir + db);

                // CreateFromDirectory throws if the target file already exists, so any earlier
                // archive with the same name is removed first.
                if (File.Exists(zip_dir + db + ".zip"))
                {
                    this.add_info("Delete old file: " + zip_dir + db + ".zip");
                    File.Delete(zip_dir + db + ".zip");
                }

                try
                {
                    // With includeBaseDirectory set to true, each archive's entries sit under a
                    // top folder named after the database.
                    ZipFile.CreateFromDirectory(datadir + db, zip_dir + db + ".zip", CompressionLevel.Fastest, true);
                }
                catch (Exception ex)
                {
                    this.add_info("Error: " + ex.Message);
                    // Returning here leaves the service stopped; the closing handler restarts it
                    // later because the flag is already set.
                    return;
                }
            }

            this.add_info("Finished ZIPPING");

            if (!this.start_mysql())
            {
                return;
            }

            this.add_info("All Finished");
        }

        private bool start_mysql()
        {
            var service = new ServiceController("mysql");

            this.add_info("Starting MySQL");

            try
            {
                // WaitForStatus throws once the 30 seconds pass, and the catch turns that into a
                // false result.
                var timeout = TimeSpan.FromMilliseconds(30000);

                service.Start();
                service.WaitForStatus(ServiceControllerStatus.Running, timeout);
            }
            catch (Exception ex)
            {
                this.add_info(ex.Message);

                return false;
            }

            this.add_info("MySQL Started OK");
            return true;
        }

        private bool stop_mysql()
        {
            var service = new ServiceController("mysql");

            this.add_info("Stopping MySQL");

            try
            {
                var timeout = TimeSpan.FromMilliseconds(30000);

                service.Stop();
                // Stop also throws if the service is missing or cannot be stopped, and that
                // message goes to the text box.
                service.WaitForStatus(ServiceControllerStatus.Stopped, timeout);
            }
            catch (Exception ex)
            {
                this.add_info(ex.Message);
                return false;
            }

            this.add_info("MySQL Stopped OK");
            return true;
        }

        private void frmMultilinkBackup_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (!this.mysql_was_stopped)
            {
                return;
            }

            // The result is ignored, so a failure only shows in the text box as the form closes.
            this.start_mysql();
        }
    }
}
