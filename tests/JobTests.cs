/*
 * Drives the real Naytto window through xUnit facts. Each test gets its own temporary folder as
 * the current directory and writes extime.ini and the log there. It may start ExTime processes,
 * then shows the form with standard input replaced by a Feed. Fed lines reach the form through the
 * TimyUsb reader thread, and the tests pump the message loop until the list box or the
 * POSTMESSAGE_LOG file shows the result. Private fields and handlers of Naytto are reached by name
 * through reflection, and Dispose clears what one test leaves behind.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace AlgeTimyUsb.Timy2ExTime.Tests
{
    // The device's lines, fed one by one to the device stand-in, which reads standard input.
    class Feed : TextReader
    {
        /// <summary>
        /// Lines wait in a blocking queue, so ReadLine on the reader thread blocks until the test
        /// adds one, as a silent device would.
        /// </summary>
        readonly BlockingCollection<string> lines = new BlockingCollection<string>();

        /// <summary>
        /// Counted at the start of each ReadLine, before it blocks, so a rise after a line is added
        /// means the reader took that line and came back for the next.
        /// </summary>
        public int Reads;

        public void Line(string line) => lines.Add(line);

        /// <summary>
        /// Once adding is complete and the queue is empty, ReadLine returns null, which ends the
        /// TimyUsb read loop and disconnects the device.
        /// </summary>
        public void End() => lines.CompleteAdding();

        public override string ReadLine()
        {
            Interlocked.Increment(ref Reads);
            // Take throws InvalidOperationException when adding is complete and nothing is left;
            // that becomes null, the end-of-stream value of ReadLine.
            try { return lines.Take(); }
            catch (InvalidOperationException) { return null; }
        }
    }

    // Each test starts the real main window in a folder of its own, as Program does, with the
    // device's lines fed through standard input and the posted messages read from POSTMESSAGE_LOG.
    public class JobTests : IDisposable
    {
        /// <summary>
        /// Worked: 12:34:56,785 is 12·3600000 + 34·60000 + 56000 + 785 = 45296785 ms, the lParam
        /// expected for StartLine; Line1's ",12" gives 120 ms, so 45297120.
        /// </summary>
        const string StartLine = "00012 C0  12:34:56,785 00";
        const string Line1 = "00013 C1  12:34:57,12  00";

        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets a fresh folder.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "timy2extime-" + Guid.NewGuid().ToString("N"));
        readonly List<Process> exTimes = new List<Process>();
        Feed feed;
        Naytto form;

        public JobTests()
        {
            Directory.CreateDirectory(dir);
            // The relative names used below ("extime.ini", "Timy2ExTime.log", "posted") all
            // resolve inside this folder.
            Directory.SetCurrentDirectory(dir);
            Environment.SetEnvironmentVariable("POSTMESSAGE_LOG", Path.Combine(dir, "posted"));
        }

        public void Dispose()
        {
            // Only ExTime processes started by this test are killed, and each is waited for so the
            // next test's count by name starts from zero.
            exTimes.Where(p => !p.HasExited).ToList().ForEach(p => { p.Kill(); p.WaitForExit(); });
            form?.Close();
            feed?.End();
            // This field is static and would outlive the form, so it is cleared to keep one test's
            // connection out of the next.
            typeof(Naytto).GetField("ExTime_ohjelma", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }

        /// <summary>
        /// A wrong field name makes GetField return null and this call throw.
        /// </summary>
        T Get<T>(string name) => (T)typeof(Naytto).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);

        ListBox Lista => Get<ListBox>("Lista");

        string[] Items => Lista.Items.Cast<object>().Select(item => item.ToString()).ToArray();

        /// <summary>
        /// Each posted message is one line of the file; no file means nothing has been posted yet.
        /// </summary>
        string[] Posted() => File.Exists("posted") ? File.ReadAllLines("posted") : new string[0];

        /// <summary>
        /// Pumps the message queue every 10 ms so handlers queued for this thread, such as the
        /// BeginInvoke that starts the reader, can run; after 5 s the final assert turns a timeout
        /// into a failure.
        /// </summary>
        static void Until(Func<bool> done)
        {
            for (var clock = Stopwatch.StartNew(); !done() && clock.ElapsedMilliseconds < 5000; Thread.Sleep(10))
                Application.DoEvents();
            Assert.True(done());
        }

        void StartExTime(int count)
        {
            for (int i = 0; i < count; i++)
                exTimes.Add(Process.Start(new ProcessStartInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ExTime")) { UseShellExecute = false }));
            // Counts every process named ExTime on the machine, so it waits until exactly count
            // run in total.
            Until(() => Process.GetProcessesByName("ExTime").Length == count);
        }

        void Open(string ini = "", bool exTime = true)
        {
            // The ini always starts with its section line; the ini argument adds keys, each ending
            // in CRLF.
            File.WriteAllText("extime.ini", "[Timy2ExTime]\r\n" + ini);
            // Creates an empty log if none exists, without truncating one the test has written.
            File.AppendAllText("Timy2ExTime.log", "");
            if (exTime && exTimes.Count == 0)
                StartExTime(1);
            ShowForm();
        }

        void ShowForm()
        {
            // Set before the form is made, because TimyUsb takes Console.In when its reader thread
            // starts.
            Console.SetIn(feed = new Feed());
            form = new Naytto();
            form.Show();
            // Once this item is listed, the reader is running and fed lines will be read.
            Until(() => Items.Contains("Device 1 / 1 connected"));
        }

        void Click(string name) => Get<Button>(name).PerformClick();

        /// <summary>
        /// Waits for one new post per line of at least 20 characters; for six lines with one 17
        /// characters long, it waits for five. Lines that should post nothing must go through
        /// feed.Line, or this wait times out.
        /// </summary>
        void Feed(params string[] lines)
        {
            int posted = Posted().Length;
            Array.ForEach(lines, feed.Line);
            Until(() => Posted().Length == posted + lines.Count(line => line.Length >= 20));
        }

        // Answers the next dialog that the program opens, from within the dialog's own loop.
        void Answer(Action<Form> answer)
        {
            // A Forms timer ticks on the UI thread even inside a modal dialog's loop, so it
            // reaches the dialog while the call that opened it is still blocked; set it up before
            // that call.
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != form);
                if (dialog == null)
                    return;
                // Stopped first so no dialog is answered twice.
                timer.Stop();
                answer(dialog);
            };
            timer.Start();
        }

        [Fact]
        public void Start_ReadsIniStartsTheDeviceAndConnects()
        {
            // ChannelMap 9876543210 has '7' at index 2, so the line's channel 2 is posted as 0x37
            // in wParam's high word, with lParam 45296785.
            Open("Position=8\r\nChannelMap=9876543210\r\n");

            Assert.Equal("Timy2ExTime, v 11.1", form.Text);
            Assert.False(Get<Button>("btnStart").Enabled);
            Assert.True(Get<Button>("btnStop").Enabled);
            Assert.False(Get<CheckBox>("Loki").Checked);
            Assert.Equal(new[] { "Haetaan ExTimeä...", "löytyi. Testisanoma on lähetetty" }, Items.Skip(Items.Length - 2));
            Feed("00013 C 2 12:34:56,785 00");
            Assert.EndsWith("wParam=0x00370000 lParam=45296785", Posted().Last());
        }

        [Fact]
        public void Connect_PostsTheClockAndLoadsTheLog_NoneOrSeveralAreListed()
        {
            Open(exTime: false);
            Assert.Equal("Ei löytynyt. Käynnistää ExTime ja hae yhteys", Items.Last());
            Assert.Matches(@"^\d+\.\d+\.\d+\.\d+$", Get<TextBox>("txtIpAddress").Text);

            // With two ExTime processes running, connecting lists that several were found and
            // posts nothing; the single post checked later proves it.
            StartExTime(2);
            Click("ExTimeyhteys");
            Assert.Equal("löytyi useita. Sulje tarpeettomat", Items[Items.Length - 2]);

            exTimes[1].Kill();
            Until(() => Process.GetProcessesByName("ExTime").Length == 1);
            // On connect this log is listed on top in file order.
            File.WriteAllLines("Timy2ExTime.log", new[] { StartLine, Line1 });
            Click("ExTimeyhteys");
            // The connect message carries channel '0' and lParam the time of day in milliseconds,
            // checked to lie within 2 s before now.
            double now = DateTime.Now.TimeOfDay.TotalMilliseconds;
            string posted = Posted().Single();
            Assert.Contains("wParam=0x00300000", posted);
            Assert.InRange(now - long.Parse(posted.Split('=').Last()), 0, 2000);
            Assert.Equal("löytyi. Testisanoma on lähetetty", Items.Last());
            Assert.Equal(new[] { StartLine, Line1 }, Items.Take(2));
            Assert.False(Get<Button>("ExTimeyhteys").Enabled);
            Assert.True(Get<Button>("DisconnectExTime").Enabled);
        }

        [Fact]
        public void Disconnect_StopsPosting()
        {
            Open();
            Click("DisconnectExTime");
            Assert.Equal("Yhteys katkaistu.", Items.Last());
            Assert.True(Get<Button>("ExTimeyhteys").Enabled);
            Assert.False(Get<Button>("DisconnectExTime").Enabled);

            // With logging on, the line is still listed after disconnect, but only the connect
            // message from Open is in the posted file.
            Get<CheckBox>("Loki").Checked = true;
            feed.Line(StartLine);
            Until(() => Items[0] == StartLine);
            Assert.Single(Posted());
        }

        [Fact]
        public void ForwardLines_PostsChannelAndTimeAndListsWithLog()
        {
            Open();
            Get<CheckBox>("Loki").Checked = true;
            // Lines are listed newest first; "PROG: Sprint" is under 20 characters, so it is
            // listed and adds an "Active program" item but is not posted.
            Feed(Line1, "PROG: Sprint");
            Until(() => Items[0] == "Active program: 'Sprint'");
            Assert.Equal(new[] { "PROG: Sprint", Line1 }, Items.Skip(1).Take(2));

            // Unchecked, StartLine is still posted but not listed, so the top item stays.
            Get<CheckBox>("Loki").Checked = false;
            Feed(StartLine);
            Assert.Equal("Active program: 'Sprint'", Items[0]);
            // Skip(1) drops the connect message; channels 1 and 0 appear as 0x31 and 0x30.
            Assert.Equal(new[] { "wParam=0x00310000 lParam=45297120", "wParam=0x00300000 lParam=45296785" },
                Posted().Skip(1).Select(line => line.Substring(line.IndexOf("wParam"))));
        }

        [Fact]
        public void ForwardLines_ChannelMapAndClockRules()
        {
            // Map 5432: channel 1 picks index 1, '4', posted as 0x34.
            Open("ChannelMap=5432\r\n");
            bool warned = false;
            // The warning for channel 7 opens a box, and closing it lets the feed go on.
            Answer(box => { warned = true; box.Close(); });

            Feed("00013 C1  12:34:56,785 00",   // channel 1 maps to '4'; the digit after hundredths adds 5 ms
                 "00013-C1  12:34:56,78  00",   // no space at 5: time 0
                 "00013 C1  12.34:56,78  00",   // no ':' at 12: time 0
                 "00013 C1  12:34:5",           // under 20 characters: not posted
                 "00013 C1  12:34:56,78",       // under 22 characters: time 0
                 "00013 C7  12:34:56,78x 00");  // channel 7 is outside the map: warned, posted as '7'

            Assert.True(warned);
            // Five posts for six lines, the 17-character one posting nothing; "78x" gives 780 ms,
            // so 45296780 with channel 7 kept as 0x37.
            Assert.Equal(new[] { "0x00340000 lParam=45296785", "0x00340000 lParam=0", "0x00340000 lParam=0", "0x00340000 lParam=0", "0x00370000 lParam=45296780" },
                Posted().Skip(1).Select(line => line.Substring(line.IndexOf("0x", line.IndexOf("wParam")))));
        }

        [Fact]
        public void Heartbeat_ShowsTheDeviceTimeWhenChecked()
        {
            Open(exTime: false);
            // TimyUsb beats once a second while started, with the time of day in whole seconds,
            // and the test waits for it as hh:mm:ss.
            Get<CheckBox>("chkHeartbeat").Checked = true;
            Until(() => System.Text.RegularExpressions.Regex.IsMatch(Get<TextBox>("juokseva").Text, @"^\d\d:\d\d:\d\d$"));
        }

        [Fact]
        public void DeviceEvents_AreListed()
        {
            Open(exTime: false);
            // Ending the feed stops the read loop, which raises disconnect then detach; newest
            // first, the four device items read attach, connect, disconnect, detach backwards,
            // with a count of 0 and a trailing space on the disconnect.
            feed.End();
            Until(() => Items[0] == "Device detached");
            Assert.Equal(new[] { "Device detached", "Device 1 / 0 disconnected ", "Device 1 / 1 connected", "Device attached" }, Items.Take(4));
        }

        [Fact]
        public void StopAndStart_DropAndResumeLines()
        {
            Open();
            // After Stop, TimyUsb still reads lines but drops them.
            Click("btnStop");
            Assert.True(Get<Button>("btnStart").Enabled);
            Assert.False(Get<Button>("btnStop").Enabled);
            int reads = feed.Reads;
            feed.Line(StartLine);
            // A rise in Reads shows the line was read and dropped, not held back.
            Until(() => feed.Reads > reads);

            Click("btnStart");
            Assert.False(Get<Button>("btnStart").Enabled);
            Assert.True(Get<Button>("btnStop").Enabled);
            Feed(Line1);
            // Only the connect message and Line1 are posted; StartLine, fed while stopped, never
            // is.
            Assert.Equal(2, Posted().Length);
            Assert.Contains("wParam=0x00310000", Posted()[1]);
        }

        [Fact]
        public void StartLines_ArePaintedGreen_SelectedBlue()
        {
            Open(exTime: false);
            // Three lines: a full channel 0 line, a channel 1 line, and a channel 0 line too short
            // to hold a full time.
            Lista.Items.Clear();
            Lista.Items.AddRange(new object[] { StartLine, Line1, "00012 C0  12:34" });

            Color Painted(int index, DrawItemState state)
            {
                // Calls the private DrawItem handler on an off-screen bitmap one item high and
                // reads a pixel at its right edge as the background colour.
                using (var bitmap = new Bitmap(Lista.Width, Lista.ItemHeight))
                using (var graphics = Graphics.FromImage(bitmap))
                {
                    var args = new DrawItemEventArgs(graphics, Lista.Font, new Rectangle(Point.Empty, bitmap.Size), index, state);
                    typeof(Naytto).GetMethod("Lista_DrawItem", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { Lista, args });
                    return bitmap.GetPixel(bitmap.Width - 1, 1);
                }
            }

            Assert.Equal(Color.LightGreen.ToArgb(), Painted(0, DrawItemState.None).ToArgb());
            Assert.Equal(Color.White.ToArgb(), Painted(1, DrawItemState.None).ToArgb());
            Assert.Equal(Color.White.ToArgb(), Painted(2, DrawItemState.None).ToArgb());
            Assert.Equal(Color.LightBlue.ToArgb(), Painted(0, DrawItemState.Selected).ToArgb());
        }

        [Fact]
        public void ListMenu_ClearsSavesResendsRemovesAndSetsTheDeviceTime()
        {
            Open();
            void Menu(string name) => Get<ToolStripMenuItem>(name).PerformClick();
            Menu("tyhjaaListaToolStripMenuItem");
            Assert.Empty(Items);

            // StartLine then Line1 are fed and listed newest first, so the list holds Line1 above
            // StartLine.
            Get<CheckBox>("Loki").Checked = true;
            Feed(StartLine, Line1);
            Until(() => Items.Length == 2);
            string saved = Path.Combine(dir, "saved.log");
            // Types the path into the editable file-name box and clicks Save; the file keeps the
            // list's order, newest first.
            Answer(dialog =>
            {
                dialog.Controls.OfType<ComboBox>().First(box => box.DropDownStyle == ComboBoxStyle.DropDown).Text = saved;
                dialog.Controls.OfType<Button>().First(button => button.Text == "Save").PerformClick();
            });
            Menu("kirjoitaLokiinToolStripMenuItem");
            Assert.Equal(new[] { Line1, StartLine }, File.ReadAllLines(saved));

            // Sending the selected item posts StartLine (45296785); resending all posts top to
            // bottom, Line1 then StartLine, after the three earlier posts that Skip(3) drops.
            Lista.SelectedIndex = 1;
            Menu("lahetäValittuExTimelleToolStripMenuItem");
            Menu("lähetäKaikkiUudelleenToolStripMenuItem");
            Assert.Equal(new[] { "lParam=45296785", "lParam=45297120", "lParam=45296785" },
                Posted().Skip(3).Select(line => line.Substring(line.IndexOf("lParam"))));

            Menu("poistaValittuToolStripMenuItem");
            Assert.Equal(new[] { Line1 }, Items);

            // A line that arrives while a resend's warning box is open is listed, and the resend goes on.
            Lista.Items.Insert(0, "00015 CX  12:34:59,00  00");
            // The resend warns about the inserted line's channel before posting it; StartLine
            // arrives meanwhile and is posted first, then 12:34:59,00 as 45299000 and Line1 as
            // 45297120.
            Answer(box => { feed.Line(StartLine); Until(() => Items.Length == 3); box.Close(); });
            Menu("lähetäKaikkiUudelleenToolStripMenuItem");
            Assert.Equal(new[] { "lParam=45296785", "lParam=45299000", "lParam=45297120" },
                Posted().Skip(6).Select(line => line.Substring(line.IndexOf("lParam"))));
            // Removes StartLine and the inserted line, leaving Line1.
            Lista.Items.RemoveAt(0);
            Lista.Items.RemoveAt(0);

            var output = new StringWriter();
            // TimyUsb writes commands to standard output, so capturing it shows SYNA with the time
            // to milliseconds and a trailing 0.
            Console.SetOut(output);
            Menu("asetaTimynAikaToolStripMenuItem");
            Assert.Matches(@"^SYNA\d\d:\d\d:\d\d,\d{3}0\r?\n$", output.ToString());

            // The saved log, Line1 then StartLine, replaces the log, and reconnecting lists it
            // above the remaining Line1.
            File.Copy(saved, "Timy2ExTime.log", true);
            Click("DisconnectExTime");
            Click("ExTimeyhteys");
            Assert.Equal(new[] { Line1, StartLine, Line1 }, Items.Take(3));
        }

        [Fact]
        public void LogSetting_IsKeptInTheIni()
        {
            Open("Position=7\r\n", exTime: false);
            Get<CheckBox>("Loki").Checked = true;
            // Closing the form writes the Loki setting into the ini as Logging.
            form.Close();
            Assert.Contains("Logging=1", File.ReadAllLines("extime.ini"));

            ShowForm();
            Assert.True(Get<CheckBox>("Loki").Checked);
            Get<CheckBox>("Loki").Checked = false;
            form.Close();
            // Only the section, the key the test wrote and one Logging line remain, so other keys
            // are kept and Logging is updated in place.
            Assert.Equal(new[] { "[Timy2ExTime]", "Position=7", "Logging=0" }, File.ReadAllLines("extime.ini"));
        }
    }
}
