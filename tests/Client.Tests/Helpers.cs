using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Client;
using Newtonsoft.Json.Linq;

namespace Client.Tests
{
    /// <summary>
    /// The main window as Program creates it, shown, with a copy of config.json in a fresh
    /// working folder. Message boxes and dialogs are closed by a timer; their texts are kept.
    /// </summary>
    public sealed class App : IDisposable
    {
        public readonly Frmmain Form;
        public readonly string Folder;
        public readonly List<string> Messages = new List<string>();
        /// <summary>What to do with a dialog that is not a message box; by default it is closed.</summary>
        public Action<Form> OnDialog = dialog => dialog.Close();
        private readonly string oldFolder = Environment.CurrentDirectory;
        private readonly CultureInfo oldCulture = Thread.CurrentThread.CurrentUICulture;
        private readonly System.Windows.Forms.Timer watcher = new System.Windows.Forms.Timer { Interval = 50 };

        public App(Action<JObject> editConfig = null)
        {
            Folder = Path.Combine(Path.GetTempPath(), "client-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            JObject config = JObject.Parse(File.ReadAllText(Path.Combine(Path.GetDirectoryName(typeof(App).Assembly.Location), "config.json")));
            editConfig?.Invoke(config);
            File.WriteAllText(Path.Combine(Folder, "config.json"), config.ToString());
            Environment.CurrentDirectory = Folder;
            watcher.Tick += (sender, e) => CloseDialogs();
            watcher.Start();
            Form = new Frmmain();
            Form.Show();
            Pump(200);
        }

        public JObject Config => JObject.Parse(File.ReadAllText(Path.Combine(Folder, "config.json")));

        public T Get<T>(string name) where T : Control => (T)Form.Controls.Find(name, true).Single();

        public void Click(string name)
        {
            Get<Button>(name).PerformClick();
            Pump(50);
        }

        /// <summary>Clicks a menu item of the main menu, at any depth.</summary>
        public void Menu(string name)
        {
            Func<ToolStripItemCollection, ToolStripMenuItem> find = null;
            find = items => items.OfType<ToolStripMenuItem>().Select(item => item.Name == name ? item : find(item.DropDownItems)).FirstOrDefault(item => item != null);
            find(Form.MainMenuStrip.Items).PerformClick();
            Pump(50);
        }

        public void SetText(string name, string text) => Get<Control>(name).Text = text;

        public string Cell(string grid, int row, int column) => Convert.ToString(Get<DataGridView>(grid).Rows[row].Cells[column].Value);

        public List<string> Log => Get<ListBox>("listBox1").Items.Cast<object>().Select(item => item.ToString()).ToList();

        /// <summary>Raises a protected event method, as a mouse click on the control would.</summary>
        public void Raise(Control control, string method, EventArgs args)
        {
            control.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { args.GetType() }, null).Invoke(control, new object[] { args });
            Pump(50);
        }

        /// <summary>A mouse click on a DO switch: Click toggles it, then MouseClick sends the write.</summary>
        public void Switch(string name)
        {
            CheckBox box = Get<CheckBox>(name);
            Raise(box, "OnClick", EventArgs.Empty);
            Raise(box, "OnMouseClick", new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
        }

        /// <summary>Types the device's port into the port box and opens it.</summary>
        public void Open(Device device)
        {
            SetText("cbxPortNum", device.Link);
            Click("btnopen");
        }

        public void Pump(int milliseconds)
        {
            Stopwatch clock = Stopwatch.StartNew();
            do
            {
                Application.DoEvents();
                Thread.Sleep(5);
            } while (clock.ElapsedMilliseconds < milliseconds);
        }

        /// <summary>Pumps messages until the condition holds, for at most ten seconds.</summary>
        public bool WaitFor(Func<bool> condition)
        {
            Stopwatch clock = Stopwatch.StartNew();
            while (!condition())
            {
                if (clock.ElapsedMilliseconds > 10000)
                    return false;
                Pump(20);
            }
            return true;
        }

        private void CloseDialogs()
        {
            foreach (Form open in Application.OpenForms.Cast<Form>().ToList())
            {
                if (open == Form || !open.Visible)
                    continue;
                FieldInfo text = open.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
                if (text != null)
                {
                    Messages.Add((string)text.GetValue(open));
                    open.Close();
                }
                else
                {
                    OnDialog(open);
                }
            }
        }

        public void Dispose()
        {
            watcher.Stop();
            if (!Form.IsDisposed)
                Form.Close();
            Form.Dispose();
            Pump(50);
            Environment.CurrentDirectory = oldFolder;
            Thread.CurrentThread.CurrentUICulture = oldCulture;
            Directory.Delete(Folder, true);
        }
    }

    /// <summary>The device stand-in (stubs/device.py) on a pseudo-terminal of its own.</summary>
    public sealed class Device : IDisposable
    {
        public readonly string Link = "/tmp/ttyClientTest-" + Guid.NewGuid().ToString("N").Substring(0, 8);
        private readonly Process process;
        private readonly List<string> lines = new List<string>();

        public Device(params string[] options)
        {
            string script = Path.GetDirectoryName(typeof(Device).Assembly.Location);
            while (!File.Exists(Path.Combine(script, "stubs", "device.py")))
                script = Path.GetDirectoryName(script);
            ProcessStartInfo start = new ProcessStartInfo("python3", "-u " + Path.Combine(script, "stubs", "device.py") + " " + Link + " " + string.Join(" ", options))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            };
            process = Process.Start(start);
            process.OutputDataReceived += (sender, e) => { lock (lines) { if (e.Data != null) lines.Add(e.Data); } };
            process.BeginOutputReadLine();
            Stopwatch clock = Stopwatch.StartNew();
            while (!Lines.Any(line => line.StartsWith("READY")) && clock.ElapsedMilliseconds < 5000)
                Thread.Sleep(10);
        }

        public List<string> Lines
        {
            get { lock (lines) { return lines.ToList(); } }
        }

        /// <summary>The reply the device printed right after the request that starts with the given bytes.</summary>
        public string ReplyTo(string request)
        {
            List<string> all = Lines;
            int index = all.FindLastIndex(line => line.StartsWith("REQ " + request));
            return index >= 0 && index + 1 < all.Count && all[index + 1].StartsWith("RSP ") ? all[index + 1].Substring(4) : null;
        }

        /// <summary>The last request the device printed that starts with the given bytes.</summary>
        public string Request(string start) => Lines.LastOrDefault(line => line.StartsWith("REQ " + start))?.Substring(4);

        public void Dispose()
        {
            if (!process.HasExited)
                process.Kill();
            process.WaitForExit(2000);
            File.Delete(Link);
        }
    }
}
