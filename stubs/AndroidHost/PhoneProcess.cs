// Part of AndroidHost, which stands in for the Android device and OS (none exists here): the
// same phone driven from C#, for tests. Launch starts AndroidHost as its own process (a phone of
// its own, as the app's static state needs), on a device folder and against a server address,
// then sends it a person's commands and reads back the screens that it prints.
using System;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;

namespace AndroidHost
{
    public sealed class PhoneProcess : IDisposable
    {
        readonly Process _process;
        readonly StringBuilder _output = new StringBuilder();
        readonly StringBuilder _errors = new StringBuilder();
        StringBuilder _block;
        string _screen = "";

        PhoneProcess(Process process)
        {
            _process = process;
        }

        public static PhoneProcess Launch(string server, string deviceFolder)
        {
            var start = new ProcessStartInfo("dotnet")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false
            };
            start.ArgumentList.Add(typeof(PhoneProcess).Assembly.Location);
            start.Environment["APPROVALCENTER_SERVER"] = server;
            start.Environment["APPROVALCENTER_DEVICE"] = deviceFolder;
            var phone = new PhoneProcess(new Process { StartInfo = start });
            phone._process.OutputDataReceived += (sender, e) => phone.Read(e.Data);
            phone._process.ErrorDataReceived += (sender, e) =>
            {
                lock (phone._errors)
                {
                    phone._errors.AppendLine(e.Data);
                }
            };
            phone._process.Start();
            phone._process.BeginOutputReadLine();
            phone._process.BeginErrorReadLine();
            return phone;
        }

        /// <summary>The screen as the phone printed it last.</summary>
        public string Screen
        {
            get
            {
                lock (_output)
                {
                    return _screen;
                }
            }
        }

        /// <summary>Everything the phone printed, screens and device lines.</summary>
        public string Output
        {
            get
            {
                lock (_output)
                {
                    return _output.ToString();
                }
            }
        }

        public bool HasExited => _process.HasExited;

        public void Tap(string text) => Send("tap " + text);

        public void Type(string text) => Send("type " + text);

        public void Delete(int times) => Send("delete " + times);

        public void Back() => Send("back");

        public void Refresh() => Send("refresh");

        /// <summary>Waits until the screen shows the text, and returns that screen.</summary>
        public string WaitFor(string text, int seconds = 30)
        {
            return WaitUntil(screen => screen.Contains(text), "\"" + text + "\"", seconds);
        }

        public string WaitUntil(Func<string, bool> condition, string what, int seconds = 30)
        {
            var deadline = DateTime.UtcNow.AddSeconds(seconds);
            while (DateTime.UtcNow < deadline)
            {
                string screen = Screen;
                if (condition(screen))
                {
                    return screen;
                }
                if (_process.HasExited)
                {
                    break;
                }
                Thread.Sleep(50);
            }
            string errors;
            lock (_errors)
            {
                errors = _errors.ToString();
            }
            var output = Output.Split('\n');
            throw new TimeoutException("The phone never showed " + what + ". Last screen:\n" + Screen
                + "\nLast output:\n" + string.Join("\n", output.Skip(Math.Max(0, output.Length - 30))) + "\nErrors:\n" + errors);
        }

        public bool WaitForExit(int seconds)
        {
            return _process.WaitForExit(seconds * 1000);
        }

        void Send(string line)
        {
            _process.StandardInput.WriteLine(line);
            _process.StandardInput.Flush();
        }

        void Read(string line)
        {
            if (line == null)
            {
                return;
            }
            lock (_output)
            {
                _output.AppendLine(line);
                if (line == "==== screen ====")
                {
                    _block = new StringBuilder();
                }
                else if (line == "==== end ====" && _block != null)
                {
                    _screen = _block.ToString();
                    _block = null;
                }
                else
                {
                    _block?.AppendLine(line);
                }
            }
        }

        public void Dispose()
        {
            try
            {
                if (!_process.HasExited)
                {
                    Send("quit");
                    if (!_process.WaitForExit(5000))
                    {
                        _process.Kill(true);
                    }
                }
            }
            catch (Exception)
            {
                // The phone is already off.
            }
            _process.Dispose();
        }
    }
}
