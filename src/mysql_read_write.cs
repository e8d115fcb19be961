/*
 * Moves data between MySQL and the static lists in MainWindow: the read methods reload the
 * project, region, device, factor and unprocessed warning tables into lists of string arrays, and
 * the rest run a raw statement, test the connection or purge old history. Every method opens its
 * own connection. Failures are logged and a coded message is queued in MainWindow.err_data_list
 * under its lock instead of being thrown, except in examine_database, which just returns false.
 * The monitor threads rely on the column positions set here.
 */
using MySql.Data.MySqlClient;
using System;

namespace 气体监测上位机
{
    internal class mysql_read_write
    {
        //mysql写入
        public void write_mysql(string sql)
        {
            // Runs the statement text exactly as given, with no parameters attached.
            try
            {
                using MySqlConnection connection = new MySqlConnection(MainWindow.connetStr);
                connection.Open();
                MySqlCommand cmd = new MySqlCommand(sql, connection);
                cmd.ExecuteNonQuery();
                connection.Close();
            }
            catch (Exception ex)
            {
                log_write.LogWrite(ex);
                lock (MainWindow.err_data_list_lock)
                {
                    MainWindow.err_data_list.Add("数据库写入错误！ 错误代码：10021。\r\n时间：" + DateTime.Now.ToString("HH:mm:ss"));//警告信息，显示一次后消除。
                }
            }
        }

        //读取项目表内容
        public void read_project_fun()
        {
            try
            {
                using MySqlConnection connection = new MySqlConnection(MainWindow.connetStr);
                connection.Open();
                MySqlCommand cmd = new MySqlCommand("select * from project", connection);
                using MySqlDataReader reader = cmd.ExecuteReader();
                // The list is cleared only after the query has run, so a failed query leaves the
                // previous contents in place, while an error partway through reading leaves a
                // partial list; the other read methods follow the same order.
                MainWindow.project_online_list.Clear();
                while (reader.Read())
                {
                    // Only slot 0 is filled; the array is sized 10 like the region and device
                    // rows.
                    string[] row = new string[10];
                    row[0] = reader.GetString("项目名称");
                    MainWindow.project_online_list.Add(row);
                }
                connection.Close();
                reader.Close();
            }
            catch (Exception ex)
            {
                log_write.LogWrite(ex);
                lock (MainWindow.err_data_list_lock)
                {
                    MainWindow.err_data_list.Add("项目读取失败！ 错误代码：10022。\r\n时间：" + DateTime.Now.ToString("HH:mm:ss"));//警告信息，显示一次后消除。
                }
            }
        }

        //读取区域表内容
        public void read_region_fun()
        {
            try
            {
                using MySqlConnection connection = new MySqlConnection(MainWindow.connetStr);
                connection.Open();
                MySqlCommand cmd = new MySqlCommand("select * from region", connection);
                using MySqlDataReader reader = cmd.ExecuteReader();
                MainWindow.region_online_list.Clear();
                while (reader.Read())
                {
                    string[] row = new string[10];
                    // Slot 0 is the project name and slot 1 the region name.
                    row[0] = reader.GetString("项目名称");
                    row[1] = reader.GetString("区域");
                    MainWindow.region_online_list.Add(row);
                }
                connection.Close();
                reader.Close();
            }
            catch (Exception ex)
            {
                log_write.LogWrite(ex);
                lock (MainWindow.err_data_list_lock)
                {
                    MainWindow.err_data_list.Add("区域读取失败！ 错误代码：10023。\r\n时间：" + DateTime.Now.ToString("HH:mm:ss"));//警告信息，显示一次后消除。
                }
            }
        }

        //读取设备表内容
        public void read_device_fun()
        {
            try
            {
                using MySqlConnection connection = new MySqlConnection(MainWindow.connetStr);
                connection.Open();
                MySqlCommand cmd = new MySqlCommand("select * from device", connection);
                using MySqlDataReader reader = cmd.ExecuteReader();
                MainWindow.device_online_list.Clear();
                while (reader.Read())
                {
                    // Slots 0 to 7 mirror the table columns; slot 8 starts as 离线 and is updated by
                    // the monitor threads.
                    string[] row = new string[10];
                    row[0] = reader.GetString("设备名");
                    row[1] = reader.GetString("IP");
                    row[2] = reader.GetString("PORT");
                    row[3] = reader.GetString("区域");
                    row[4] = reader.GetString("从机地址");
                    row[5] = reader.GetString("寄存器地址");
                    row[6] = reader.GetString("寄存器数量");
                    row[7] = reader.GetString("项目名称");
                    row[8] = "离线";
                    MainWindow.device_online_list.Add(row);
                }
                connection.Close();
                reader.Close();
            }
            catch (Exception ex)
            {
                log_write.LogWrite(ex);
                lock (MainWindow.err_data_list_lock)
                {
                    MainWindow.err_data_list.Add("设备读取失败！ 错误代码：10024。\r\n时间：" + DateTime.Now.ToString("HH:mm:ss"));//警告信息，显示一次后消除。
                }
            }
        }

        //读取因子表内容
        public void read_factor_fun()
        {
            try
            {
                using MySqlConnection connection = new MySqlConnection(MainWindow.connetStr);
                connection.Open();
                MySqlCommand cmd = new MySqlCommand("select * from factor", connection);
                using MySqlDataReader reader = cmd.ExecuteReader();
                MainWindow.factor_online_list.Clear();
                while (reader.Read())
                {
                    // Slots 0 to 12 mirror the table; slot 13 holds the latest computed value,
                    // starting at "0", and slot 14 the alarm flag, starting at "false" so that a
                    // first normal reading writes no recovery warning.
                    string[] row = new string[15];
                    row[0] = reader.GetString("因子名称");
                    row[1] = reader.GetString("设备名");
                    row[2] = reader.GetString("因子单位");
                    row[3] = reader.GetString("因子地址");
                    row[4] = reader.GetString("长度");
                    row[5] = reader.GetString("运算符1");
                    row[6] = reader.GetString("运算值1");
                    row[7] = reader.GetString("运算符2");
                    row[8] = reader.GetString("运算值2");
                    row[9] = reader.GetString("上限");
                    row[10] = reader.GetString("下限");
                    row[11] = reader.GetString("区域");
                    row[12] = reader.GetString("项目名称");
                    row[13] = "0";
                    row[14] = "false";
                    MainWindow.factor_online_list.Add(row);
                }
                connection.Close();
                reader.Close();
            }
            catch (Exception ex)
            {
                log_write.LogWrite(ex);
                lock (MainWindow.err_data_list_lock)
                {
                    MainWindow.err_data_list.Add("因子读取失败！ 错误代码：10025。\r\n时间：" + DateTime.Now.ToString("HH:mm:ss"));//警告信息，显示一次后消除。
                }
            }
        }

        //读取警报表内容
        public void read_warning_fun()
        {
            try
            {
                using MySqlConnection connection = new MySqlConnection(MainWindow.connetStr);
                connection.Open();
                // Only warnings whose result is 未处理 are loaded, so handled ones drop out of
                // warning_list on the next reload.
                MySqlCommand cmd = new MySqlCommand("select * from warning where result='未处理';", connection);
                using MySqlDataReader reader = cmd.ExecuteReader();
                MainWindow.warning_list.Clear();
                while (reader.Read())
                {
                    string[] row = new string[4];
                    row[0] = reader.GetString("text");
                    row[1] = reader.GetString("time");
                    row[2] = reader.GetString("number");
                    row[3] = reader.GetString("result");
                    MainWindow.warning_list.Add(row);
                }
                connection.Close();
                reader.Close();
            }
            catch (Exception ex)
            {
                log_write.LogWrite(ex);
                lock (MainWindow.err_data_list_lock)
                {
                    MainWindow.err_data_list.Add("警报读取失败！ 错误代码：10026。\r\n时间：" + DateTime.Now.ToString("HH:mm:ss"));//警告信息，显示一次后消除。
                }
            }
        }

        //判断数据的存在。
        public bool examine_database()
        {
            // Returns true when the connection opens and the device query runs, and false on any
            // exception, which is neither logged nor queued.
            try
            {
                using MySqlConnection connection = new MySqlConnection(MainWindow.connetStr);
                connection.Open();
                MySqlCommand cmd = new MySqlCommand("select * from device", connection);
                cmd.ExecuteNonQuery();
                return true;
            }
            catch
            {
                return false;
            }
        }

        //60天以前历史数据清理任务
        public void timing_clear_history_data()
        {
            try
            {
                // Deletes in batches of at most 10000 rows and repeats until a batch removes
                // fewer. Example: 25000 old rows go as 10000, 10000 and 5000, and 25000 is
                // reported; with exactly 20000, a third, empty batch ends the loop.
                string sql_str = "DELETE FROM history_data WHERE 时间 < @limit_time LIMIT 10000; ";
                using MySqlConnection connection = new MySqlConnection(MainWindow.connetStr);
                connection.Open();
                using MySqlCommand cmd = new MySqlCommand(sql_str, connection);
                // The cutoff is 60 days before now, formatted with DateTime.ToString() like the 时间
                // values the monitor writes.
                cmd.Parameters.AddWithValue("@limit_time", DateTime.Now.AddDays(-60).ToString());
                int deletedRows = 0;
                while (true)
                {
                    int affectedRows = cmd.ExecuteNonQuery();
                    deletedRows += affectedRows;
                    if (affectedRows < 10000)
                    {
                        break;
                    }
                }
                // 输出结果
                lock (MainWindow.err_data_list_lock)
                {
                    // The count goes through the message list even on success, so the user sees
                    // how many rows were removed.
                    MainWindow.err_data_list.Add("数据已清理" + deletedRows + "条！时间" + DateTime.Now.ToString("HH:mm:ss"));
                }
            }
            catch (Exception ex)
            {
                log_write.LogWrite(ex);
                lock (MainWindow.err_data_list_lock)
                {
                    MainWindow.err_data_list.Add("数据清理失败！时间" + DateTime.Now.ToString("HH:mm:ss"));
                }
            }
        }
    }
}
