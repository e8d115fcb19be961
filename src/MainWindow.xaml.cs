/*
 * Drives the main monitoring window. On start it refuses a second running instance, loads the
 * title from a JSON config, and checks activation and the database. It then hands start-up work to
 * a pool thread while an async loop on the UI thread shows its progress text. Background threads
 * share static lists of projects, regions, devices, factors and warnings with the UI and redraw
 * the device tree, live factor tiles, clock and warning list through the dispatcher; every catch
 * block queues error text under a lock for the log list box. History queries run on their own
 * threads, split the rows into 1200-row pages for a LiveCharts line chart, and can be exported as
 * tab-separated text, with flags keeping a second query or export from starting while one runs.
 */
using LiveCharts;
using LiveCharts.Wpf;
using MySql.Data.MySqlClient;
using Newtonsoft.Json.Linq;
using Panuon.UI.Silver;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace 气体监测上位机
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Connection string for the MySQL connections that warning_listbox_ref and
        /// query_history_data open for their own queries; the command objects built on the UI
        /// thread carry no connection until those threads attach one.
        /// </summary>
        public static string connetStr = "server=127.0.0.1;port=3707;user=root;password=your_password; database=work;charset=utf8;SslMode=None;Pooling=true;";
        public static string project_name_edit = "";
        public static string region_name_edit = "";
        public static string device_name_edit = "";
        /// <summary>
        /// Rows are string arrays read by column index. device_grouping takes [0] as the project
        /// name here; a region row belongs to a project when its [0] equals that name, and the
        /// region is shown and matched by its [1].
        /// </summary>
        public static List<string[]> project_online_list = new List<string[]>();
        public static List<string[]> region_online_list = new List<string[]>();
        /// <summary>
        /// Device rows as used in this window: [0] is the name shown on the tree button and in the
        /// history combobox, [3] is the region name it is grouped under, and [8] is the status text
        /// shown beside it.
        /// </summary>
        public static List<string[]> device_online_list = new List<string[]>();
        /// <summary>
        /// Factor rows: [0] is the factor name and image name, [1] the owning device, [2] the unit,
        /// [9] and [10] the two threshold ends, [13] the current value, and [14] the text true when
        /// the tile should be highlighted.
        /// </summary>
        public static List<string[]> factor_online_list = new List<string[]>();
        /// <summary>
        /// Warning rows: [0] text, [1] time, [2] the number that warning_ref uses to avoid adding
        /// the same warning twice.
        /// </summary>
        public static List<string[]> warning_list = new List<string[]>();
        /// <summary>
        /// Guards err_data_list. Catch blocks on several threads append to the list while
        /// home_thread_ref reads and clears it on the UI thread, so both sides take this lock.
        /// </summary>
        public static readonly object err_data_list_lock = new object();
        public static List<string> err_data_list = new List<string>();
        /// <summary>
        /// Filled by read_sys_set_data from config_file.json; only home_title is used in this
        /// window.
        /// </summary>
        public static set_data sys_set_data = new set_data();

        /// <summary>
        /// Device chosen in the tree. realtime_data_ref builds tiles only for factors whose [1]
        /// equals this name, so it is the only link between the tree click and the tile grid.
        /// </summary>
        public string currently_selected_device = "";
        /// <summary>
        /// Status text written by sys_init_wait on the pool thread and copied into the pending box
        /// by init_loading every 100 ms.
        /// </summary>
        public string PendingBox_str = "";
        private Rect rcnormal;//用于最大化/还原时记录原始窗口大小
        /// <summary>
        /// Set at the end of a successful sys_init_wait; it is the only way out of init_loading's
        /// polling loop.
        /// </summary>
        private bool loading_flag = false;
        /// <summary>
        /// Factor count of the selected device and the grid shape chosen for it. realtime_data_ref
        /// divides the tile area by the row and column counts and wraps to a new row after
        /// select_factor_number_col tiles.
        /// </summary>
        public int select_factor_number = 0;
        public int select_factor_number_row = 0;
        public int select_factor_number_col = 0;
        /// <summary>
        /// True while the lower panel is enlarged; Max_home3_Click flips it and sizes the panel
        /// from it.
        /// </summary>
        bool home_pie3_max_flag = false;
        /// <summary>
        /// 2 means the history data view, 3 the warning history view.
        /// search_history_data_check_click runs the query that matches this value, and the window
        /// starts in view 2.
        /// </summary>
        int home_pie3_display_page = 2;
        /// <summary>
        /// Zero-based page of histroy_data_query_data shown in the chart; history_chart_ref pulls
        /// it back into 0 to Count-1.
        /// </summary>
        public int histroy_data_query_data_index = 0;
        /// <summary>
        /// True while a query thread runs. It is cleared on every early return, in the catch
        /// blocks, and by the query thread when it finishes or fails.
        /// </summary>
        bool query_btn_flag = false;
        /// <summary>
        /// Query result split into pages of up to 1200 rows. Each row is an object[32] with the
        /// time text at [0] and a factor value or null at [1] to [19].
        /// </summary>
        List<List<object[]>> histroy_data_query_data = new List<List<object[]>>();
        /// <summary>
        /// True while an export is pending or running; cleared when the save dialog is cancelled or
        /// when write_excel ends.
        /// </summary>
        bool out_put_flag = false;
        /// <summary>
        /// True while the window is stretched to the work area by window_changed_click.
        /// </summary>
        bool max_windows_size = false;
        /// <summary>
        /// Bound to warn_info_listbox in the constructor. Being observable, additions made through
        /// the dispatcher show up without rebinding.
        /// </summary>
        ObservableCollection<warn_data_bind> warn_table_list = new ObservableCollection<warn_data_bind>();
        /// <summary>
        /// Runs every start-up check before any data work. A second instance exits, failed
        /// activation leaves the device admin and history search buttons disabled and starts no
        /// background work, and a missing database exits. Only when both checks pass is the warning
        /// list bound and sys_init_wait queued, with init_loading showing progress.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            // Checked right after InitializeComponent, so a second instance exits before it reads
            // the config or touches the database.
            if (IsRunning())
            {
                System.Windows.MessageBox.Show("气体监测系统正在运行！请勿重复打开！");
                Environment.Exit(0);
            }
            // The end picker defaults to the last second of today, so a query with the default end
            // covers all of today's rows.
            string time = DateTime.Now.ToString("yyyy-MM-dd") + " 23:59:59";
            history_data_end_time_date.SelectedDateTime = DateTime.Parse(time);
            // Read before activation is checked, so the configured title shows even when
            // activation fails. A missing config file throws here, inside the constructor.
            read_sys_set_data();
            active machine_state = new active();
            // An empty string means the machine verified; any other text is the reason, shown to
            // the user below.
            string result = machine_state.verify_machine();
            if (result != "")
            {
                device_administration_btn.IsEnabled = false;
                search_history_data_check_btn.IsEnabled = false;
                // For this one message the user may return to the unactivated state. The two files
                // in the common application data folder are deleted and the program exits. If the
                // user cancels or deletion throws, the reason is still shown below.
                if (result == "无法验证,请尝试重新激活！")
                {
                    MessageBoxResult dr = System.Windows.MessageBox.Show("可能因异常关闭导致无法验证，请尝试重新激活，是否恢复到未激活状态并重新激活？", "提示", MessageBoxButton.OKCancel, MessageBoxImage.Question);
                    if (dr == MessageBoxResult.OK)
                    {
                        try
                        {
                            File.Delete(System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData).ToString() + "\\home-json.json");
                            File.Delete(System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData).ToString() + "\\home-ui.ui");
                            Environment.Exit(0);
                        }
                        catch (Exception ex)
                        {
                            log_write.LogWrite(ex);
                            System.Windows.MessageBox.Show("恢复失败！请联系管理员！");
                        }
                    }
                }
                System.Windows.MessageBox.Show(result);
            }
            else
            {
                mysql_read_write mysql_init = new mysql_read_write();
                // A false result ends the program here, before any list is bound or any thread
                // started.
                bool database_readable = mysql_init.examine_database();
                if (database_readable == false)
                {
                    System.Windows.MessageBox.Show("数据库不存在！请检查数据库是否打开！");
                    Environment.Exit(0);
                }
                // Bound before the pool thread starts so that the first additions made by
                // warning_ref appear in the list box.
                warn_info_listbox.ItemsSource = warn_table_list;
                // Start-up work runs off the UI thread. init_loading runs on the UI thread and
                // returns at its first await, so the constructor finishes while the pending box
                // polls.
                ThreadPool.QueueUserWorkItem(new WaitCallback(sys_init_wait));
                init_loading();
            }
        }
        /// <summary>
        /// Reads config_file.json from the program folder line by line into one string; the dropped
        /// line breaks do not matter to the JSON parser. It then copies five string fields into
        /// sys_set_data. A missing key gives null through Value&lt;string&gt;.
        /// </summary>
        public void read_sys_set_data()
        {
            string json = "";
            string json_line = "";
            using (StreamReader sr = new StreamReader(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config_file.json")))
            {
                while ((json_line = sr.ReadLine()) != null)
                {
                    json += json_line;
                }
            }
            JObject data_json = (JObject)Newtonsoft.Json.JsonConvert.DeserializeObject(json);
            sys_set_data.home_title = data_json.Value<string>("home_title");
            sys_set_data.platform_name = data_json.Value<string>("platform_name");
            sys_set_data.platform_ip = data_json.Value<string>("platform_ip");
            sys_set_data.platform_port = data_json.Value<string>("platform_port");
            sys_set_data.start_up = data_json.Value<string>("start_up");
            home_title_label.Content = sys_set_data.home_title;
        }
        /// <summary>
        /// async void started from the constructor on the UI thread. Each await hands control back
        /// to the dispatcher, so the window keeps responding while this loop polls the status text.
        /// </summary>
        public async void init_loading()
        {
            await Task.Delay(500);
            Panuon.UI.Silver.Core.IPendingHandler handler = Panuon.UI.Silver.PendingBox.Show("正在启动...", "提示", false, System.Windows.Application.Current.MainWindow, new Panuon.UI.Silver.Core.PendingBoxConfigurations()
            {
                LoadingForeground = "#5DBBEC".ToColor().ToBrush(),
                ButtonBrush = "#5DBBEC".ToColor().ToBrush()
            });
            // Polls every 100 ms, showing whatever sys_init_wait last wrote to PendingBox_str.
            // There is no exit other than loading_flag.
            while (true)
            {
                await Task.Delay(100);
                handler.UpdateMessage(PendingBox_str);
                // Once the flag is set, the final status stays on screen for one second before the
                // box closes.
                if (loading_flag == true)
                {
                    handler.UpdateMessage(PendingBox_str);
                    await Task.Delay(1000);
                    handler.Close();
                    break;
                }
            }
        }
        /// <summary>
        /// Runs on a pool thread, and the order of steps matters. The realtime and home threads
        /// start first. The chart series is created before any history query can refresh it. The
        /// four read_*_fun calls come before the combobox is filled from device_online_list, and
        /// loading_flag is set last. Any exception skips the remaining steps, is logged and queued
        /// as code 10001, and leaves loading_flag false, so the pending box stays up.
        /// </summary>
        public void sys_init_wait(object obj)
        {
            try
            {
                PendingBox_str = "正在启动组件。。。";
                // Both threads loop forever and are marked as background threads, so they do not
                // keep the process alive.
                Thread realtime_thread = new Thread(realtime_data_ref) { IsBackground = true };
                realtime_thread.Start();
                Thread home_thread = new Thread(home_thread_ref) { IsBackground = true };
                home_thread.Start();
                search_history_chart_init();
                PendingBox_str = "正在读取数据库。。。";
                mysql_read_write mysql_opration = new mysql_read_write();
                mysql_opration.read_device_fun();
                mysql_opration.read_factor_fun();
                mysql_opration.read_project_fun();
                mysql_opration.read_region_fun();
                PendingBox_str = "正在开启监测。。。";
                monitor use_monitor = new monitor();
                use_monitor.monitor_start();
                // timing_clear_history_data runs on its own thread with the same mysql_read_write
                // instance used for the reads above.
                Thread clear_thread = new Thread(mysql_opration.timing_clear_history_data);
                clear_thread.Start();
                // Invoke is needed because the combobox belongs to the UI thread. Device names
                // come from column [0].
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    for (int i = 0; i < device_online_list.Count; i++)
                    {
                        history_data_device_name_combobox.Items.Add(device_online_list[i][0]);
                    }
                }));
                loading_flag = true;
            }
            catch (Exception ex)
            {
                log_write.LogWrite(ex);
                lock (err_data_list_lock)
                {
                    err_data_list.Add("启动失败！无法正常运行！ 错误代码：10001。\r\n时间：" + DateTime.Now.ToString("HH:mm:ss"));
                }
                System.Windows.MessageBox.Show("启动失败！请联系管理员！");
            }
        }
        /// <summary>
        /// Counts processes sharing this process's name, including this one, so a count above one
        /// means another instance is running. It returns as soon as the second match is found.
        /// </summary>
        private static bool IsRunning()
        {
            int count = 0;
            string curProcessName = Process.GetCurrentProcess().ProcessName;
            Process[] arrayProcess = Process.GetProcesses();
            foreach (Process p in arrayProcess)
            {
                if (p.ProcessName == curProcessName)
                {
                    count++;
                    if (count > 1)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Called on every fifth tick of home_thread_ref. All work goes to the UI thread in one
        /// Invoke, so the calling thread waits until the tree is rebuilt. Projects sit at x 10,
        /// their regions at 30, device buttons at 70 with a status label at 40, and every row is 30
        /// high. An exception stops the rebuild part way and is queued as code 10002.
        /// </summary>
        public void device_grouping()
        {
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                try
                {
                    // The whole tree is rebuilt on every call, so the children are cleared and the
                    // height set back to its XAML value first. count_number then numbers every
                    // project, region and device row in display order.
                    online_device_sv.Children.Clear();
                    online_device_sv.Height = 678;
                    int count_number = 0;
                    for (int i = 0; i < project_online_list.Count; i++)
                    {
                        System.Windows.Controls.Label project_label = new System.Windows.Controls.Label();
                        project_label.Content = project_online_list[i][0];
                        project_label.Width = 150;
                        project_label.Height = 30;
                        project_label.FontSize = 16;
                        project_label.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#FF00DCFF");
                        Canvas.SetLeft(project_label, 10);
                        // Row top is count_number*30+10. Row 0 is at 10, row 20 at 610 and row 21
                        // at 640, the first above 639, so each row from the 22nd on adds 30 to the
                        // canvas height.
                        int project_label_top = count_number * 30 + 10;
                        if (project_label_top > 639)
                            online_device_sv.Height += 30;
                        Canvas.SetTop(project_label, project_label_top);
                        online_device_sv.Children.Add(project_label);
                        count_number++;
                        for (int j = 0; j < region_online_list.Count; j++)
                        {
                            // Regions are matched to the project by their [0] and labelled with
                            // their [1].
                            if (region_online_list[j][0] == project_online_list[i][0])
                            {
                                System.Windows.Controls.Label region_label = new System.Windows.Controls.Label();
                                region_label.Content = region_online_list[j][1];
                                region_label.Width = 150;
                                region_label.Height = 30;
                                region_label.FontSize = 16;
                                region_label.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#FF00DCFF");
                                Canvas.SetLeft(region_label, 30);
                                int region_label_top = count_number * 30 + 10;
                                if (region_label_top > 639)
                                    online_device_sv.Height += 30;
                                Canvas.SetTop(region_label, region_label_top);
                                online_device_sv.Children.Add(region_label);
                                count_number++;
                                for (int k = 0; k < device_online_list.Count; k++)
                                {
                                    // Devices are matched to the region by name: the device's [3]
                                    // against the region's [1].
                                    if (device_online_list[k][3] == region_online_list[j][1])
                                    {
                                        System.Windows.Controls.Button btn = new System.Windows.Controls.Button();
                                        btn.Content = device_online_list[k][0];
                                        btn.Width = 180;
                                        btn.Height = 30;
                                        btn.FontSize = 16;
                                        btn.HorizontalContentAlignment = HorizontalAlignment.Left;
                                        // Every button shares one handler, which reads the device
                                        // name back from the button's Content.
                                        btn.Click += new RoutedEventHandler(onlioe_device_select_btn_click);
                                        btn.BorderBrush = (SolidColorBrush)new BrushConverter().ConvertFrom("#FF0D3970");
                                        // A status of 离线 picks the offline brush, and any other
                                        // value the online brush. The status label below copies
                                        // the button's brush.
                                        if (device_online_list[k][8] == "离线")
                                        {
                                            btn.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#FFFFC500");
                                        }
                                        else
                                        {
                                            btn.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#FF68FF00");
                                        }
                                        btn.Background = null; Panuon.UI.Silver.ButtonHelper.SetButtonStyle(btn, Panuon.UI.Silver.ButtonStyle.Hollow);
                                        int btn_top = count_number * 30 + 10;
                                        if (btn_top > 639)
                                            online_device_sv.Height += 30;
                                        Canvas.SetLeft(btn, 70);
                                        Canvas.SetTop(btn, btn_top);
                                        online_device_sv.Children.Add(btn);

                                        System.Windows.Controls.Label label_online = new System.Windows.Controls.Label();
                                        label_online.Content = device_online_list[k][8];
                                        label_online.Width = 40;
                                        label_online.Height = 30;
                                        label_online.Foreground = btn.Foreground;
                                        label_online.VerticalContentAlignment = VerticalAlignment.Center;
                                        Canvas.SetLeft(label_online, 40);
                                        Canvas.SetTop(label_online, btn_top);
                                        online_device_sv.Children.Add(label_online);
                                        // The status label shares the button's row, so
                                        // count_number advances once per device.
                                        count_number++;
                                    }
                                }
                            }
                        }
                    }

                }
                catch (Exception ex)
                {
                    log_write.LogWrite(ex);
                    lock (err_data_list_lock)
                    {
                        err_data_list.Add("无法加载设备！将无法获得全部功能！ 错误代码：10002。\r\n时间：" + DateTime.Now.ToString("HH:mm:ss"));
                    }
                }
            }));
        }
        /// <summary>
        /// Sets the device whose tiles realtime_data_ref draws and the grid shape it fills. The
        /// grid is cleared at once, and tiles return on the realtime thread's next pass, up to
        /// three seconds later. Errors are queued as code 10003.
        /// </summary>
        private void onlioe_device_select_btn_click(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Windows.Controls.Button btn = sender as System.Windows.Controls.Button;
                if (btn != null)
                {
                    home_pie1_value_grid.Children.Clear();
                    currently_selected_device = btn.Content.ToString();
                    select_device_name_label.Content = currently_selected_device;
                    select_factor_number = 0;
                    // Counts the selected device's factors by their [1], the same test
                    // realtime_data_ref uses, so the grid has room for every tile it draws.
                    for (int i = 0; i < factor_online_list.Count; i++)
                    {
                        if (factor_online_list[i][1] == currently_selected_device)
                        {
                            select_factor_number++;
                        }
                    }
                    home_pie1_value_grid.ShowGridLines = true;
                    home_pie1_value_grid.RowDefinitions.Clear();
                    home_pie1_value_grid.ColumnDefinitions.Clear();
                    // Shape by factor count: up to 9 gives 3x3, 10 to 12 gives 3x4, 13 to 16 gives
                    // 4x4, and 17 to 20 gives 4x5. For example, 11 factors fill two rows of four
                    // and three cells of the third row.
                    if (select_factor_number <= 9)
                    {
                        select_factor_number_row = 3;
                        select_factor_number_col = 3;
                        for (int i = 0; i < select_factor_number_row; i++)
                        {
                            RowDefinition rd = new RowDefinition();
                            home_pie1_value_grid.RowDefinitions.Add(rd);
                        }
                        for (int i = 0; i < select_factor_number_col; i++)
                        {
                            ColumnDefinition cd = new ColumnDefinition();
                            home_pie1_value_grid.ColumnDefinitions.Add(cd);
                        }
                    }
                    else if (select_factor_number <= 12)
                    {
                        select_factor_number_row = 3;
                        select_factor_number_col = 4;
                        for (int i = 0; i < select_factor_number_row; i++)
                        {
                            RowDefinition rd = new RowDefinition();
                            home_pie1_value_grid.RowDefinitions.Add(rd);
                        }
                        for (int i = 0; i < select_factor_number_col; i++)
                        {
                            ColumnDefinition cd = new ColumnDefinition();
                            home_pie1_value_grid.ColumnDefinitions.Add(cd);
                        }
                    }
                    else if (select_factor_number <= 16)
                    {
                        select_factor_number_row = 4;
                        select_factor_number_col = 4;
                        for (int i = 0; i < select_factor_number_row; i++)
                        {
                            RowDefinition rd = new RowDefinition();
                            home_pie1_value_grid.RowDefinitions.Add(rd);
                        }
                        for (int i = 0; i < select_factor_number_col; i++)
                        {
                            ColumnDefinition cd = new ColumnDefinition();
                            home_pie1_value_grid.ColumnDefinitions.Add(cd);
                        }
                    }
                    else if (select_factor_number <= 20)
                    {
                        select_factor_number_row = 4;
                        select_factor_number_col = 5;
                        for (int i = 0; i < select_factor_number_row; i++)
                        {
                            RowDefinition rd = new RowDefinition();
                            home_pie1_value_grid.RowDefinitions.Add(rd);
                        }
                        for (int i = 0; i < select_factor_number_col; i++)
                        {
                            ColumnDefinition cd = new ColumnDefinition();
                            home_pie1_value_grid.ColumnDefinitions.Add(cd);
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                log_write.LogWrite(ex);
                lock (err_data_list_lock)
                {
                    err_data_list.Add("设备选择错误！ 错误代码：10003。\r\n时间：" + DateTime.Now.ToString("HH:mm:ss"));
                }
            }
        }
        /// <summary>
        /// Ticks once a second. It updates the clock, refreshes warnings and the device tree on
        /// ticks 0, 5, 10 and so on, then moves queued errors into the log list box.
        /// </summary>
        public void home_thread_ref()
        {
            int count = 0;
            while (true)
            {
                Thread.Sleep(1000);
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    sys_time_label.Content = DateTime.Now.ToString("yyyy年MM月dd日 HH:mm:ss");
                }));
                // count starts at 0, so the first refresh happens on the first tick, about one
                // second after the thread starts.
                if (count % 5 == 0)
                {
                    warning_ref();
                    device_grouping();
                }
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    // Reading and clearing under the lock means an error added by another thread
                    // meanwhile waits for the lock and shows on the next tick, instead of being
                    // wiped by Clear.
                    lock (err_data_list_lock)
                    {
                        if (err_data_list.Count > 0)
                        {
                            for (int i = 0; i < err_data_list.Count; i++)
                            {
                                // Messages over 30 characters get a line break in place of each
                                // full-width exclamation mark, splitting the text at those marks.
                                if (err_data_list[i].Length > 30)
                                {
                                    sys_log_data_listbox.Items.Add(new { text = err_data_list[i].Replace("！", "\r\n") });
                                }
                                else
                                {
                                    sys_log_data_listbox.Items.Add(new { text = err_data_list[i] });
                                }
                            }
                            err_data_list.Clear();
                            // Selecting the last item and scrolling to it keeps the newest entry
                            // in view.
                            sys_log_data_listbox.SelectedIndex = sys_log_data_listbox.Items.Count - 1;
                            sys_log_data_listbox.ScrollIntoView(sys_log_data_listbox.SelectedItem);
                        }
                    }

                }));
                count++;
            }
        }
        /// <summary>
        /// Called from home_thread_ref and after bulk handling. warning_list is read right after
        /// read_warning_fun. Each entry is added to warn_table_list only if no entry with the same
        /// number [2] is there, so repeated refreshes add nothing twice, and nothing is removed
        /// here.
        /// </summary>
        public void warning_ref()
        {
            try
            {
                mysql_read_write mysql_opration = new mysql_read_write();
                mysql_opration.read_warning_fun();
                for (int i = 0; i < warning_list.Count; i++)
                {
                    // One synchronous Invoke per entry. Because Invoke waits for the lambda to
                    // finish, the captured loop variable i still holds this entry's index when the
                    // lambda runs.
                    System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        bool exist_flag = false;
                        for (int j = 0; j < warn_table_list.Count; j++)
                        {
                            if (warn_table_list[j].number == warning_list[i][2])
                            {
                                exist_flag = true;
                                break;
                            }
                        }
                        if (exist_flag == false)
                        {
                            // The time text's space becomes a line break, so date and clock show
                            // on two lines.
                            warn_table_list.Add(new warn_data_bind()
                            {
                                text = warning_list[i][0],
                                time = warning_list[i][1].Replace(" ", "\r\n"),
                                number = warning_list[i][2]
                            });
                        }
                    }));
                }
            }
            catch (Exception ex)
            {
                log_write.LogWrite(ex);
                lock (err_data_list_lock)
                {
                    err_data_list.Add("报警信息无法刷新！ 错误代码：10004。\r\n时间：" + DateTime.Now.ToString("HH:mm:ss"));
                }
            }
        }

        /// <summary>
        /// Loops forever on its own background thread. Every three seconds it clears the tile grid
        /// and adds one tile per factor of the selected device, filling columns left to right and
        /// wrapping at select_factor_number_col. Each UI change goes through a synchronous Invoke,
        /// so display_row and display_col, changed inside the lambdas, advance in order. After an
        /// exception the error is queued as code 10005 and the loop starts again at once, skipping
        /// the sleep.
        /// </summary>
        private void realtime_data_ref()
        {
            while (true)
            {
                try
                {
                    int display_row = 0;
                    int display_col = 0;
                    System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        home_pie1_value_grid.Children.Clear();
                    }));
                    for (int i = 0; i < factor_online_list.Count; i++)
                    {
                        if (factor_online_list[i][1] == currently_selected_device)
                        {
                            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                System.Windows.Controls.Canvas canvas = new System.Windows.Controls.Canvas();
                                System.Windows.Controls.Label label_ch = new System.Windows.Controls.Label();
                                System.Windows.Controls.Label label_value = new System.Windows.Controls.Label();
                                System.Windows.Controls.Label label_threshold = new System.Windows.Controls.Label();
                                // 创建一个Image对象
                                System.Windows.Controls.Image image = new System.Windows.Controls.Image();
                                // Integer division sizes each tile. With 3 rows and 3 columns a
                                // tile is 145 by 260; with 4 rows and 5 columns it is 108 by 156,
                                // since 435/4 truncates.
                                canvas.Height = 435 / select_factor_number_row;
                                canvas.Width = 780 / select_factor_number_col;
                                BitmapImage imageSource = new BitmapImage();
                                // An image named after the factor [0] is tried first. If creating
                                // it throws, the generic gas image is used instead.
                                try
                                {
                                    imageSource = new BitmapImage(new Uri("pack://application:,,,/images/" + factor_online_list[i][0] + ".png"));
                                }
                                catch
                                {
                                    imageSource = new BitmapImage(new Uri("pack://application:,,,/images/气体.png"));
                                }
                                image.Source = imageSource;
                                // 设置Image的属性
                                image.Height = 50;
                                image.Width = 50;
                                Canvas.SetTop(image, 20);
                                Canvas.SetLeft(image, 10);
                                // 将Image添加到Canvas中
                                canvas.Children.Add(image);
                                // Only a [14] equal to the text true gives the tile a highlight
                                // background; other values leave the canvas without one.
                                if (factor_online_list[i][14] == "true")
                                {
                                    canvas.Background = (SolidColorBrush)new BrushConverter().ConvertFrom("#FFD3A323");
                                }
                                label_ch.Content = factor_online_list[i][0];
                                label_ch.Width = 100;
                                label_ch.FontSize = 20;
                                label_ch.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#FF5EF0FF");
                                label_ch.HorizontalContentAlignment = HorizontalAlignment.Left;
                                Canvas.SetTop(label_ch, 10);
                                Canvas.SetLeft(label_ch, 60);
                                // The value [13] is shown followed by the unit [2]. The threshold
                                // line below shows [10] and then [9], each with the unit.
                                label_value.Content = factor_online_list[i][13] + factor_online_list[i][2];
                                label_value.Width = 100;
                                label_value.FontSize = 18;
                                label_value.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#FF5EF0FF");
                                label_value.HorizontalContentAlignment = HorizontalAlignment.Left;
                                Canvas.SetTop(label_value, 50);
                                Canvas.SetLeft(label_value, 60);
                                label_threshold.Content = "阈值：" + factor_online_list[i][10] + factor_online_list[i][2] + " 到 " + factor_online_list[i][9] + factor_online_list[i][2];
                                label_threshold.Width = double.NaN;// 宽度自动适应内容 
                                label_threshold.FontSize = 10;
                                label_threshold.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#FF5EF0FF");
                                label_threshold.HorizontalContentAlignment = HorizontalAlignment.Left;
                                Canvas.SetTop(label_threshold, 80);
                                Canvas.SetLeft(label_threshold, 20);
                                canvas.Children.Add(label_ch);
                                canvas.Children.Add(label_value);
                                canvas.Children.Add(label_threshold);
                                // Tiles go into the cell given by the running row and column,
                                // which the lines after this advance for the next tile.
                                Grid.SetRow(canvas, display_row);
                                Grid.SetColumn(canvas, display_col);
                                home_pie1_value_grid.Children.Add(canvas);
                                display_col++;
                                if (display_col == select_factor_number_col)
                                {
                                    display_col = 0;
                                    display_row++;
                                }
                            }));
                        }
                    }
                    // The sleep sets the refresh period, so a new device selection shows after at
                    // most this wait.
                    Thread.Sleep(3000);
                }
                catch (Exception ex)
                {
                    log_write.LogWrite(ex);
                    lock (err_data_list_lock)
                    {
                        err_data_list.Add("界面实时数据无法更新！ 错误代码：10005。\r\n时间：" + DateTime.Now.ToString("HH:mm:ss"));
                    }
                }
            }
        }

        /// <summary>
        /// Toggles the lower panel between an enlarged view, which hides the tile area, and its
        /// normal strip at the bottom. The flag holds the current state, and the button image shows
        /// what the next click will do. Errors are queued as code 10006.
        /// </summary>
        private void Max_home3_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (home_pie3_max_flag == false)
                {
                    home_pie3_max_flag = true;
                    Max_home3_btn.Background = new ImageBrush() { ImageSource = new BitmapImage(new Uri("pack://application:,,,/images/min.png")) };
                    home_pie1.Visibility = Visibility.Hidden;
                    home_pie3.Height = 688;
                    device_history_data_canvas.Height = 643;
                    historuy_data_chart.Height = 556;
                    device_warn_canvas.Height = 643;
                    warn_data_listbox.Height = 643;
                    Canvas.SetTop(home_pie3, 70);

                }
                else if (home_pie3_max_flag == true)
                {
                    home_pie3_max_flag = false;
                    Max_home3_btn.Background = new ImageBrush() { ImageSource = new BitmapImage(new Uri("pack://application:,,,/images/max.png")) };
                    home_pie1.Visibility = Visibility.Visible;
                    home_pie3.Height = 180;
                    device_history_data_canvas.Height = 135;
                    historuy_data_chart.Height = 90;
                    device_warn_canvas.Height = 135;
                    warn_data_listbox.Height = 135;
                    Canvas.SetTop(home_pie3, 578);
                }
            }
            catch (Exception ex)
            {
                log_write.LogWrite(ex);
                lock (err_data_list_lock)
                {
                    err_data_list.Add("其他异常！ 错误代码：10006。\r\n时间：" + DateTime.Now.ToString("HH:mm:ss"));
                }
            }
        }


        /// <summary>
        /// Selects the history data view. The search button then queries history_data for one
        /// device under the 360-hour limit.
        /// </summary>
        private void history_data_check_click(object sender, RoutedEventArgs e)
        {
            home_pie3_display_page = 2;
            device_history_data_canvas.Visibility = Visibility.Visible;
            device_warn_canvas.Visibility = Visibility.Hidden;
            history_data_device_name_combobox.Visibility = Visibility.Visible;
            history_data_factor_name_combobox.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// Selects the warning history view. The device and factor comboboxes are collapsed because
        /// the warning query uses only the time range.
        /// </summary>
        private void history_warn_check_click(object sender, RoutedEventArgs e)
        {
            home_pie3_display_page = 3;
            device_warn_canvas.Visibility = Visibility.Visible;
            device_history_data_canvas.Visibility = Visibility.Hidden;
            history_data_device_name_combobox.Visibility = Visibility.Collapsed;
            history_data_factor_name_combobox.Visibility = Visibility.Collapsed;
        }
        /// <summary>
        /// Shown modeless, and each click creates a new window.
        /// </summary>
        private void admin_management_click(object sender, RoutedEventArgs e)
        {
            device_set ui = new device_set();
            ui.Show();
        }
        /// <summary>
        /// Also modeless; each click opens another settings window.
        /// </summary>
        private void set_click(object sender, RoutedEventArgs e)
        {
            set_system ui = new set_system();
            ui.Show();
        }
        /// <summary>
        /// Moves the page forward and relies on history_chart_ref to pull an index past the end
        /// back and report it.
        /// </summary>
        private void next_history_data_click(object sender, RoutedEventArgs e)
        {
            histroy_data_query_data_index++;
            history_chart_ref();
        }
        /// <summary>
        /// Moves the page back; history_chart_ref pulls an index below zero back to page 0.
        /// </summary>
        private void last_history_data_click(object sender, RoutedEventArgs e)
        {
            histroy_data_query_data_index--;
            history_chart_ref();
        }

        /// <summary>
        /// Redraws the chart from the current page. It clears the series and labels, then for up to
        /// 1200 rows takes the column of the chosen factor. The factor combobox's SelectedIndex
        /// plus one is the column, because column 0 holds the time, so index 0 reads [1]. Rows
        /// whose value is null add neither a point nor a label, which keeps both lists aligned. The
        /// page label shows current and last index, for example 0/2 for three pages.
        /// </summary>
        private void history_chart_ref()
        {
            try
            {
                // With no pages the user is told, and the chart keeps what it showed before.
                if (histroy_data_query_data.Count == 0)
                {
                    System.Windows.MessageBox.Show("没有查询到数据！");
                    return;
                }
                // An index outside the page range is pulled back to the nearest end and the chart
                // is left unchanged. Next and previous rely on this.
                if (histroy_data_query_data_index > histroy_data_query_data.Count - 1)
                {
                    histroy_data_query_data_index = histroy_data_query_data.Count - 1;
                    System.Windows.MessageBox.Show("已经是最后一页了！");
                    return;
                }
                if (histroy_data_query_data_index < 0)
                {
                    histroy_data_query_data_index = 0;
                    System.Windows.MessageBox.Show("已经是第一页了！");
                    return;
                }
                (SeriesCollection_data[0].Values as IList).Clear();
                Labels_data.Clear();
                // 1200 is the page size used by query_history_data; the break inside handles a
                // shorter last page.
                for (int i = 0; i < 1200; i++)
                {
                    if (i >= histroy_data_query_data[histroy_data_query_data_index].Count)
                        break;
                    if (histroy_data_query_data[histroy_data_query_data_index][i][history_data_factor_name_combobox.SelectedIndex + 1] != null)
                    {
                        (SeriesCollection_data[0].Values as IList).Add((double)histroy_data_query_data[histroy_data_query_data_index][i][history_data_factor_name_combobox.SelectedIndex + 1]);
                        Labels_data.Add((string)histroy_data_query_data[histroy_data_query_data_index][i][0]);
                    }
                }
                // The interval label uses the first and last plotted times. If every row of the
                // page is null for this factor, the label keeps its old text.
                if (Labels_data.Count > 0)
                {
                    history_data_time_interval_label.Content = Labels_data[0] + "  --  " + Labels_data.Last();
                }
                history_data_show_page.Content = histroy_data_query_data_index.ToString() + "/" + (histroy_data_query_data.Count - 1).ToString();
            }
            catch (Exception ex)
            {
                log_write.LogWrite(ex);
                lock (err_data_list_lock)
                {
                    err_data_list.Add("翻页失败！ 错误代码：10007。\r\n时间：" + DateTime.Now.ToString("HH:mm:ss"));
                }
            }

        }



        /// <summary>
        /// Exposed as properties, and the window is made its own DataContext, so these can be bound
        /// by path. Both are created in search_history_chart_init and are null until it runs.
        /// </summary>
        public SeriesCollection SeriesCollection_data { get; set; }
        public List<string> Labels_data { get; set; }

        /// <summary>
        /// Creates the single line series that history_chart_ref fills, straight and without
        /// points, and makes the window its own DataContext. It runs through Invoke because
        /// sys_init_wait calls it from a pool thread.
        /// </summary>
        public void search_history_chart_init()
        {
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                LineSeries history_line_series = new LineSeries()
                {
                    Title = "",
                    LineSmoothness = 0, // 设置线条为直线
                    PointGeometry = null, // 设置点的形状为null表示没有点
                };
                Labels_data = new List<string>();
                history_line_series.Values = new ChartValues<double>(); // 初始值为空
                SeriesCollection_data = new SeriesCollection(); // 初始值为空
                SeriesCollection_data.Add(history_line_series);
                this.DataContext = this;
            }));
        }


        /// <summary>
        /// query_btn_flag refuses a second click while a query thread runs. The span is checked
        /// first, refusing an end before the start, and then home_pie3_display_page picks the
        /// table, the span limit and the thread. The MySqlCommand is built here without a
        /// connection, and the thread opens its own. Values are passed as parameters, with the
        /// times as their ToString text. Errors are queued as code 10012.
        /// </summary>
        private void search_history_data_check_click(object sender, RoutedEventArgs e)
        {
            if (query_btn_flag)
            {
                System.Windows.MessageBox.Show("正在查询！");
            }
            else
            {
                query_btn_flag = true;
                try
                {
                    TimeSpan timeStep = history_data_end_time_date.SelectedDateTime - history_data_star_time_date.SelectedDateTime;
                    if (timeStep.TotalSeconds < 0)
                    {
                        query_btn_flag = false;
                        System.Windows.MessageBox.Show("结束时间小于开始时间！请重新设置！");
                        return;
                    }
                    if (home_pie3_display_page == 2)
                    {
                        // TotalHours includes fractions, so a span of 360 hours and one second is
                        // refused.
                        if (timeStep.TotalHours > 360)
                        {
                            query_btn_flag = false;
                            System.Windows.MessageBox.Show("查询时间请不要超过360小时（15天）！避免出现卡顿！");
                            return;
                        }
                        // An empty factor text is refused because history_chart_ref picks the
                        // column from this combobox's selection.
                        if (history_data_factor_name_combobox.Text == "")
                        {
                            query_btn_flag = false;
                            System.Windows.MessageBox.Show("请选择查询的因子！");
                            return;
                        }
                        MySqlCommand mysql_cmd = new MySqlCommand("select * from history_data where 设备名称=@device_name and 时间>@start_time and 时间<@end_time");
                        mysql_cmd.Parameters.AddWithValue("@device_name", history_data_device_name_combobox.Text);
                        mysql_cmd.Parameters.AddWithValue("@start_time", history_data_star_time_date.SelectedDateTime.ToString());
                        mysql_cmd.Parameters.AddWithValue("@end_time", history_data_end_time_date.SelectedDateTime.ToString());
                        // The bar is reset before the thread starts; query_history_data advances
                        // it per full page and sets it to 100 at the end.
                        history_read_progress.Value = 0;
                        Thread query_thread = new Thread(query_history_data);
                        query_thread.Start(mysql_cmd);
                    }
                    if (home_pie3_display_page == 3)
                    {
                        if (timeStep.TotalHours > 720)
                        {
                            query_btn_flag = false;
                            System.Windows.MessageBox.Show("查询时间请不要超过720小时（30天）！避免出现卡顿！");
                            return;
                        }
                        MySqlCommand mysql_cmd = new MySqlCommand("select * from warning where time>@start_time and time<@end_time;");
                        mysql_cmd.Parameters.AddWithValue("@start_time", history_data_star_time_date.SelectedDateTime.ToString());
                        mysql_cmd.Parameters.AddWithValue("@end_time", history_data_end_time_date.SelectedDateTime.ToString());
                        // The list is cleared now so stale rows vanish at once; the thread clears
                        // it again before filling it.
                        warn_data_listbox.Items.Clear();
                        Thread query_thread = new Thread(warning_listbox_ref);
                        query_thread.Start(mysql_cmd);
                    }
                }
                catch (Exception ex)
                {
                    query_btn_flag = false;
                    log_write.LogWrite(ex);
                    lock (err_data_list_lock)
                    {
                        err_data_list.Add("历史数据查询失败！ 错误代码：10012。\r\n时间：" + DateTime.Now.ToString("HH:mm:ss"));
                    }
                    System.Windows.MessageBox.Show("查询错误！请检查填写是否有误，或与管理员联系！");
                }
            }

        }
        /// <summary>
        /// Runs on its own thread with the command from search_history_data_check_click. It
        /// attaches a new connection, reads the text and time of each row into a list, then fills
        /// the list box in one Invoke. The flag is cleared on success and on failure, so the search
        /// button works again either way. Errors are queued as code 10009.
        /// </summary>
        public void warning_listbox_ref(object sql_cmd)
        {
            try
            {
                using MySqlConnection conn = new MySqlConnection(connetStr);
                conn.Open();
                MySqlCommand cmd = (MySqlCommand)sql_cmd;
                cmd.Connection = conn;
                using MySqlDataReader dataReader = cmd.ExecuteReader();
                // Rows are gathered first so the UI thread is entered once rather than once per
                // row.
                List<string[]> result = new List<string[]>();
                while (dataReader.Read())
                {
                    string[] current_data = new string[2];
                    current_data[0] = dataReader.GetString("text");
                    current_data[1] = dataReader.GetString("time");
                    result.Add(current_data);
                }
                dataReader.Close();
                conn.Close();
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    warn_data_listbox.Items.Clear();
                    for (int i = 0; i < result.Count; i++)
                    {
                        warn_data_listbox.Items.Add(new { text = result[i][0], time = result[i][1] });
                    }
                }));
                query_btn_flag = false;
            }
            catch (Exception ex)
            {
                query_btn_flag = false;
                log_write.LogWrite(ex);
                lock (err_data_list_lock)
                {
                    err_data_list.Add("历史报警刷新失败！ 错误代码：10009。\r\n时间：" + DateTime.Now.ToString("HH:mm:ss"));
                }
            }

        }
        /// <summary>
        /// Runs on its own thread. Rows are read in query order into object[32] arrays: [0] holds
        /// the time text, [1] to [19] one factor column each with null where the database holds
        /// NULL, and slots 20 to 31 stay null. Every 1200 rows a copy of the page is stored and the
        /// buffer is reused, and a final partial page is added after the loop, so 2500 rows give
        /// pages of 1200, 1200 and 100. Errors are queued as code 10010.
        /// </summary>
        public void query_history_data(object sql_cmd)
        {
            try
            {
                // Earlier results are dropped before reading, so pages from two queries never mix.
                histroy_data_query_data.Clear();
                using MySqlConnection conn = new MySqlConnection(connetStr);
                conn.Open();
                MySqlCommand cmd = (MySqlCommand)sql_cmd;
                cmd.Connection = conn;
                using MySqlDataReader dataReader = cmd.ExecuteReader();
                List<object[]> current_data = new List<object[]>();
                while (dataReader.Read())
                {
                    object[] serachdata = new object[32];
                    serachdata[0] = dataReader.GetString("时间");
                    // Each column is checked for DBNull before GetDouble, which would throw on
                    // NULL. The null slot is skipped by the chart and exported as 无数据.
                    if (dataReader["温度"] == DBNull.Value)
                    {
                        serachdata[1] = null;
                    }
                    else
                    {
                        serachdata[1] = dataReader.GetDouble("温度");
                    }
                    if (dataReader["湿度"] == DBNull.Value)
                    {
                        serachdata[2] = null;
                    }
                    else
                    {
                        serachdata[2] = dataReader.GetDouble("湿度");
                    }
                    if (dataReader["噪音"] == DBNull.Value)
                    {
                        serachdata[3] = null;
                    }
                    else
                    {
                        serachdata[3] = dataReader.GetDouble("噪音");
                    }
                    if (dataReader["PM2.5"] == DBNull.Value)
                    {
                        serachdata[4] = null;
                    }
                    else
                    {
                        serachdata[4] = dataReader.GetDouble("PM2.5");
                    }
                    if (dataReader["PM10"] == DBNull.Value)
                    {
                        serachdata[5] = null;
                    }
                    else
                    {
                        serachdata[5] = dataReader.GetDouble("PM10");
                    }
                    if (dataReader["TSP"] == DBNull.Value)
                    {
                        serachdata[6] = null;
                    }
                    else
                    {
                        serachdata[6] = dataReader.GetDouble("TSP");
                    }
                    if (dataReader["大气压"] == DBNull.Value)
                    {
                        serachdata[7] = null;
                    }
                    else
                    {
                        serachdata[7] = dataReader.GetDouble("大气压");
                    }
                    if (dataReader["风速"] == DBNull.Value)
                    {
                        serachdata[8] = null;
                    }
                    else
                    {
                        serachdata[8] = dataReader.GetDouble("风速");
                    }
                    if (dataReader["风向"] == DBNull.Value)
                    {
                        serachdata[9] = null;
                    }
                    else
                    {
                        serachdata[9] = dataReader.GetDouble("风向");
                    }
                    if (dataReader["氧气"] == DBNull.Value)
                    {
                        serachdata[10] = null;
                    }
                    else
                    {
                        serachdata[10] = dataReader.GetDouble("氧气");
                    }
                    if (dataReader["甲烷"] == DBNull.Value)
                    {
                        serachdata[11] = null;
                    }
                    else
                    {
                        serachdata[11] = dataReader.GetDouble("甲烷");
                    }
                    if (dataReader["一氧化碳"] == DBNull.Value)
                    {
                        serachdata[12] = null;
                    }
                    else
                    {
                        serachdata[12] = dataReader.GetDouble("一氧化碳");
                    }
                    if (dataReader["硫化氢"] == DBNull.Value)
                    {
                        serachdata[13] = null;
                    }
                    else
                    {
                        serachdata[13] = dataReader.GetDouble("硫化氢");
                    }
                    if (dataReader["二氧化碳"] == DBNull.Value)
                    {
                        serachdata[14] = null;
                    }
                    else
                    {
                        serachdata[14] = dataReader.GetDouble("二氧化碳");
                    }
                    if (dataReader["二氧化硫"] == DBNull.Value)
                    {
                        serachdata[15] = null;
                    }
                    else
                    {
                        serachdata[15] = dataReader.GetDouble("二氧化硫");
                    }
                    if (dataReader["氨气"] == DBNull.Value)
                    {
                        serachdata[16] = null;
                    }
                    else
                    {
                        serachdata[16] = dataReader.GetDouble("氨气");
                    }
                    if (dataReader["一氧化氮"] == DBNull.Value)
                    {
                        serachdata[17] = null;
                    }
                    else
                    {
                        serachdata[17] = dataReader.GetDouble("一氧化氮");
                    }
                    if (dataReader["光照"] == DBNull.Value)
                    {
                        serachdata[18] = null;
                    }
                    else
                    {
                        serachdata[18] = dataReader.GetDouble("光照");
                    }
                    if (dataReader["负压"] == DBNull.Value)
                    {
                        serachdata[19] = null;
                    }
                    else
                    {
                        serachdata[19] = dataReader.GetDouble("负压");
                    }
                    current_data.Add(serachdata);
                    // BeginInvoke lets reading go on without waiting for the UI. The bar moves one
                    // step per full page and stops at 80, leaving the jump to 100 for the end.
                    if (current_data.Count == 1200)
                    {
                        System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            if (history_read_progress.Value < 80)
                            {
                                history_read_progress.Value++;
                            }
                        }));
                        // A copy is stored because current_data is cleared and reused for the next
                        // page.
                        histroy_data_query_data.Add(new List<object[]>(current_data));
                        current_data.Clear();
                    }
                }
                // Count > 0 avoids an empty last page; a full buffer was already stored inside the
                // loop.
                if (current_data.Count < 1200 && current_data.Count > 0)
                {
                    histroy_data_query_data.Add(new List<object[]>(current_data));
                }
                // The chart is redrawn on the UI thread from page 0. With no rows at all,
                // history_chart_ref reports that nothing was found.
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    history_read_progress.Value = 100;
                    histroy_data_query_data_index = 0;
                    history_chart_ref();
                }));
                // MessageBox.Show waits until the message is closed, so the flag is cleared only
                // after that.
                System.Windows.MessageBox.Show("查询完成！");
                query_btn_flag = false;
            }
            catch (Exception ex)
            {
                query_btn_flag = false;
                log_write.LogWrite(ex);
                lock (err_data_list_lock)
                {
                    err_data_list.Add("历史数据后台读取失败！ 错误代码：10010。\r\n时间：" + DateTime.Now.ToString("HH:mm:ss"));
                }
            }
        }
        /// <summary>
        /// Parses the typed page; text that is not a number is refused with the same message as an
        /// out-of-range page.
        /// </summary>
        private void goto_history_data_click(object sender, RoutedEventArgs e)
        {
            int page;
            // Only pages 0 to count-1 exist, as the page label counts them.
            if (!int.TryParse(goto_page_textbox.Text, out page) || page < 0 || page > histroy_data_query_data.Count - 1)
            {
                System.Windows.MessageBox.Show("跳转页数超过最大页数，请重新填写！");
            }
            else
            {
                histroy_data_query_data_index = page;
                history_chart_ref();
            }
        }

        /// <summary>
        /// out_put_flag stops a second export while one is pending or running. It is cleared if the
        /// dialog is cancelled, or by write_excel when it ends. The export runs on a new thread
        /// with the chosen path.
        /// </summary>
        private void output_excel_data_click(object sender, RoutedEventArgs e)
        {
            if (out_put_flag == false)
            {
                out_put_flag = true;
                Microsoft.Win32.SaveFileDialog sfd = new Microsoft.Win32.SaveFileDialog();
                //设置文件类型
                sfd.DefaultExt = "xls";
                sfd.Filter = "Excel 文件|*.xls";
                //设置默认文件名（可选）
                sfd.FileName = "环境监测历史数据";
                //按下确定选择的按钮
                bool? dialog_result = sfd.ShowDialog();
                if (dialog_result == true)
                {
                    //获得文件路径
                    string localFilePath = sfd.FileName;
                    Thread export_thread = new Thread(write_excel);
                    export_thread.Start(localFilePath);
                }
                else
                {
                    out_put_flag = false;
                }
            }
        }
        /// <summary>
        /// Writes every stored page as tab-separated text, one line per row, in the gb2312
        /// encoding, into the file chosen by the user under an .xls name. The whole text is built
        /// in memory first and written once. With no query run the file is left empty. On an
        /// exception its message is shown and the flag is cleared.
        /// </summary>
        public void write_excel(object path)
        {
            try
            {
                StreamWriter fileWriter = new StreamWriter((string)path, false, Encoding.GetEncoding("gb2312"));
                StringBuilder builder = new StringBuilder();
                for (int j = 0; j < histroy_data_query_data.Count; j++)
                {
                    for (int i = 0; i < histroy_data_query_data[j].Count; i++)
                    {
                        // Columns 0 to 19 are written, the slots that query_history_data fills.
                        for (int k = 0; k < 20; k++)
                        {
                            if (histroy_data_query_data[j][i][k] != null)
                            {
                                builder.Append(histroy_data_query_data[j][i][k].ToString() + "\t");
                            }
                            else
                            {
                                // Null slots, whether from NULL columns or the unused slots, are
                                // written as 无数据 so each line keeps 20 fields.
                                builder.Append("无数据" + "\t");
                            }
                        }
                        builder.Append(Environment.NewLine);
                    }
                }
                fileWriter.Write(builder.ToString());
                fileWriter.Flush();
                fileWriter.Close();
                System.Windows.MessageBox.Show("导出完成！");
                out_put_flag = false;
            }
            catch (Exception ex)
            {
                out_put_flag = false;
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Clears the shown warnings, marks every warning row still 未处理 as 已处理 in the database,
        /// then calls warning_ref to rebuild the list from what read_warning_fun returns. Errors
        /// are queued as code 10011 and the user is told to retry.
        /// </summary>
        private void all_dispose_warning_click(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    warn_table_list.Clear();
                }));
                string mysql_cmd = "update warning set result='已处理' where result='未处理';";
                mysql_read_write mysql_opration = new mysql_read_write();
                mysql_opration.write_mysql(mysql_cmd);
                warning_ref();
            }
            catch (Exception ex)
            {
                log_write.LogWrite(ex);
                lock (err_data_list_lock)
                {
                    err_data_list.Add("报警数据处理失败！ 错误代码：10011。\r\n时间：" + DateTime.Now.ToString("HH:mm:ss"));
                }
                System.Windows.MessageBox.Show("处理失败！请重试！");
            }

        }
        /// <summary>
        /// Exits only on Yes. Environment.Exit ends the process along with all of its threads.
        /// </summary>
        private void shut_dawn_click(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show("确定退出吗?", "气体监测", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes) == MessageBoxResult.Yes) { Environment.Exit(0); }
        }

        /// <summary>
        /// Maximizes by hand to the work area, which leaves the taskbar uncovered, and restores the
        /// saved bounds. rcnormal is saved only on the maximize step, so restoring returns the
        /// window to where it was before.
        /// </summary>
        private void window_changed_click(object sender, RoutedEventArgs e)
        {
            if (max_windows_size == false)
            {
                //最大化操作  
                max_windows_size = true;
                rcnormal = new Rect(this.Left, this.Top, this.Width, this.Height);//保存下当前位置与大小  
                this.Left = 0;//设置位置  
                this.Top = 0;
                System.Windows.Rect rc = SystemParameters.WorkArea;//获取工作区大小  
                this.Width = rc.Width;
                this.Height = rc.Height;
            }
            else
            {

                max_windows_size = false;
                this.Left = rcnormal.Left;
                this.Top = rcnormal.Top;
                this.Width = rcnormal.Width;
                this.Height = rcnormal.Height;
            }
        }

        /// <summary>
        /// A minimized window is also set to Hidden.
        /// </summary>
        private void MainWindow_StateChanged(object sender, EventArgs e)
        {
            if (this.WindowState == WindowState.Minimized)
            {
                this.Visibility = Visibility.Hidden;
            }
        }

        private void minimize_click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// Lets the window be dragged by its title area. DragMove is called only while the left
        /// button is down, which it requires.
        /// </summary>
        private void MainTitle_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }
    }
}
