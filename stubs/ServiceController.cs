// Stand-in for the Windows service manager: the part of System.ServiceProcess.ServiceController that
// frmMultilinkBackup calls, built off Windows only (Mono's own class throws NotImplementedException on Linux).
// It drives Debian's `service NAME start|stop|status`: status exit 0 is Running, any other is Stopped.
using System.Diagnostics;
using System.Threading;

namespace System.ServiceProcess
{
    public enum ServiceControllerStatus
    {
        Stopped = 1,
        Running = 4,
    }

    public class ServiceController
    {
        private readonly string name;

        public ServiceController(string name)
        {
            this.name = name;
        }

        public void Start()
        {
            this.run_or_throw("start");
        }

        public void Stop()
        {
            this.run_or_throw("stop");
        }

        public void WaitForStatus(ServiceControllerStatus desiredStatus, TimeSpan timeout)
        {
            var deadline = DateTime.UtcNow + timeout;
            // Any exit code other than 0 reads as Stopped here, unlike Windows, which also reports
            // pending and paused states.
            while ((this.run("status") == 0 ? ServiceControllerStatus.Running : ServiceControllerStatus.Stopped) != desiredStatus)
            {
                if (DateTime.UtcNow > deadline)
                {
                    throw new TimeoutException("Time out has expired and the operation has not been completed.");
                }

                Thread.Sleep(250);
            }
        }

        private void run_or_throw(string verb)
        {
            var code = this.run(verb);
            if (code != 0)
            {
                throw new InvalidOperationException("Cannot " + verb + " service " + this.name + ": `service " + this.name + " " + verb + "` exited with " + code + ".");
            }
        }

        // The output goes to /dev/null: a server started here keeps its output handles open for its whole life.
        private int run(string verb)
        {
            using (var process = Process.Start(new ProcessStartInfo("/bin/sh", "-c \"service " + this.name + " " + verb + " >/dev/null 2>&1\"") { UseShellExecute = false }))
            {
                process.WaitForExit();
                return process.ExitCode;
            }
        }
    }
}
