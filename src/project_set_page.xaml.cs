/*
 * A dialog that inserts one project name into the project table and closes itself on success; on a
 * MySqlException it stays open and shows a message, with a separate text for a duplicate name.
 */
using MySql.Data.MySqlClient;
using System.Windows;

namespace 气体监测上位机
{
    /// <summary>
    /// project_set_page.xaml 的交互逻辑
    /// </summary>
    public partial class project_set_page : Window
    {
        public project_set_page()
        {
            // 初始化当前窗口样式
            InitializeComponent();
            // 设置窗口显示位置
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }
        /// <summary>
        /// The text is sent as entered, so an empty box still attempts an insert; Close runs only
        /// after ExecuteNonQuery returns.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // 数据库连接
                using MySqlConnection mycon = new MySqlConnection(MainWindow.connetStr);
                mycon.Open();
                MySqlCommand cmd = new MySqlCommand("insert into project(项目名称) values(@project_name)", mycon);
                cmd.Parameters.AddWithValue("@project_name", project_name_textbox.Text);
                cmd.ExecuteNonQuery();
                mycon.Close();
                Close();
            }
            catch (MySqlException err)
            {
                if (err.Number == 1062)//插入已存在项目时错误收集。1062是唯一区分项重复错误。
                {
                    MessageBox.Show("项目已存在！无法添加相同项目！");
                }
                else
                {
                    MessageBox.Show("项目添加失败！");
                }
            }
        }
    }
}
