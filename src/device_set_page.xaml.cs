/*
 * A modal dialog that adds one row to the MySQL device table. The project and region come from
 * MainWindow's static edit fields, shown in two labels when the window is built. The other columns
 * are taken as typed from the text boxes. On success the window closes; on a database error it
 * shows a message and stays open.
 */
using MySql.Data.MySqlClient;
using System.Windows;

namespace 气体监测上位机
{
    /// <summary>
    /// device_set_page.xaml 的交互逻辑
    /// </summary>
    public partial class device_set_page : Window
    {
        /// <summary>
        /// The project and region shown in the labels are the ones the new device is filed under.
        /// </summary>
        public device_set_page()
        {
            // 初始化当前窗口样式
            InitializeComponent();
            // 设置窗口子页面显示位置
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            // 设置当前显示的项目名和区域名
            at_project_label.Content = MainWindow.project_name_edit;
            // The labels are filled once here, so they show the selection made before this dialog
            // opened.
            at_region_label.Content = MainWindow.region_name_edit;
        }

        /// <summary>
        /// Inserts the device under the project and region read back from the labels.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // 数据库连接
                using MySqlConnection mycon = new MySqlConnection(MainWindow.connetStr);
                mycon.Open();
                // Every value goes in as a parameter holding the text as typed, with no parsing or
                // range check here.
                MySqlCommand cmd = new MySqlCommand("insert into device(设备名,IP,PORT,区域,从机地址,寄存器地址,寄存器数量,项目名称) values(@device_name,@ip,@port,@region_name,@slave_address,@reg_address,@reg_number,@project_name)", mycon);
                cmd.Parameters.AddWithValue("@device_name", device_name_textbox.Text);
                cmd.Parameters.AddWithValue("@ip", device_ip_textbox.Text);
                cmd.Parameters.AddWithValue("@port", device_port_textbox.Text);
                // A null label content is stored as an empty string rather than as NULL.
                cmd.Parameters.AddWithValue("@region_name", at_region_label.Content?.ToString() ?? "");
                cmd.Parameters.AddWithValue("@slave_address", slave_address_textbox.Text);
                cmd.Parameters.AddWithValue("@reg_address", reg_address_textbox.Text);
                cmd.Parameters.AddWithValue("@reg_number", reg_number_textbox.Text);
                cmd.Parameters.AddWithValue("@project_name", at_project_label.Content?.ToString() ?? "");
                cmd.ExecuteNonQuery();
                mycon.Close();
                // The window closes only after ExecuteNonQuery succeeds. The using declaration
                // disposes the connection even if a step above throws.
                Close();
            }
            catch (MySqlException err)
            {
                // Only MySqlException is caught here. In both branches the dialog stays open with
                // its fields intact, so the user can edit and retry.
                if (err.Number == 1062)//插入已存在设备时错误收集。1062是唯一区分项重复错误。
                {
                    MessageBox.Show("设备已存在！无法添加相同设备！");
                }
                else
                {
                    MessageBox.Show("设备添加失败！");
                }
            }
        }
    }
}
