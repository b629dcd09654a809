/*
 * Runs the main window of a serial-port tool built around 17 info and panel pairs indexed 0 to 16,
 * all sharing the static garvetor_information. User actions write settings and requests into that
 * shared state: opening or closing the port, typing command lines, sending handshakes and choosing
 * the mode. A background thread loops over its response and send processing, and the port's
 * DataReceived event feeds received bytes to its parser. A 0.2 second DispatcherTimer on the UI
 * thread reads the state back out, refreshing each panel and copying the status, command and
 * response strings into the window. Windows device-change messages trigger a COM port rescan,
 * which resets the window when the open port disappears.
 */
using System;
using System.IO.Ports;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Timers;
using System.Threading;

using System.Windows.Threading;
using System.Windows.Interop;


namespace GARVETOR
{
    /// <summary>
    /// MainWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class MainWindow : Window, IMainWindow
    {
        /// <summary>
        /// Entries stay null until Window_Loaded fills them, which is why timer_Tick and
        /// serialPortClose skip null entries.
        /// </summary>
        garvetor_configurator[] garvetor_configs = new garvetor_configurator[17];
        /// <summary>
        /// Set only by serialPortOpen and serialPortClose, so it can stay true after the device
        /// vanishes; com_update compares it with comPort.IsOpen to notice that case.
        /// </summary>
        bool isComPortOpened = false;
        /// <summary>
        /// Sorted port numbers last shown in com_ports, in the same order as its items, so an old
        /// SelectedIndex can be mapped back to a port number; null before the first scan and when
        /// no ports exist.
        /// </summary>
        int[] com_port_list = null;
        /// <summary>
        /// Drives timer_Tick on the UI thread; Window_Loaded sets the 0.2 second interval and
        /// starts it.
        /// </summary>
        private DispatcherTimer timer = new DispatcherTimer();
        // Bit to make smooth exit
        private static bool isSerialPortThreadRunning
        {
            get;
            set;
        }

        // Serial port thread to get response
        private static Thread serial_port_thread = new Thread(new ParameterizedThreadStart(serial_port_thread_process));
        /// <summary>
        /// Spins without pausing while the flag is true, each pass letting garvetor_information
        /// handle responses and then send queued commands; clearing the flag ends the loop after
        /// its current pass.
        /// </summary>
        private static void serial_port_thread_process(object obj)
        {
            while (isSerialPortThreadRunning)
            {
                
                garvetor_information.response_process();
                garvetor_information.send_commands_process();
            }
        }

        // Flag for recieve thread
        private static bool isSerialPortRecieveThreadRunning
        {
            get;
            set;
        }

        // Serial port thread to get response
        private static Thread serial_port_recieve_thread = new Thread(new ParameterizedThreadStart(serial_port_recieve_thread_process));
        private static void serial_port_recieve_thread_process(object obj)
        {
            while (isSerialPortRecieveThreadRunning)
            {
                try
                {
                    if (garvetor_information.comPort.BytesToRead > 0)
                    {
                        Byte[] c = new Byte[garvetor_information.comPort.BytesToRead];

                        garvetor_information.comPort.Read(c, 0, c.Length);

                        foreach (Byte b in c)
                        {
                            garvetor_information.com_data_parse(b);
                        }
                    }
                }
                catch
                {
                }
            }
        }

        // Status bar display timer

        GarvetorTimer statusBarTimer = new GarvetorTimer(5000000);
        // Status bar display color



        private SolidColorBrush sbar_color_normal = new SolidColorBrush(
            (Color)ColorConverter.ConvertFromString("#FF000000"));
        /// <summary>
        /// Brushes chosen by status: success for mode 0x01 or isOk, fault for
        /// GARVETOR_SM_STATUS_STRING or a failed showStatusBarText, normal for any other mode.
        /// </summary>
        private SolidColorBrush sbar_color_success = new SolidColorBrush(
            (Color)ColorConverter.ConvertFromString("#FF007F00"));
        private SolidColorBrush sbar_color_fault = new SolidColorBrush(
            (Color)ColorConverter.ConvertFromString("#FF7F0000"));





        /// <summary>
        /// Moves shared garvetor_information state into the controls on the UI thread, so
        /// serialPortOpen, serialPortClose and TextBox_KeyDown only set statusString and statusMode
        /// instead of writing to the bar.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {

            
            foreach (garvetor_configurator cfg in garvetor_configs)
            {
                if (cfg != null)
                    cfg.update();
            }

            // A new message is one that differs from what the bar shows; its brush comes from
            // statusMode and statusBarTimer restarts. The timeout branch empties both texts, so
            // the cleared message compares equal on later ticks and is not shown again.
            if (garvetor_information.statusString!=null && !garvetor_information.statusString.Equals(status_bar.Text))
            {
                switch (garvetor_information.statusMode)
                {
                    // 0x01 is the success mode that serialPortClose sets; case labels must differ,
                    // so GARVETOR_SM_STATUS_STRING has another value.
                    case 0x01:
                        status_bar.Foreground = sbar_color_success;
                        break;
                    case garvetor_information.GARVETOR_SM_STATUS_STRING:
                        status_bar.Foreground = sbar_color_fault;
                        break;
                    default:
                        status_bar.Foreground = sbar_color_normal;
                        break;
                }
                status_bar.Text = garvetor_information.statusString;
                statusBarTimer.restart();
            }
            else if (statusBarTimer.isTimeout())
            {

                // Reached only on ticks without a new message, so each new message restarts the
                // countdown before it can run out.
                statusBarTimer.stop();
                status_bar.Text = "";
                garvetor_information.statusString = "";
            }


            // cmdString is copied only when set and changed; resString uses the static
            // string.Equals, which accepts null on either side.
            if (garvetor_information.cmdString !=null && !cmd_cmd.Text.Equals(garvetor_information.cmdString))
            {
                cmd_cmd.Text = garvetor_information.cmdString;
            }
            if (!string.Equals(cmd_res.Text, garvetor_information.resString))
            {
                cmd_res.Text = garvetor_information.resString;
            }
        }


        /// <summary>
        /// Win32 message and wParam codes for device arrival and completed removal, matched in
        /// WndProc.
        /// </summary>
        public const int WM_DEVICE_CHANGE = 0x0219;
        public const int DBT_DEVICEARRIVAL = 0x8000;
        public const int DBT_DEVICE_REMOVE_COMPLETE = 0x8004;

        //---------------Initialize--------------------

        public MainWindow()
        {
            InitializeComponent();
        }

        private void Window_Initialized(object sender, EventArgs e)
        {

            
        }


        /// <summary>
        /// Hooked to the window's HwndSource in Window_Loaded. A device arriving or finishing
        /// removal rescans the COM ports; zero is returned with handled left false, so WPF still
        /// processes every message.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                case WM_DEVICE_CHANGE:

                    switch (wParam.ToInt32())
                    {
                        case DBT_DEVICEARRIVAL:
                            com_update();
                            break;
                        case DBT_DEVICE_REMOVE_COMPLETE:
                            com_update();
                            break;
                    }
                    break;
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Writes to the bar directly, choosing the brush from isOk, and restarts statusBarTimer so
        /// the bar can later be cleared by the timeout in timer_Tick.
        /// </summary>
        void showStatusBarText(string status, bool isOk)
        {
            if (isOk)
            {
                status_bar.Foreground = sbar_color_success;
            }
            else
            {
                status_bar.Foreground = sbar_color_fault;
            }

            status_bar.Text = status;
            statusBarTimer.restart();
        }




        //------------------------------------------------------------
        //  COM
        //------------------------------------------------------------

        private void com_open_Click(object sender, RoutedEventArgs e)
        {
            if (!isComPortOpened)
            {
                serialPortOpen();
            }
            else
            {
                serialPortClose();

            }
        }

        void serialPortOpen()
        {

            string strErrMsg=null;
            try
            {
                // Mode index 0 accepts 9600 to 921600, other modes 2400 to 230400. Example: 460800
                // passes in mode 0 but fails in mode 1. Non-numeric text throws in int.Parse and
                // lands in the catch.
                int baudrate = int.Parse(com_baudrate.Text);
                if (com_mode.SelectedIndex == 0) {
                    if (baudrate < 9600 || baudrate > 921600)
                    {
                        strErrMsg = "baudrate range is (9600,921600)";
                    }
                }
                else
                {
                    if (baudrate < 2400 || baudrate > 230400)
                    {
                        strErrMsg = "baudrate range is (2400,230400)";
                    }
                }
            }
            catch
            {
                strErrMsg = "wrong baudrate";
            }


            // Input errors show a message box and leave the port untouched; the port failures
            // below report through statusString instead.
            if (strErrMsg != null)
            {
                MessageBox.Show(strErrMsg);
                return;
            }

            if (com_ports.SelectedValue == null)
            {
                garvetor_information.statusString = "Failed to open serial port : .";
                garvetor_information.statusMode = garvetor_information.GARVETOR_SM_STATUS_STRING;
                return;
            }

            // The port runs at 8 data bits, no parity and one stop bit; the rate text is parsed
            // again, and it already parsed above.
            garvetor_information.comPort.PortName = "" + com_ports.SelectedValue;
            garvetor_information.comPort.BaudRate = int.Parse(com_baudrate.Text);
            garvetor_information.comPort.Parity = System.IO.Ports.Parity.None;
            garvetor_information.comPort.DataBits = 8;
            garvetor_information.comPort.StopBits = System.IO.Ports.StopBits.One;

            try
            {
                garvetor_information.comPort.Open();
            }
            catch
            {
                garvetor_information.statusString = "Failed to open serial port : " + com_ports.SelectedValue +".";
                garvetor_information.statusMode = garvetor_information.GARVETOR_SM_STATUS_STRING;
                return;
            }

            // Port, rate and mode controls stay locked while the port is open, so their values
            // keep matching the open port.
            com_open.Content = "Close";
            isComPortOpened = true;

            com_ports.IsEnabled = false;
            com_baudrate.IsEnabled = false;

            com_mode.IsEnabled = false;

            // A handshake goes out only when IsChecked is false, not null; with the command line
            // checked, commands are typed by hand.
            if (cmd_mode.IsChecked==false)
            {
                hand_shake();
            }
        }

        void serialPortClose()
        {
            try
            {
                // Buffers are discarded before Close. An exception becomes a status message:
                // success if the port is closed anyway, failure if it is still open. A close
                // without exceptions sets no message.
                garvetor_information.comPort.DiscardInBuffer();
                garvetor_information.comPort.DiscardOutBuffer();

                garvetor_information.comPort.Close();
            }
            catch
            {
                if (!garvetor_information.comPort.IsOpen)
                {
                    garvetor_information.statusString = "Success to close serial port : " + com_ports.SelectedValue + ".";
                    garvetor_information.statusMode = 0x01;
                }
                else
                {
                    garvetor_information.statusString = "Failed to close serial port : " + com_ports.SelectedValue + ".";
                    garvetor_information.statusMode = garvetor_information.GARVETOR_SM_STATUS_STRING;

                }
            }

            // The window returns to its closed state in every case, even after a failed close.
            com_open.Content = "Open";
            isComPortOpened = false;

            com_ports.IsEnabled = true;
            com_baudrate.IsEnabled = true;

            com_mode.IsEnabled = true;

            // Forgetting devInfo for all 17 infos and hiding every panel means a later open starts
            // with no known units.
            for( int i = 0 ; i < 17 ; i++ )
            {
                garvetor_information.get_info(i).devInfo = null;
            }

            foreach(garvetor_configurator cfg in garvetor_configs)
            {
                if( cfg != null ) cfg.Visibility = Visibility.Hidden;
            }
        }



        private void cmd_mode_Checked(object sender, RoutedEventArgs e)
        {
            // Command-line mode shows the command box and sets cmdMode; Unchecked hides it and
            // restores normal mode.
            cmd_box.Visibility = Visibility.Visible;
            garvetor_information.cmdMode = garvetor_information.CMD_MODE_CMDLINE;
        }

        private void cmd_mode_Unchecked(object sender, RoutedEventArgs e)
        {
            cmd_box.Visibility = Visibility.Hidden;
            garvetor_information.cmdMode = garvetor_information.CMD_MODE_NORMAL;
        }

        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                if (!cmd_line.Text.Equals(""))
                {

                    bool isError = false;

                    // In mode indexes above 0 the first word is a bus id. Ids 1 to 16 send the
                    // text after the first space to that info: "3 dev" gives cid 3 and cmd "dev".
                    // A lone "3" makes Substring throw, and the catch flags an error. Id 0
                    // broadcasts the whole line, "0" included, unless commMode is RS232.
                    if (com_mode.SelectedIndex > 0)
                    {
                        var words = cmd_line.Text.Split(' ');
                        try
                        {
                            int cid = int.Parse(words[0]);

                            if (cid > 0 && cid <= 0x10)
                            {
                                var cmd = cmd_line.Text.Substring(words[0].Length + 1);

                                garvetor_information.get_info(cid).sendCommand(cmd);
                            }
                            else if (cid == 0)
                            {
                                if (garvetor_information.commMode == garvetor_information.GARVETOR_COMM_MODE_RS232)
                                {
                                    isError = true;
                                }
                                else
                                {
                                    garvetor_information.sendBroadcast(cmd_line.Text);
                                }
                            }
                            else
                            {
                                isError = true;
                            }
                        }
                        catch
                        {
                            isError = true;
                        }
                    }
                    else
                    {
                        // In mode index 0 the whole line goes to info 0 without any id.
                        garvetor_information.get_info(0).sendCommand(cmd_line.Text);
                    }

                    if (isError)
                    {
                        garvetor_information.statusString = "wrong command : " + cmd_line.Text;
                        garvetor_information.statusMode = garvetor_information.GARVETOR_SM_STATUS_STRING;

                    }

                    // The line is cleared even after an error; the status bar keeps the failed
                    // text.
                    cmd_line.Text = "";
                }

            }
        }

        /// <summary>
        /// Port names are sorted by number, so "COM10" comes after "COM9" and not between "COM1"
        /// and "COM2". The user's choice is found again by port number, and the first port is
        /// picked when it is gone. A name that is not "COM" followed by a number is left out.
        /// </summary>
        private void com_update()
        {
            // Filtering by the pattern first means the Substring(3) below holds only digits.
            string[] ports = Array.FindAll(SerialPort.GetPortNames(),
                name => System.Text.RegularExpressions.Regex.IsMatch(name, "^COM[0-9]+$"));
            if (ports.Length > 0)
            {

                int[] port_list = new int[ports.Length];

                int the_index = 0;
                for (int i = 0; i < ports.Length; i++)
                {
                    port_list[i] = int.Parse(ports[i].Substring(3));
                }

                Array.Sort(port_list);
                // The index is read before Items.Clear, which drops the selection; com_port_list
                // still holds the old order, so the index can be mapped to a port number.
                the_index = com_ports.SelectedIndex;
                com_ports.Items.Clear();
                foreach (int p in port_list)
                {
                    com_ports.Items.Add("COM" + p);
                }

                if (com_port_list != null)
                {
                    if (the_index == -1)
                    {
                        the_index = 0;
                    }
                    else
                    {
                        // Example: old list [1, 3] with index 1 gives port 3, and a new list [1,
                        // 2, 3] finds it at index 2. A port that is gone leaves index 0.
                        int the_value = com_port_list[the_index];
                        the_index = 0;
                        for (int i = 0; i < port_list.Length; i++)
                        {
                            if (port_list[i] == the_value)
                            {
                                the_index = i;
                            }
                        }
                    }
                }
                else
                {
                    the_index = 0;
                }
                // Saved before SelectedIndex is set, so the next rescan maps against the list now
                // shown.
                com_port_list = port_list;
                com_ports.SelectedIndex = the_index;
                if (isComPortOpened)
                {
                    // The window still marks the port open but the port reports closed, so the
                    // device has gone; serialPortClose resets the window.
                    if (!garvetor_information.comPort.IsOpen)
                    {
                        serialPortClose();
                    }
                }
            }
            else
            {
                com_ports.Items.Clear();
                com_port_list = null;
                // The open port went with the last device.
                if (isComPortOpened)
                {
                    serialPortClose();
                }
            }

        }

        /// <summary>
        /// Handles DataReceived, which SerialPort raises on a worker thread rather than the UI
        /// thread. It reads the bytes available at that moment and passes them one at a time to
        /// com_data_parse; exceptions are swallowed.
        /// </summary>
        private void com_data_recieved(object sender, SerialDataReceivedEventArgs e)
        {
            try
            {
                if (garvetor_information.comPort.BytesToRead > 0)
                {
                    Byte[] c = new Byte[garvetor_information.comPort.BytesToRead];

                    garvetor_information.comPort.Read(c, 0, c.Length);

                    foreach (Byte b in c)
                    {
                        garvetor_information.com_data_parse(b);
                    }
                }
            }
            catch
            {

            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Setup order: UI timer, device-change hook, first port scan, receive handler, infos
            // and panels, and the worker thread last.
            timer.Tick += new EventHandler(timer_Tick);

            timer.Interval = TimeSpan.FromSeconds(0.2);
            timer.Start();

            try
            {
                // If this fails, device changes go unwatched, but com_update still scans the ports
                // once below.
                var source = PresentationSource.FromVisual(this) as HwndSource;
                source.AddHook(WndProc);
            }
            catch
            {
            }
            com_update();


            garvetor_information.comPort.DataReceived += new SerialDataReceivedEventHandler(com_data_recieved);

            // The infos are created before any panel asks get_info for them. A panel is built for
            // each of the 17 indexes; it stays hidden until its unit answers.
            garvetor_information.create_infos();

            for( int i = 0 ; i < 17; i++ )
            {
                garvetor_configs[i] = new garvetor_configurator();
                garvetor_configs[i].info = garvetor_information.get_info(i);
                garvetor_configs[i].info.init_demo();
                garvetor_configs[i].addDemoNode();


                // Panel i shows info i, which TextBox_KeyDown and hand_shake address as bus id i.
                garvetor_configs[i].CID = i ;

                motorList.Children.Add(garvetor_configs[i]);
            }


            // The flag is set before Start so the loop's first check passes; Start throws if
            // called twice on the same Thread.
            isSerialPortThreadRunning = true;
            serial_port_thread.Start(this);
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The port closes first; clearing the flags then lets the loops end after their
            // current pass, and Window_Closed later stops the UI timer.
            serialPortClose();
            isSerialPortThreadRunning = false;
            isSerialPortRecieveThreadRunning = false;
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            timer.Stop();
        }

        private void com_hs_Click(object sender, RoutedEventArgs e)
        {
            hand_shake();
        }

        private void hand_shake()
        {
            // Mode index 0 sends "dev" to info 0 alone.
            if (com_mode.SelectedIndex == 0)
            {
                garvetor_information.get_info(0).sendCommand("dev");
            }
            else
            {
                // On RS485 every bus id 1 to 16 is asked; its queue sends "id dev".
                for (int i = 1; i <= 16; i++)
                {
                    garvetor_information.get_info(i).sendCommand("dev");
                }
            }
        }

        private void com_mode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // commMode takes the raw index; the rate options follow it, showing 460800 and 921600
            // for RS232 and 2400 and 4800 for other modes, in line with the ranges serialPortOpen
            // checks.
            garvetor_information.commMode = com_mode.SelectedIndex;

            if (garvetor_information.commMode == garvetor_information.GARVETOR_COMM_MODE_RS232)
            {
                bdr_2400.Visibility = Visibility.Collapsed;
                bdr_4800.Visibility = Visibility.Collapsed;
                bdr_460800.Visibility = Visibility.Visible;
                bdr_921600.Visibility = Visibility.Visible;
            }
            else
            {
                bdr_2400.Visibility = Visibility.Visible;
                bdr_4800.Visibility = Visibility.Visible;
                bdr_460800.Visibility = Visibility.Collapsed;
                bdr_921600.Visibility = Visibility.Collapsed;
            }
        }
    }
}
