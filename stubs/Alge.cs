// Stand-in for the timing device and its maker's USB driver library (namespace Alge).
// The device's lines are this process's standard input, one line each; what the program
// sends to the device is written to standard output.
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace Alge
{
    public class Device
    {
        public int Id { get; set; }
    }

    public class DeviceChangedEventArgs : EventArgs
    {
        public Device Device { get; set; }
    }

    public class DataReceivedEventArgs : EventArgs
    {
        public string Data { get; set; }
    }

    public class HeartbeatReceivedEventArgs : EventArgs
    {
        public TimeSpan Time { get; set; }
    }

    public class TimyUsb
    {
        readonly Control owner;
        readonly Device device = new Device { Id = 1 };
        Thread reader;
        volatile bool started;

        public event EventHandler<DeviceChangedEventArgs> DeviceConnected;
        public event EventHandler<DeviceChangedEventArgs> DeviceDisconnected;
        public event EventHandler<DataReceivedEventArgs> LineReceived;
        public event EventHandler PnPDeviceAttached;
        public event EventHandler PnPDeviceDetached;
        public event EventHandler<HeartbeatReceivedEventArgs> HeartbeatReceived;

        public int ConnectedDevicesCount { get; private set; }

        public TimyUsb(Control owner)
        {
            this.owner = owner;
        }

        public void Start()
        {
            started = true;
            if (reader != null)
                return;
            // Reading begins once the owner has finished what it is doing (its Load).
            reader = new Thread(Read) { IsBackground = true };
            owner.BeginInvoke(new Action(reader.Start));
        }

        public void Stop()
        {
            started = false;
        }

        public void Send(string command)
        {
            Console.WriteLine(command.TrimEnd('\r'));
        }

        void Read()
        {
            PnPDeviceAttached?.Invoke(this, EventArgs.Empty);
            ConnectedDevicesCount = 1;
            DeviceConnected?.Invoke(this, new DeviceChangedEventArgs { Device = device });
            var heartbeat = new System.Threading.Timer(Beat, null, 1000, 1000);

            TextReader input = Console.In;
            string line;
            while ((line = input.ReadLine()) != null)
            {
                if (started)
                    LineReceived?.Invoke(this, new DataReceivedEventArgs { Data = line });
            }

            heartbeat.Dispose();
            ConnectedDevicesCount = 0;
            DeviceDisconnected?.Invoke(this, new DeviceChangedEventArgs { Device = device });
            PnPDeviceDetached?.Invoke(this, EventArgs.Empty);
        }

        void Beat(object state)
        {
            if (started)
                HeartbeatReceived?.Invoke(this, new HeartbeatReceivedEventArgs { Time = TimeSpan.FromSeconds((int)DateTime.Now.TimeOfDay.TotalSeconds) });
        }
    }
}
