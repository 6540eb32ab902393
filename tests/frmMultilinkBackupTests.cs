/*
 * Drives the backup window through its Start Backup button against a local MySQL server and checks
 * three things: the text left in the info box, the zip files written to the current directory, and
 * whether the server still accepts connections. Each test first creates its databases. It then
 * clicks the button while a timer answers the confirm box. The constructor and Dispose give every
 * test its own temporary working directory and a shown form.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.ServiceProcess;
using System.Windows.Forms;

using MySql.Data.MySqlClient;
using Xunit;

namespace MultilinkBackup.Tests
{
    // The backup stops and starts the server and changes the current directory, so these tests stay in one class.
    public class frmMultilinkBackupTests : IDisposable
    {
        /// <summary>
        /// Saved so that Dispose can put the working directory back.
        /// </summary>
        private readonly string old_dir = Directory.GetCurrentDirectory();
        private readonly string zip_dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly frmMultilinkBackup form = new frmMultilinkBackup();

        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets a fresh directory and
        /// form.
        /// </summary>
        public frmMultilinkBackupTests()
        {
            Directory.CreateDirectory(this.zip_dir);
            Directory.SetCurrentDirectory(this.zip_dir);
            // The form is shown so that the info box reports Visible as true.
            this.form.Show();
        }

        public void Dispose()
        {
            this.form.Dispose();
            // The old directory is restored before the temporary one is deleted with all its zips.
            Directory.SetCurrentDirectory(this.old_dir);
            Directory.Delete(this.zip_dir, true);
        }

        [Fact]
        public void Start_opens_the_window_with_its_button_and_info_box()
        {
            Assert.Equal("Multilink Database Backup (v.1.0)", this.form.Text);
            Assert.Equal("Start Backup", this.form.Controls["btn_go"].Text);
            Assert.True(this.form.Controls["textbox_info"].Visible);
        }

        [Fact]
        public void Backup_zips_each_proplink_database_and_starts_the_server_again()
        {
            make_database("proplink_test_a", "t_a");
            make_database("proplink_test_b", "t_b");
            make_database("other_test", "t_other");
            // The old file is not a valid zip. The test can open the archive later only if the
            // backup overwrote this file.
            File.WriteAllText("proplink_test_a.zip", "old");

            var info = this.click_backup(DialogResult.Yes);

            Assert.EndsWith("All Finished\n", info);
            Assert.True(server_answers());
            // Only databases whose names start with proplink are zipped.
            Assert.False(File.Exists("other_test.zip"));
            foreach (var name in new[] { "a", "b" })
            {
                using (var zip = ZipFile.OpenRead("proplink_test_" + name + ".zip"))
                {
                    // Entries keep the database's folder name, with a .frm file for each table.
                    Assert.Contains(zip.Entries, entry => entry.FullName == "proplink_test_" + name + "/t_" + name + ".frm");
                }
            }
        }

        [Fact]
        public void Close_starts_the_server_that_a_failed_backup_left_stopped()
        {
            make_database("proplink_test_a", "t_a");
            // A directory stands where the zip should go, so zipping fails after the server has
            // been stopped.
            Directory.CreateDirectory("proplink_test_a.zip");

            var info = this.click_backup(DialogResult.Yes);

            Assert.Contains("\nError: ", info);
            Assert.DoesNotContain("Finished ZIPPING", info);
            Assert.False(server_answers());

            // Closing the form has to start the server again.
            this.form.Close();

            Assert.True(server_answers());
        }

        [Fact]
        public void Backup_does_nothing_on_No_and_logs_a_server_that_cannot_be_reached()
        {
            make_database("proplink_test_a", "t_a");

            // Answering No leaves the info box empty and writes no file.
            Assert.Equal("", this.click_backup(DialogResult.No));
            Assert.Empty(Directory.GetFileSystemEntries(this.zip_dir));
            Assert.True(server_answers());

            var service = new ServiceController("mysql");
            service.Stop();
            try
            {
                var info = this.click_backup(DialogResult.Yes);

                Assert.StartsWith("Checking MYSQL Data Files..\nError: ", info);
                Assert.EndsWith("Could not connect to MYSQL.Proplink on localhost!\n", info);
            }
            finally
            {
                // The server is restarted even if an assertion fails, so later tests can connect.
                service.Start();
            }
        }

        // Clicks "Start Backup", answers Mono's confirm box (a Form with Yes and No buttons) and returns what the info box holds then.
        private string click_backup(DialogResult answer)
        {
            // PerformClick blocks inside the modal confirm box's message loop, and this UI-thread
            // timer keeps ticking there. Every 100 ms it searches the open forms, other than the
            // main form, for a button whose text matches the answer, such as "Yes".
            using (var timer = new Timer { Interval = 100 })
            {
                timer.Tick += (sender, e) =>
                {
                    foreach (var button in Application.OpenForms.Cast<Form>().Where(f => f != this.form).SelectMany(f => f.Controls.OfType<Button>()))
                    {
                        if (button.Text == answer.ToString())
                        {
                            // The timer is stopped before clicking so that it never presses a
                            // second button.
                            timer.Stop();
                            button.PerformClick();
                            return;
                        }
                    }
                };
                timer.Start();
                ((Button)this.form.Controls["btn_go"]).PerformClick();
            }

            // Read once the click returns, which is after the backup has run.
            return this.form.Controls["textbox_info"].Text;
        }

        private static MySqlConnection open_connection()
        {
            // Pooling is off so that every call opens a real connection and reflects the server's
            // state at that moment.
            var connection = new MySqlConnection("server=127.0.0.1;uid=root;pwd=YOUR_PASSWORD;Pooling=false;");
            connection.Open();
            return connection;
        }

        private static bool server_answers()
        {
            try
            {
                open_connection().Dispose();
                return true;
            }
            catch (MySqlException)
            {
                // Only MySQL errors count as "not answering"; any other exception propagates.
                return false;
            }
        }

        private static void make_database(string db, string table)
        {
            using (var connection = open_connection())
            {
                // Dropping first lets repeated runs start clean. The inserted row gives each table
                // some data.
                new MySqlCommand("DROP DATABASE IF EXISTS " + db + "; CREATE DATABASE " + db + "; CREATE TABLE " + db + "." + table + " (id INT); INSERT INTO " + db + "." + table + " VALUES (1);", connection).ExecuteNonQuery();
            }
        }
    }
}
