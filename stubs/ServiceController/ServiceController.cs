// Stand-in for System.ServiceProcess.ServiceController (the Windows service manager, which Mono
// does not implement on Linux): only the members ServiceProcessHelper calls, working on services
// run by mono-service. A service named NAME is one started with the lock file /tmp/NAME.lock
// (mono-service -l:/tmp/NAME.lock); it runs while that file names a live process. Stop sends it
// SIGTERM; Start runs again the command line it was running with, kept in /tmp/NAME.service.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;

namespace System.ServiceProcess
{
    public enum ServiceControllerStatus
    {
        Stopped = 1,
        StartPending = 2,
        StopPending = 3,
        Running = 4,
        ContinuePending = 5,
        PausePending = 6,
        Paused = 7
    }

    public class ServiceController
    {
        public static string Folder = Environment.GetEnvironmentVariable("SERVICE_LOCK_FOLDER") ?? "/tmp";

        public ServiceController(string name)
        {
            ServiceName = name;
            Remember();
        }

        public string ServiceName { get; private set; }

        public string DisplayName
        {
            get { return ServiceName; }
        }

        private string LockFile => Path.Combine(Folder, ServiceName + ".lock");

        private string CommandFile => Path.Combine(Folder, ServiceName + ".service");

        /// <summary>
        /// The services running now or run before, by their lock and command files.
        /// </summary>
        public static ServiceController[] GetServices()
        {
            return Directory.GetFiles(Folder, "*.lock").Concat(Directory.GetFiles(Folder, "*.service"))
                .Select(Path.GetFileNameWithoutExtension).Distinct()
                .Select(name => new ServiceController(name))
                .Where(s => File.Exists(s.CommandFile))
                .ToArray();
        }

        public ServiceControllerStatus Status
        {
            get { return RunningPid() > 0 ? ServiceControllerStatus.Running : ServiceControllerStatus.Stopped; }
        }

        public void Stop()
        {
            var pid = RunningPid();
            if (pid > 0)
            {
                Process.Start("kill", "-TERM " + pid).WaitForExit();
            }
        }

        /// <summary>
        /// Status is read from the lock file each time, so there is nothing cached to refresh.
        /// </summary>
        public void Refresh()
        {
        }

        /// <summary>
        /// mono-service resumes a paused service on SIGUSR2.
        /// </summary>
        public void Continue()
        {
            var pid = RunningPid();
            if (pid > 0)
            {
                Process.Start("kill", "-USR2 " + pid).WaitForExit();
            }
        }

        public void Start()
        {
            var lines = File.ReadAllLines(CommandFile);
            var argv = lines.Skip(1).ToArray();
            // Sent to the background as mono-service's own script does, so Start returns at once.
            var command = string.Join(" ", argv.Select(a => "'" + a.Replace("'", "'\\''") + "'")) + " </dev/null >/dev/null 2>&1 &";
            var start = new ProcessStartInfo("/bin/sh", "-c \"" + command + "\"")
            {
                UseShellExecute = false,
                WorkingDirectory = lines[0]
            };
            Process.Start(start).WaitForExit();
        }

        public void WaitForStatus(ServiceControllerStatus desiredStatus, TimeSpan timeout)
        {
            var until = DateTime.Now + timeout;
            while (Status != desiredStatus)
            {
                if (DateTime.Now > until)
                {
                    throw new TimeoutException($"The service {ServiceName} did not reach {desiredStatus} in time.");
                }
                Thread.Sleep(250);
            }
        }

        private int RunningPid()
        {
            int pid;
            return File.Exists(LockFile) && int.TryParse(File.ReadAllText(LockFile).Trim(), out pid) && Directory.Exists("/proc/" + pid) ? pid : 0;
        }

        /// <summary>
        /// Keeps the working folder and command line of the running service, for Start.
        /// </summary>
        private void Remember()
        {
            var pid = RunningPid();
            if (pid <= 0)
            {
                return;
            }
            var argv = File.ReadAllText("/proc/" + pid + "/cmdline").TrimEnd('\0').Split('\0');
            if (!argv.Any(a => a.EndsWith("mono-service.exe")))
            {
                return;
            }
            var readLink = Process.Start(new ProcessStartInfo("readlink", "/proc/" + pid + "/cwd") { UseShellExecute = false, RedirectStandardOutput = true });
            var folder = readLink.StandardOutput.ReadToEnd().Trim();
            readLink.WaitForExit();
            File.WriteAllLines(CommandFile, new[] { folder }.Concat(argv));
        }
    }
}
