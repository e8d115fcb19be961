/*
 * A dialog that adds one monitoring factor row to the factor table for the device, region and
 * project currently chosen in MainWindow, read from its static fields device_name_edit,
 * region_name_edit and project_name_edit. Picking a known factor name fills the unit, register
 * address, length, two arithmetic steps and alarm limits from a built-in preset table, and the
 * user can still edit them before saving. Saving inserts every textbox string as it stands; the
 * monitor later parses these strings with int.Parse and double.Parse.
 */
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace 气体监测上位机
{
    /// <summary>
    /// factor_set_page.xaml 的交互逻辑
    /// </summary>
    public partial class factor_set_page : Window
    {
        /// <summary>
        /// The device label is filled once here, so the factor is saved under the device selected
        /// when the window opened, even if MainWindow's field changes later.
        /// </summary>
        public factor_set_page()
        {
            // 初始化当前窗口样式
            InitializeComponent();
            // 设置窗口显示样式
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            // 获取当前子页面设备名称
            at_device_label.Content = MainWindow.device_name_edit;
        }

        /// <summary>
        /// Opens its own connection for this one insert, and the using declaration disposes it when
        /// the method leaves. Only MySqlException is caught, so on a failed insert the window stays
        /// open with a message, and Close runs only after ExecuteNonQuery returns.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using MySqlConnection mycon = new MySqlConnection(MainWindow.connetStr);
                mycon.Open();
                MySqlCommand cmd = new MySqlCommand("insert into factor(因子名称,设备名,因子单位,因子地址,长度,运算符1,运算值1,运算符2,运算值2,上限,下限,区域,项目名称) values(@factor_name,@device_name,@factor_unit,@factor_address,@factor_len,@factor_symbol1,@factor_value1,@factor_symbol2,@factor_value2,@factor_upper,@factor_floor,@region_name,@project_name)", mycon);
                cmd.Parameters.AddWithValue("@factor_name", factor_name_textbox.Text);
                // Taken from the label so it matches what the user saw; null label content becomes
                // an empty string.
                cmd.Parameters.AddWithValue("@device_name", at_device_label.Content?.ToString() ?? "");
                cmd.Parameters.AddWithValue("@factor_unit", factor_unit_textbox.Text);
                cmd.Parameters.AddWithValue("@factor_address", factor_address_textbox.Text);
                cmd.Parameters.AddWithValue("@factor_len", factor_len_textbox.Text);
                cmd.Parameters.AddWithValue("@factor_symbol1", factor_symbol1_textbox1.Text);
                cmd.Parameters.AddWithValue("@factor_value1", factor_value1_textbox.Text);
                cmd.Parameters.AddWithValue("@factor_symbol2", factor_symbol2_textbox.Text);
                cmd.Parameters.AddWithValue("@factor_value2", factor_value2_textbox.Text);
                cmd.Parameters.AddWithValue("@factor_upper", factor_upper_textbox.Text);
                cmd.Parameters.AddWithValue("@factor_floor", factor_floor_textbox.Text);
                cmd.Parameters.AddWithValue("@region_name", MainWindow.region_name_edit ?? "");
                cmd.Parameters.AddWithValue("@project_name", MainWindow.project_name_edit ?? "");
                cmd.ExecuteNonQuery();
                mycon.Close();
                Close();
            }
            catch (MySqlException err)
            {
                if (err.Number == 1062)//插入已存在因子时错误收集。1062是唯一区分项重复错误。
                {
                    MessageBox.Show("因子已存在！无法添加相同因子！");
                }
                else
                {
                    MessageBox.Show("因子添加失败！");
                }
            }
        }

        /// <summary>
        /// Looks up factor_name_textbox.Text in the preset table and, on an exact match, copies
        /// fields 1 to 9 into the textboxes; if nothing matches, the fields keep their contents.
        /// Example: "氧气" sets unit %VOL, address 11, length 1, step one "/" 10, step two "null" 1,
        /// lower limit 19.5 and upper limit 23.5, so a raw register value of 209 later becomes 20.9
        /// in monitor.operator_count.
        /// </summary>
        private void monitor_factor_name_combobox_dropdownclosed(object sender, EventArgs e)
        {
            List<string[]> factor_list = new List<string[]>();
            // Each row holds name, unit, register address, register count, operator 1, value 1,
            // operator 2, value 2, lower limit and upper limit, in that order; the limits come
            // lower first, unlike the insert's column order.
            factor_list.Add(new string[] { "氧气", "%VOL", "11", "1", "/", "10", "null", "1", "19.5", "23.5" });
            factor_list.Add(new string[] { "甲烷", "%LEL", "12", "1", "/", "1", "null", "1", "0", "20" });
            factor_list.Add(new string[] { "一氧化碳", "PPM", "13", "1", "/", "1", "null", "1", "0", "16" });
            factor_list.Add(new string[] { "硫化氢", "PPM", "14", "1", "/", "10", "null", "1", "0", "6.5" });
            factor_list.Add(new string[] { "二氧化碳", "PPM", "15", "1", "/", "1", "null", "1", "0", "1000" });
            factor_list.Add(new string[] { "二氧化硫", "PPM", "16", "1", "/", "1", "null", "1", "0", "3.5" });
            factor_list.Add(new string[] { "氨气", "PPM", "17", "1", "/", "100", "null", "1", "0", "25" });
            factor_list.Add(new string[] { "一氧化氮", "PPM", "18", "1", "/", "100", "null", "1", "0", "11" });
            factor_list.Add(new string[] { "二氧化氮", "PPM", "21", "1", "/", "100", "null", "1", "0", "11" });
            factor_list.Add(new string[] { "温度", "℃", "1", "1", "/", "100", "null", "1", "0", "36" });
            factor_list.Add(new string[] { "湿度", "%", "2", "1", "/", "100", "null", "1", "0", "80" });
            factor_list.Add(new string[] { "噪音", "dB", "3", "1", "/", "10", "null", "1", "0", "100" });
            factor_list.Add(new string[] { "PM2.5", "mg/m³", "4", "1", "/", "1", "null", "1", "0", "1000" });
            factor_list.Add(new string[] { "PM10", "mg/m³", "5", "1", "/", "1", "null", "1", "0", "1000" });
            factor_list.Add(new string[] { "TSP", "mg/m³", "6", "1", "/", "1", "null", "1", "0", "1000" });
            factor_list.Add(new string[] { "大气压", "kPa", "7", "2", "/", "100", "null", "1", "0", "2000" });
            factor_list.Add(new string[] { "风速", "级", "9", "1", "/", "1", "null", "1", "0", "8" });
            factor_list.Add(new string[] { "风向", " ", "10", "1", "/", "1", "null", "1", "0", "20" });
            factor_list.Add(new string[] { "光照", "Lux", "19", "1", "/", "1", "null", "1", "0", "10000" });
            factor_list.Add(new string[] { "负压", "kPa", "20", "1", "/", "1", "null", "1", "0", "2000" });

            // This all-empty row means that clearing the name box also clears every other field.
            factor_list.Add(new string[] { "", "", "", "", "", "", "", "", "", "" });

            for (int i = 0; i < factor_list.Count; i++)
            {
                if (factor_name_textbox.Text == factor_list[i][0])
                {
                    factor_unit_textbox.Text = factor_list[i][1];
                    factor_address_textbox.Text = factor_list[i][2];
                    factor_len_textbox.Text = factor_list[i][3];
                    factor_symbol1_textbox1.Text = factor_list[i][4];
                    factor_value1_textbox.Text = factor_list[i][5];
                    factor_symbol2_textbox.Text = factor_list[i][6];
                    factor_value2_textbox.Text = factor_list[i][7];
                    factor_floor_textbox.Text = factor_list[i][8];
                    factor_upper_textbox.Text = factor_list[i][9];
                }
            }

        }

        /// <summary>
        /// Marks the routed SelectionChanged event as handled so it stops bubbling to the combo
        /// box's parent elements; the fields are filled when the drop-down closes instead.
        /// </summary>
        private void combobox_selectionchanged(object sender, SelectionChangedEventArgs e)
        {
            e.Handled = true;
        }
    }
}
