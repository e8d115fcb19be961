/*
 * Settings window that loads values from MainWindow.sys_set_data into its controls and shows the
 * machine code. Saving builds a new set_data, adds or removes a registry Run entry, writes
 * config_file.json next to the executable and exits, so new values apply only after a restart.
 * Activation checks the entered code against the machine code and a time window, then writes an
 * encrypted record and also exits.
 */
using Newtonsoft.Json;
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Microsoft.Win32;
using System.IO;

namespace 气体监测上位机
{
    /// <summary>
    /// set_system.xaml 的交互逻辑
    /// </summary>
    public partial class set_system : Window
    {
        public set_system()
        {
            InitializeComponent();

            //load data
            set_title.Text = MainWindow.sys_set_data.home_title;
            // Only the exact text "true" checks the box; any other value, including null, leaves
            // it untouched here.
            if (MainWindow.sys_set_data.start_up == "true")
                start_up_check.IsChecked = true;
            platform_name_textbox.Text = MainWindow.sys_set_data.platform_name;
            platform_ip_textbox.Text = MainWindow.sys_set_data.platform_ip;
            platform_port_textbox.Text = MainWindow.sys_set_data.platform_port;

            try
            {
                active active_ = new active();
                string machine_code_ = active_.byteToHexStr(active_.get_machine_code());
                // Inserts a dash after every run of four word characters and trims the trailing
                // dash, e.g. "ABCD1234EF" becomes "ABCD-1234-EF".
                var machine_code_show = Regex.Replace(machine_code_, "(\\w{4})", "$1-").Trim(new char[] { '-' });
                machine_code_text.Text = machine_code_show;
            }
            catch {
                machine_code_text.Text = "无法读取机器码！";
            }
        }

        //save setting data
        private void save_set_data_click(object sender, RoutedEventArgs e)
        {
            set_data set_data_temp = new set_data();
            set_data_temp.home_title = set_title.Text;
            set_data_temp.platform_name = platform_name_textbox.Text;
            set_data_temp.platform_ip = platform_ip_textbox.Text;
            set_data_temp.platform_port = platform_port_textbox.Text;
            if (start_up_check.IsChecked == true)
                set_data_temp.start_up = "true";
            else
                set_data_temp.start_up = "false";

            // Both branches return early when the executable is missing, so the settings file is
            // then not written.
            if (start_up_check.IsChecked == true)
            {
                var starupPath = AppDomain.CurrentDomain.BaseDirectory + "隧道施工安全管理系统.exe";
                if (!File.Exists(starupPath))
                {
                    return;
                }
                // The registry value name is the part after the last backslash, and its data is
                // the full path.
                var withoutPath = starupPath.Substring(starupPath.LastIndexOf(@"\") + 1);
                var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", true);
                if (key == null)
                    key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run");
                key.SetValue(withoutPath, starupPath);
            }
            else
            {
                var starupPath = AppDomain.CurrentDomain.BaseDirectory + "隧道施工安全管理系统.exe";
                if (!File.Exists(starupPath))
                {
                    return;
                }
                var withoutPath = starupPath.Substring(starupPath.LastIndexOf(@"\") + 1);
                var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", true);
                if (key == null)
                    key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run");
                // Passing false makes deletion a no-op when the value is absent instead of
                // throwing.
                key.DeleteValue(withoutPath, false);
            }

            string config_file_string = JsonConvert.SerializeObject(set_data_temp);
            File.WriteAllText(AppDomain.CurrentDomain.BaseDirectory + "config_file.json", config_file_string);
            MessageBox.Show("设置成功！请手动重启！");
            System.Environment.Exit(0);
        }

        //active
        private void active_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                verify_js verifyJS = new verify_js();
                active active_ = new active();

                // Dashes and spaces are removed first, so the code can be typed in the same
                // grouped form as the shown machine code.
                string active_key = active_code_text.Text.Replace("-", "").Replace(" ", "");//激活码
                byte[] active_byte = active_.strToToHexByte(active_key);
                byte[] byte_jqm = active_.get_machine_code();//机器码
                int jqm_sum = 0;
                for (int iz = 0; iz < byte_jqm.Length; iz++)
                {
                    jqm_sum = jqm_sum + byte_jqm[iz];
                }
                // Bytes 0 to 7 are XORed with byte 8, so the code needs at least nine bytes; a
                // shorter one throws into the catch.
                for (int i = 0; i < 8; i++)
                {
                    active_byte[i] = (byte)(active_byte[i] ^ active_byte[8]);
                }

                // Bytes 0 and 1 form a 16-bit value that must equal the sum of the machine-code
                // bytes, e.g. a sum of 0x1234 needs 0x12 then 0x34.
                if (jqm_sum == ((active_byte[0] << 8) | (active_byte[1])))
                {
                    string time_start = (0x700 | active_byte[2]).ToString() + "-" + (active_byte[3] - 26).ToString() + "-" + (active_byte[4] - 84).ToString() + " " + (active_byte[5] - 51).ToString() + ":00:00";
                    DateTime datetime_start = Convert.ToDateTime(time_start);
                    // Hours since the built time are truncated to int and must lie in 0 to 24
                    // inclusive; an unparseable date throws into the catch.
                    int dif_time = (int)(DateTime.Now - datetime_start).TotalHours;
                    if ((dif_time >= 0) && (dif_time <= 24))
                    {
                        verifyJS.a1 = active_.byteToHexStr(active_.get_machine_code());
                        verifyJS.a2 = DateTime.Now.AddSeconds(-10).ToString();
                        verifyJS.a3 = DateTime.Now.ToString();
                        // Bytes 6 and 7 give a day count added to now, e.g. 0x01 and 0x6D give 365
                        // days.
                        verifyJS.a4 = DateTime.Now.AddDays((active_byte[6] << 8) | active_byte[7]).ToString();
                        verifyJS.a5 = active_.EncryptDES(verifyJS.a1 + verifyJS.a2 + verifyJS.a3 + verifyJS.a4, "<DESKEY>");
                        string verifyJS_string = JsonConvert.SerializeObject(verifyJS);

                        // The whole serialized record is encrypted again and written to the common
                        // application data folder.
                        File.WriteAllText(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData).ToString() + "\\home-json.json",
                                       active_.EncryptDES(verifyJS_string, "<DESKEY>"));
                        MessageBox.Show("激活成功！请重启！");
                        System.Environment.Exit(0);
                    }
                }
                // Reached when the sum check or the time window fails, since success exits first.
                MessageBox.Show("激活失败！\r\n激活失败！");
            }
            catch
            {
                MessageBox.Show("无法激活！");
            }
        }

    }
}
