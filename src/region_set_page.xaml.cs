/*
 * A dialog that adds a region under the project selected in MainWindow, inserting the region and
 * project names into the region table and closing only when the insert succeeds; a MySqlException
 * leaves it open with a message.
 */
using MySql.Data.MySqlClient;
using System.Windows;

namespace 气体监测上位机
{
    /// <summary>
    /// region_set_page.xaml 的交互逻辑
    /// </summary>
    public partial class region_set_page : Window
    {
        public region_set_page()
        {
            // 初始化当前窗口样式
            InitializeComponent();
            // 设置窗口子页面显示位置
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            // 设置当前显示的项目名
            at_project_label.Content = MainWindow.project_name_edit;

        }

        /// <summary>
        /// The project comes from the label filled in the constructor, so the region is tied to the
        /// project chosen when the window opened; null label content is sent as an empty string.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // 数据库连接
                using MySqlConnection mycon = new MySqlConnection(MainWindow.connetStr);
                mycon.Open();
                MySqlCommand cmd = new MySqlCommand("insert into region(区域,项目名称) values(@region_name,@project_name)", mycon);
                cmd.Parameters.AddWithValue("@region_name", region_name_textbox.Text);
                cmd.Parameters.AddWithValue("@project_name", at_project_label.Content?.ToString() ?? "");
                cmd.ExecuteNonQuery();
                mycon.Close();
                Close();
            }
            catch (MySqlException err)
            {
                if (err.Number == 1062)//插入已存在区域时错误收集。1062是唯一区分项重复错误。
                {
                    MessageBox.Show("区域已存在！无法添加相同区域！");
                }
                else
                {
                    MessageBox.Show("区域添加失败！");
                }
            }
        }
    }
}
