/*
 * Timing lines from an Alge Timy USB device arrive as TimyUsb events, are parsed for a channel
 * digit and a time of day, and are posted as window messages to a running ExTime process.
 * Naytto_Load reads Position, Logging and ChannelMap from extime.ini in the current directory,
 * starts the device, and then triggers the connect button so that ExTime is looked up at startup.
 * Events raised off the UI thread are first marshalled onto it, and only then do they touch the
 * list box, which shows the newest line at the top. Context-menu handlers resend, delete, save or
 * reload list lines, and can also set the Timy clock from the PC clock.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;

using System.Net;
using System.Net.Sockets;
using System.IO;
using System.Runtime.InteropServices;
using System.Diagnostics;

namespace AlgeTimyUsb.Timy2ExTime
{
    public partial class Naytto : Form
    {
        /// <summary>
        /// Static, so it is shared by every Naytto instance; while it is null, Laheta_rivi parses a
        /// line but posts nothing.
        /// </summary>
        static Process ExTime_ohjelma = null;

        /// <summary>
        /// Only 1 counts as on; any other number read from the ini leaves the Log box unchecked.
        /// </summary>
        int Logging = 0;
        char[] Kanavat;  // Tähän luetaan ekstraistä mapping 10 merkkiä

        /// <summary>
        /// Zero-based index, in a received line, of the channel digit. Laheta_rivi uses it to
        /// choose the channel and onko_lahto uses it to colour rows; the value is read from the ini
        /// key Position, which defaults to 7.
        /// </summary>
        int Position = 7;

        [DllImport("user32.dll", EntryPoint = "PostMessageA", SetLastError = true)]
        static extern bool PostMessage(IntPtr hWnd, uint Msg, uint wParam, uint lParam);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        static extern uint GetPrivateProfileString(string lohko, string label, string oletus, System.Text.StringBuilder tulos, uint pituus, string tiedosto);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        static extern uint WritePrivateProfileString(string lohko, string label, string uusi_oletus, string tiedosto);


        // Alge TimyUsb object            
        Alge.TimyUsb timyUsb;

        public Naytto()
        {
            InitializeComponent();
        }

        private void Naytto_Load(object sender, EventArgs e)
        {
            // Initialize TimyUsb
            timyUsb = new Alge.TimyUsb(this);

            // Start data reading
            timyUsb.Start();
            btnStart.Enabled = false;
            btnStop.Enabled = true;

            // Subscribe events
            timyUsb.DeviceConnected += timyUsb_DeviceConnected;
            timyUsb.DeviceDisconnected += timyUsb_DeviceDisconnected;
            timyUsb.LineReceived += timyUsb_LineReceived;
            timyUsb.PnPDeviceAttached += timyUsb_PnPDeviceAttached;
            timyUsb.PnPDeviceDetached += timyUsb_PnPDeviceDetached;
            timyUsb.HeartbeatReceived += timyUsb_HeartbeatReceived;

            // 260 characters is the buffer size passed to every GetPrivateProfileString call
            // below; a longer ini value is cut to fit it.
            System.Text.StringBuilder returnString = new System.Text.StringBuilder(260);
            string asetuksiaTiedosto = Directory.GetCurrentDirectory() + "\\extime.ini";

            GetPrivateProfileString("Timy2ExTime", "Position", "7", returnString, (uint)returnString.Capacity, asetuksiaTiedosto);
            // Int32.Parse throws if the ini holds a non-numeric Position, and Load then stops
            // before the connect attempt.
            Position = Int32.Parse(returnString.ToString());

            GetPrivateProfileString("Timy2ExTime", "Logging", "0", returnString, (uint)returnString.Capacity, asetuksiaTiedosto);
            Logging = Int32.Parse(returnString.ToString());
            Loki.Checked = Logging == 1;

            // The index into this map is the digit found in the line, and the character at that
            // index is what gets sent. With the default "0123456789" a '3' maps to '3'. Because
            // Laheta_rivi checks the index against the map length, a map shorter than ten
            // characters rejects the higher digits.
            GetPrivateProfileString("Timy2ExTime", "ChannelMap", "0123456789", returnString, (uint)returnString.Capacity, asetuksiaTiedosto);
            Kanavat = returnString.ToString().ToCharArray();

            // Runs Connect2ExTime as if the user had clicked it, so ExTime is searched for as soon
            // as the form loads.
            ExTimeyhteys.PerformClick();
        }

        private void timyUsb_HeartbeatReceived(object sender, Alge.HeartbeatReceivedEventArgs e)
        {
            if (this.InvokeRequired)
            {
                // Re-queues the same handler on the UI thread without blocking the device thread;
                // the call that follows then sees InvokeRequired false.
                this.BeginInvoke(new Action<object, Alge.HeartbeatReceivedEventArgs>(this.timyUsb_HeartbeatReceived), new object[] { sender, e });
                return;
            }

            if (chkHeartbeat.Checked)
            {
                // The heartbeat time is shown only while the Heartbeat box is checked; otherwise
                // it is dropped.
                juokseva.Text = e.Time.ToString();
            }
        }

        private void timyUsb_PnPDeviceDetached(object sender, EventArgs e)
        {
            AddLogLine("Device detached");
        }

        private void timyUsb_PnPDeviceAttached(object sender, EventArgs e)
        {
            AddLogLine("Device attached");
        }

        private void timyUsb_LineReceived(object sender, Alge.DataReceivedEventArgs e)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action<object, Alge.DataReceivedEventArgs>(this.timyUsb_LineReceived), new object[] { sender, e });
                return;
            }


            // Each received line is forwarded to ExTime before it is displayed, and this happens
            // whether or not Log is checked.
            Laheta_rivi(e.Data);

            if (Loki.Checked)
            {
                // Insert at index 0 keeps the newest line at the top, which vie_lokiin and
                // LahetaKaikki rely on for their order.
                Lista.Items.Insert(0, e.Data);
            }
            if (e.Data.StartsWith("PROG: "))
            {
                // lukuohjelma vastauksen käsittely
                ProcessProgramResponse(e.Data);
            }
        }

        private void ProcessProgramResponse(string line)
        {
            // Format: "PROG: <ohjelman nimi>"
            string program = line.Substring(6);
            // Substring(6) strips the six characters of "PROG: ", so "PROG: XYZ" is logged as
            // 'XYZ'.
            AddLogLine($"Active program: '{program}'");
        }

        private void timyUsb_DeviceDisconnected(object sender, Alge.DeviceChangedEventArgs e)
        {
            AddLogLine("Device " + e.Device.Id + " / " + timyUsb.ConnectedDevicesCount + " disconnected ");
        }

        private void timyUsb_DeviceConnected(object sender, Alge.DeviceChangedEventArgs e)
        {
            AddLogLine("Device " + e.Device.Id + " / " + timyUsb.ConnectedDevicesCount + " connected");
        }

        private void AddLogLine(string str)
        {
            if (this.InvokeRequired)
            {
                // Unlike the data handlers, this uses a blocking Invoke, so the calling thread
                // waits until the line is in the list.
                this.Invoke(new Action(delegate ()
                {
                    AddLogLine(str);
                }));

                return;
            }

            Lista.Items.Insert(0, str);
        }

        // Form closing
        private void Naytto_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Unsubscribe events
            timyUsb.DeviceConnected -= timyUsb_DeviceConnected;
            timyUsb.DeviceDisconnected -= timyUsb_DeviceDisconnected;
            timyUsb.LineReceived -= timyUsb_LineReceived;
            timyUsb.PnPDeviceAttached -= timyUsb_PnPDeviceAttached;
            timyUsb.PnPDeviceDetached -= timyUsb_PnPDeviceDetached;
            timyUsb.HeartbeatReceived -= timyUsb_HeartbeatReceived;



            // Only Logging is written back on close; Position and ChannelMap are never written and
            // stay as edited in the ini.
            string asetuksiaTiedosto = Directory.GetCurrentDirectory() + "\\extime.ini";
            if (Loki.Checked)
            {
                WritePrivateProfileString("Timy2ExTime", "Logging", "1", asetuksiaTiedosto);
            }
            else
            {
                WritePrivateProfileString("Timy2ExTime", "Logging", "0", asetuksiaTiedosto);
            }
        }


        private void Send(string command)
        {
            // A carriage return is appended to every command, so callers pass the bare command
            // text.
            timyUsb.Send(command + '\r');
        }

        // Käynnistä signaalinkeruu
        private void btnStart_Click(object sender, EventArgs e)
        {
            timyUsb.Start();
            btnStart.Enabled = false;
            btnStop.Enabled = true;
        }

        // Pysäytä data laskenta
        private void btnStop_Click(object sender, EventArgs e)
        {
            timyUsb.Stop();
            btnStart.Enabled = true;
            btnStop.Enabled = false;
        }

        private void Lista_DrawItem(object sender, DrawItemEventArgs e)
        {
            // Jos ei ole mitään piirrettävää, palataan
            if (e.Index < 0)
                return;

            Brush myBrushBg = Brushes.White;
            string rivi = Lista.Items[e.Index].ToString();

            // Selection colour takes priority, so a selected line with channel 0 is light blue,
            // not green.
            if ((e.State & DrawItemState.Selected) == DrawItemState.Selected)
            {
                myBrushBg = Brushes.LightBlue;
            }
            else if (onko_lahto(rivi))
            {
                myBrushBg = Brushes.LightGreen;
            }

            using (Brush myBrushFg = new SolidBrush(Color.Black))
            {
                // The list uses OwnerDrawFixed, so this handler alone paints each row: background,
                // then text at the row's top-left in black.
                e.DrawBackground();
                e.Graphics.FillRectangle(myBrushBg, e.Bounds);

                e.Graphics.DrawString(rivi, e.Font, myBrushFg, new PointF(e.Bounds.Location.X, e.Bounds.Location.Y));
            }

            e.DrawFocusRectangle();
        }

        public void kelloaika_ExTimelle()
        {
            int aika;
            DateTime nyt = DateTime.Now;
            DateTime tanaan = DateTime.Today;

            System.UInt32 WM_TIMY_TIME = 0x807B;

            try
            {
                // Both values are local DateTime values. The difference of their ToBinary values,
                // divided by 10000 ticks per millisecond, is taken as the milliseconds since
                // midnight.
                aika = (int)((nyt.ToBinary() - tanaan.ToBinary()) / 10000);

                // The channel character '0' goes in the high word of wParam and the time in
                // lParam, the same layout Laheta_rivi uses for real timing lines. If no ExTime
                // process is set, the exception is shown in a message box.
                PostMessage(ExTime_ohjelma.MainWindowHandle, WM_TIMY_TIME, '0' << 16, (uint)aika);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Exception:");
            }

        }
        private void Connect2ExTime(object sender, EventArgs e)
        {
            // The first IPv4 address of this host is shown in txtIpAddress.
            foreach (IPAddress ipAddress in Dns.GetHostAddresses(Dns.GetHostName()))
            {
                if (ipAddress.AddressFamily == AddressFamily.InterNetwork)
                {
                    txtIpAddress.Text = ipAddress.ToString();
                    break;
                }
            }

            if (ExTime_ohjelma == null)
            {
                // These status lines are appended at the bottom with Add, unlike log and data
                // lines, which go to the top.
                Lista.Items.Add("Haetaan ExTimeä...");
                Process[] exTime = Process.GetProcessesByName("ExTime");
                // Exactly one ExTime process must match; with none or several, no connection is
                // stored. With several, both the warning and the not-found line are added to the
                // list.
                if (exTime.Count() == 1)
                {
                    ExTime_ohjelma = exTime[0];
                    kelloaika_ExTimelle();
                    Lista.Items.Add("löytyi. Testisanoma on lähetetty");
                    ExTimeyhteys.Enabled = false;
                    DisconnectExTime.Enabled = true;

                    // Lue mahdollisesti aiemmin tallettanut loki
                    hae_loki();
                }
                else if (exTime.Count() > 1)
                {
                    Lista.Items.Add("löytyi useita. Sulje tarpeettomat");
                }
            }
            if (ExTime_ohjelma == null)
            {
                Lista.Items.Add("Ei löytynyt. Käynnistää ExTime ja hae yhteys");
            }
        }

        public int vie_lokiin()
        {
            using (SaveFileDialog saveFileDialog1 = new SaveFileDialog())
            {

                saveFileDialog1.InitialDirectory = Directory.GetCurrentDirectory();
                saveFileDialog1.Filter = "Logs (*.log)|*.log|All files (*.*)|*.*";
                // Index 2 selects the second filter, "All files".
                saveFileDialog1.FilterIndex = 2;
                saveFileDialog1.RestoreDirectory = false;
                if (saveFileDialog1.ShowDialog() == DialogResult.OK)
                {
                    int rows = 0;

                    using (FileStream fs = File.Create(saveFileDialog1.FileName))
                    using (TextWriter tw = new StreamWriter(fs))
                    {
                        // Items are written top-down, so the file is newest-first. hae_loki
                        // reads it back in the same order.
                        foreach (string item in Lista.Items)
                        {
                            tw.WriteLine(item);
                            ++rows;
                        }
                    }
                    // Returns the number of lines written; a cancelled dialog returns 0.
                    return rows;
                }
            }
            return 0;
        }

        private void DisConnect2ExTime(object sender, EventArgs e)
        {
            if (ExTime_ohjelma != null)
            {
                // Clearing the static reference is the whole disconnect: nothing is sent to
                // ExTime, and later lines just stop being posted.
                ExTime_ohjelma = null;
                Lista.Items.Add("Yhteys katkaistu.");
                DisconnectExTime.Enabled = false;
                ExTimeyhteys.Enabled = true;
            }
        }

        public void Aseta_aika()
        {
            string komento;
            DateTime nyt = DateTime.Now;

            // Example: at 12:05:09.042 this builds "SYNA12:05:09,0420", with the milliseconds
            // padded to three digits and a literal 0 appended.
            komento = String.Format("SYNA{0,2:00}:{1,2:00}:{2,2:00},{3,3:000}0", nyt.Hour, nyt.Minute, nyt.Second, nyt.Millisecond);

            Send(komento);
        }

        static long TimyAika(char[] buff)
        {
            long value = 0;
            long value2 = 0;
            long value3 = 0;

            // Fixed-column layout: hours at 10-11, ':' at 12, minutes at 13-14, seconds at 16-17,
            // hundredths at 19-20 and an optional thousandths digit at 21. A line shorter than 22
            // characters, or with no space at 5 or no ':' at 12, yields 0.
            if (buff.Length >= 22 && buff[5] == ' ')
            {
                if (buff[12] == ':')
                {

                    // Tunnit
                    value = (((buff[10] - '0') * 10) + (buff[11] - '0'));
                    value = value * 60;

                    // Minuutit
                    value2 = (((buff[13] - '0') * 10) + (buff[14] - '0'));
                    value2 = (value + value2) * 60;

                    // Sekunnit
                    value3 = (((buff[16] - '0') * 10) + (buff[17] - '0'));
                    // Example "12:34:56": ((12*60+34)*60+56)*1000 = 45296000 ms.
                    value3 = (value2 + value3) * 1000;

                    // Sadasosakset
                    value = ((buff[19] - '0') * 10) + (buff[20] - '0');
                    value = value * 10;


                    int tuhannesosa = buff[21] - '0';
                    // Only the digits 1-9 are added, so a space or any other character at position
                    // 21 is ignored; with hundredths 78 and digit 9 the total becomes 45296000+789
                    // = 45296789.
                    if (tuhannesosa > 0 && tuhannesosa < 10)
                    {
                        value += tuhannesosa;
                    }

                    return value3 + value;
                }
            }

            return 0;
        }

        public int hae_loki()
        {
            int rows = 0;
            // Reads a fixed file name in the current directory, whatever file name vie_lokiin was
            // given.
            string lokiTiedosto = Directory.GetCurrentDirectory() + "\\Timy2ExTime.log";
            if (File.Exists(lokiTiedosto))
            {
                using (StreamReader sr = new StreamReader(lokiTiedosto))
                {
                    // Jos ASCII koodaukseen on tullut muita kontrollimerkkejä, niin ne kannattaa poistaa ennen tätä
                    while (true)
                    {
                        string storageString = sr.ReadLine();
                        if (storageString == null)
                        {
                            break;
                        }
                        // Inserting at the running row count keeps the file's order at the top of
                        // the list, above any lines already shown.
                        Lista.Items.Insert(rows, storageString);
                        ++rows;
                    }
                }
            }
            else
            {
                MessageBox.Show("Tiedostoa " + lokiTiedosto + " ei löytynyt.");
            }
            return rows;
        }

        private bool onko_lahto(string rivi)
        {
            // Rows shorter than 20 characters are never highlighted.
            if (rivi.Length >= 20)
            {
                if (rivi[Position] == '0')
                    return true;
            }
            return false;
        }
        public bool Laheta_rivi(string rivi)
        {

            Int32 timy_kanava;
            char[] buff = rivi.ToCharArray();
            if (rivi.Length >= 20)
            {
                // The character at Position is turned into a digit by subtracting '0'; a non-digit
                // gives a value outside 0-9.
                timy_kanava = buff[Position] - '0';
                if (timy_kanava < 0 || timy_kanava >= Kanavat.Length)
                {
                    // For an out-of-range channel, a modal warning is shown, and the original
                    // character code (restored by adding '0') is sent unchanged instead of a
                    // mapped one.
                    MessageBox.Show("Rivillä '" + rivi + "' aikakanava (" + buff[Position] + ") ei ole 0.." + (Kanavat.Length - 1));
                    timy_kanava += '0';
                }
                else
                {
                    // The mapped char is stored as its character code, so after the shift below
                    // ExTime receives a character code, not a digit value, in the high word of
                    // wParam.
                    timy_kanava = Kanavat[timy_kanava];
                }
            }
            else
            {
                return false;
            }

            // Lines of 20 or 21 characters pass the length check above but are too short for
            // TimyAika and are sent with time 0.
            long aika = TimyAika(buff);

            if (ExTime_ohjelma == null)
            {
                return false;
            }

            System.UInt32 WM_TIMY_TIME = 0x807B;
            // Returns PostMessage's result, which only reports whether the message was queued to
            // ExTime's main window.
            return PostMessage(ExTime_ohjelma.MainWindowHandle, WM_TIMY_TIME, (uint)(timy_kanava << 16), (uint)aika);
        }

        private void menu_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {

        }

        private void Tyhjaa_Lista(object sender, EventArgs e)
        {
            Lista.Items.Clear();
        }

        private void Vie_lokiin(object sender, EventArgs e)
        {
            vie_lokiin();
        }

        private void LahetaKaikki(object sender, EventArgs e)
        {
            // Resending walks a copy of the list top-down, so the newest line is sent first and a
            // line that arrives while a warning box is open does not break the walk.
            foreach (string ListaItem in Lista.Items.Cast<string>().ToArray())
            {
                // The return value is ignored; an unconnected ExTime or a short line is skipped
                // silently, apart from the channel warning.
                Laheta_rivi(ListaItem);
            }
        }

        private void LahetaValittu(object sender, EventArgs e)
        {
            if (Lista.SelectedItem != null)
            {
                Laheta_rivi(Lista.SelectedItem.ToString());
            }
        }

        private void PoistaValittu(object sender, EventArgs e)
        {
            if (Lista.SelectedItem != null)
            {
                // Remove deletes the first item equal to the selected text, so with duplicate
                // lines an earlier copy may go instead.
                Lista.Items.Remove(Lista.SelectedItem);
            }
        }

        private void Aseta_Timy_aikaan(object sender, EventArgs e)
        {
            // Sends SYNA with the PC's current local time, computed when the menu item is clicked.
            Aseta_aika();
        }

        private void groupBox1_Enter(object sender, EventArgs e)
        {

        }
    }
}
