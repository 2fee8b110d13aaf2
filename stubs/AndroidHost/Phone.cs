// Part of AndroidHost, which stands in for the Android device and OS (none exists here): the
// phone itself. It starts the activity that 002's code marks MainLauncher, as Android does, runs
// the app's UI thread, shows the screen as text whenever it changes, and takes a person's
// commands: tap TEXT, type TEXT, delete N, back, refresh, quit.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using Application = Xamarin.Forms.Application;

namespace AndroidHost
{
    public sealed class Phone
    {
        readonly Looper _looper = new Looper();
        readonly Screen _screen;
        readonly TextWriter _out;
        readonly ConditionalWeakTable<VisualElement, object> _attached = new ConditionalWeakTable<VisualElement, object>();
        readonly List<object> _alerts = new List<object>();
        VisualElement _focused;
        string _lastPrinted;
        bool _closed;
        Timer _poll;

        public Phone(TextWriter output)
        {
            _out = output;
            _screen = new Screen(this);
        }

        /// <summary>Switches the phone on and runs it until the app ends or quit: commands are
        /// read from input, one a line.</summary>
        public int Run(TextReader input)
        {
            var reader = new Thread(() =>
            {
                string line;
                while ((line = input.ReadLine()) != null)
                {
                    // A person's next command comes once the last one is done (all its keys typed).
                    string command = line;
                    using (var done = new ManualResetEventSlim())
                    {
                        _looper.Post(_ => Command(command, done.Set), null);
                        done.Wait(TimeSpan.FromSeconds(30));
                    }
                }
                _looper.Post(_ => Close("[quit]"), null);
            }) { IsBackground = true };
            _looper.Post(_ => Launch(), null);
            reader.Start();
            _looper.Run();
            return 0;
        }

        /// <summary>
        /// The device folder holds what the phone keeps (the app's files, the SQLite file, the
        /// advertising id, external storage); the app then starts from its launcher activity.
        /// </summary>
        void Launch()
        {
            string device = Path.GetFullPath(Environment.GetEnvironmentVariable("APPROVALCENTER_DEVICE") ?? "device");
            Directory.CreateDirectory(Path.Combine(device, "data", "Documents"));
            Environment.SetEnvironmentVariable("HOME", Path.Combine(device, "data"));
            Android.App.Application.DeviceFolder = device;
            XNamespace android = "http://schemas.android.com/apk/res/android";
            var manifest = XDocument.Load(Android.App.Application.ManifestPath).Root;
            _out.WriteLine("[device] " + device + ": starting " + (string)manifest.Attribute("package") + " " + (string)manifest.Attribute(android + "versionName"));

            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, alert) => _alerts.Add(alert));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (page, sheet) => _alerts.Add(sheet));
            Android.OS.Process.Killed += (sender, pid) => Close("[app closed]");
            Activity.Finished += (sender, e) =>
            {
                if (Activity.Running.Count == 0)
                {
                    Close("[app closed]");
                }
            };

            FormsAppCompatActivity.ApplicationLoaded += (sender, e) => PageLife.Follow(((FormsAppCompatActivity)sender).LoadedApplication);

            Type launcher = typeof(ApprovalCenter.Droid.MainActivity).Assembly.GetTypes()
                .First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            Activity.Launch(launcher);
            _poll = new Timer(_ => _looper.Post(__ => Print(false), null), null, 100, 100);
        }

        void Command(string raw, Action done)
        {
            string line = raw.Trim();
            if (_closed || line.Length == 0)
            {
                done();
                return;
            }
            int space = line.IndexOf(' ');
            string verb = space < 0 ? line : line.Substring(0, space);
            string argument = space < 0 ? "" : line.Substring(space + 1).Trim();
            if (verb == "type")
            {
                // Keys are typed as written, spaces before them too.
                string keys = raw.TrimStart().TrimEnd('\r');
                argument = keys.Length > 4 ? keys.Substring(5) : "";
            }
            _out.WriteLine("> " + line);
            switch (verb)
            {
                case "tap":
                    Tap(argument);
                    break;
                case "type":
                case "delete":
                    _looper.PostWhenIdle(() =>
                    {
                        if (_focused is InputView)
                        {
                            if (verb == "type")
                            {
                                TypeFrom(argument, 0, done);
                            }
                            else
                            {
                                Delete(int.TryParse(argument, out int times) ? times : 1, done);
                            }
                            return;
                        }
                        _out.WriteLine("No entry has the focus: tap one first.");
                        Print(true);
                        done();
                    });
                    return;
                case "back":
                    Activity.Running.LastOrDefault()?.OnBackPressed();
                    break;
                case "refresh":
                    var list = _screen.Seen.OfType<ListView>().FirstOrDefault(l => l.IsPullToRefreshEnabled);
                    if (list == null)
                    {
                        _out.WriteLine("Nothing on the screen can be pulled to refresh.");
                    }
                    list?.BeginRefresh();
                    break;
                case "quit":
                    Close("[quit]");
                    done();
                    return;
                default:
                    _out.WriteLine("Commands: tap TEXT, type TEXT, delete N, back, refresh, quit");
                    break;
            }
            _looper.Post(_ => Print(true), null);
            done();
        }

        /// <summary>Taps what shows the text on the top layer: exactly, then in any case, then
        /// as a part of a longer text.</summary>
        void Tap(string text)
        {
            Render();
            var targets = _screen.Targets;
            var target = targets.FirstOrDefault(t => t.Text == text)
                ?? targets.FirstOrDefault(t => string.Equals(t.Text, text, StringComparison.OrdinalIgnoreCase))
                ?? targets.FirstOrDefault(t => t.Text.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0);
            if (target == null)
            {
                _out.WriteLine("Nothing that can be tapped says \"" + text + "\".");
                return;
            }
            target.Tap();
        }

        /// <summary>One key at a time into the focused entry, through its renderer's view where it
        /// has one, so that the app can move the focus between keys as on a phone.</summary>
        void TypeFrom(string text, int index, Action done)
        {
            var input = _focused as InputView;
            if (index >= text.Length || input == null)
            {
                if (input == null)
                {
                    _out.WriteLine("No entry has the focus any more.");
                }
                Print(true);
                done();
                return;
            }
            var renderer = Platform.GetRenderer(input) as EntryRenderer;
            if (renderer?.Control != null)
            {
                renderer.Control.CommitText(text[index].ToString());
            }
            else
            {
                input.Text = (input.Text ?? "") + text[index];
            }
            _looper.PostWhenIdle(() => TypeFrom(text, index + 1, done));
        }

        /// <summary>The keyboard's delete key, pressed times times on the focused entry: a Del
        /// key-down event to its renderer's view where it has one, as Android sends it; else the
        /// entry loses its last character.</summary>
        void Delete(int times, Action done)
        {
            var input = _focused as InputView;
            if (times <= 0 || input == null)
            {
                if (input == null)
                {
                    _out.WriteLine("No entry has the focus any more.");
                }
                Print(true);
                done();
                return;
            }
            var view = Platform.GetRenderer(input)?.View;
            if (view != null)
            {
                view.DispatchKeyEvent(new Android.Views.KeyEvent(Android.Views.KeyEventActions.Down, Android.Views.Keycode.Del));
            }
            else if (!string.IsNullOrEmpty(input.Text))
            {
                input.Text = input.Text.Substring(0, input.Text.Length - 1);
            }
            _looper.PostWhenIdle(() => Delete(times - 1, done));
        }

        /// <summary>Called for each element drawn: its renderer is made once, as Android makes
        /// the native view, and its focus requests are answered.</summary>
        internal void Attach(VisualElement element)
        {
            if (_attached.TryGetValue(element, out _))
            {
                return;
            }
            _attached.Add(element, null);
            element.FocusChangeRequested += OnFocusChangeRequested;
            if (Platform.GetRendererType(element.GetType()) != null)
            {
                Platform.CreateRendererWithContext(element, Activity.Running.LastOrDefault());
            }
        }

        /// <summary>
        /// Android moves the focus on the main looper: a request to take it is done after the
        /// current work, so that the box losing it has finished first; giving it up is at once.
        /// </summary>
        void OnFocusChangeRequested(object sender, VisualElement.FocusRequestArgs args)
        {
            var element = (VisualElement)sender;
            args.Result = true;
            if (!args.Focus)
            {
                if (_focused == element)
                {
                    _focused = null;
                }
                element.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
                return;
            }
            _looper.Post(_ =>
            {
                if (_focused != null && _focused != element)
                {
                    _focused.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
                }
                _focused = element;
                element.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
            }, null);
        }

        string Render()
        {
            var dialogLines = new List<string>();
            var dialogTargets = new List<Target>();
            object alert = _alerts.LastOrDefault();
            var androidDialog = AlertDialog.Current;
            if (alert is AlertArguments question)
            {
                dialogLines.Add(question.Title);
                dialogLines.Add(question.Message);
                AddButton(dialogLines, dialogTargets, question.Accept, () => Answer(question, () => question.SetResult(true)));
                AddButton(dialogLines, dialogTargets, question.Cancel, () => Answer(question, () => question.SetResult(false)));
            }
            else if (alert is ActionSheetArguments sheet)
            {
                dialogLines.Add(sheet.Title);
                foreach (string choice in (sheet.Buttons ?? Enumerable.Empty<string>()).Concat(new[] { sheet.Destruction, sheet.Cancel }))
                {
                    AddButton(dialogLines, dialogTargets, choice, () => Answer(sheet, () => sheet.SetResult(choice)));
                }
            }
            else if (androidDialog != null)
            {
                dialogLines.Add(androidDialog.Title);
                dialogLines.Add(androidDialog.Message);
                AddButton(dialogLines, dialogTargets, androidDialog.PositiveButtonText, () => androidDialog.ClickPositiveButton());
            }
            string text = _screen.Render(Application.Current, PopupNavigation.Instance.PopupStack, dialogLines.Count > 0 ? dialogLines : null, dialogTargets);
            if (_focused != null && !_screen.Seen.Contains(_focused))
            {
                _focused = null;
            }
            return text;
        }

        static void AddButton(List<string> lines, List<Target> targets, string text, Action tap)
        {
            if (!string.IsNullOrEmpty(text))
            {
                lines.Add("<" + text + ">");
                targets.Add(new Target { Text = text, Tap = tap });
            }
        }

        void Answer(object alert, Action setResult)
        {
            _alerts.Remove(alert);
            setResult();
        }

        void Print(bool force)
        {
            if (_closed)
            {
                return;
            }
            string text = Render();
            if (!force && text == _lastPrinted)
            {
                return;
            }
            _lastPrinted = text;
            _out.WriteLine("==== screen ====");
            _out.WriteLine(text);
            _out.WriteLine("==== end ====");
            _out.Flush();
        }

        void Close(string message)
        {
            if (_closed)
            {
                return;
            }
            try
            {
                Print(true);
            }
            finally
            {
                _closed = true;
                _poll?.Dispose();
                _out.WriteLine(message);
                _out.Flush();
                _looper.Quit();
            }
        }
    }
}
