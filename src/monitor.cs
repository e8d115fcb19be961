/*
 * Polls each device over Modbus TCP on its own background thread, turns each factor's registers
 * into a scaled value, raises or clears alarms and stores readings in MySQL. Device and factor
 * rows come from MainWindow.device_online_list and factor_online_list, which mysql_read_write
 * fills. These threads write back the online state in device column 8, the latest value in factor
 * column 13 and the alarm flag in factor column 14. Problems are logged through log_write and
 * queued in MainWindow.err_data_list under err_data_list_lock.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using MySql.Data.MySqlClient;
using System.Net.Sockets;
using Modbus.Device;

namespace 气体监测上位机
{
    // 数据监测库
    internal class monitor
    {
        //数据监测
        public void monitor_start()
        {
            // Threads are made only for devices already in the list at this moment; devices added
            // afterwards are not polled by this call.
            Thread.Sleep(500);
            //创建批处理线程，为每个设备分配一个线程。
            for (int i = 0; i < MainWindow.device_online_list.Count; i++)
            {
                //  声明一个变量确保迭代器的值正确
                int temp_i = i;
                //建立线程
                Thread thread = new Thread(() => modbus_read_data(temp_i)) { IsBackground = true };
                //开启线程
                thread.Start();
            }
        }

        //设备数据读取
        private void modbus_read_data(int index)
        {
            // This outer try ends the device's thread for good: a bad device setting, a factor
            // beyond the registers read, or any other exception outside the connection loop is
            // logged, reported as 10020, and polling of this device stops.
            try
            {
                //判断统计次数
                int judge = 0;
                Thread.Sleep(3000);
                //modbus参数变量化
                byte slaveid = byte.Parse(MainWindow.device_online_list[index][4]);
                ushort startAddress = ushort.Parse(MainWindow.device_online_list[index][5]);
                ushort numRegisters = ushort.Parse(MainWindow.device_online_list[index][6]);
                // Starts as 1024 zeros but is replaced by each successful read, whose array has
                // numRegisters entries.
                ushort[] holding_register = new ushort[1024];
                //正常执行循环
                while (true)
                {
                    string mysql_write_str;
                    string mysql_field_str;
                    string mysql_value_str;
                    string mysql_write_str_end;
                    string mysql_write_alert;
                    List<MySqlParameter> history_parameters;
                    List<MySqlParameter> alert_parameters;
                    // Retries until one read succeeds; each attempt first waits 3 seconds and uses
                    // a fresh TCP connection, so a dead device is retried every few seconds.
                    while (true)
                    {
                        //插入数据SQL语句
                        mysql_write_str = "insert into history_data (设备名称,时间,";
                        mysql_field_str = "";
                        mysql_value_str = "";
                        mysql_write_str_end = "";
                        mysql_write_alert = "";
                        history_parameters = new List<MySqlParameter>();
                        alert_parameters = new List<MySqlParameter>();
                        //判断计时
                        judge++;
                        try
                        {
                            //创建TCP连接
                            Thread.Sleep(3000);
                            using TcpClient tcpClient = new TcpClient(MainWindow.device_online_list[index][1], int.Parse(MainWindow.device_online_list[index][2]))
                            {
                                ReceiveTimeout = 5000                      //接收5秒超时
                            };
                            ModbusIpMaster master = ModbusIpMaster.CreateIp(tcpClient);
                            holding_register = master.ReadHoldingRegisters(slaveid, startAddress, numRegisters);
                            // Setting online after the read lets the catch below tell a new
                            // disconnection from one already reported.
                            MainWindow.device_online_list[index][8] = "在线";
                            tcpClient.Close();
                            break;
                        }
                        catch (Exception ex)
                        {
                            log_write.LogWrite(ex);
                            // Only the change from online to offline adds a message, so a device
                            // that stays unreachable is reported once, not on every retry.
                            if (MainWindow.device_online_list[index][8] == "在线")
                            {
                                lock (MainWindow.err_data_list_lock)
                                {
                                    MainWindow.err_data_list.Add("设备：" + MainWindow.device_online_list[index][0] + "-断开连接！ 错误代码：10021。\r\n时间：" + DateTime.Now.ToString("HH:mm:ss"));//警告信息，显示一次后消除。
                                }
                            }
                            MainWindow.device_online_list[index][8] = "离线";
                        }
                    }
                    //遍历监测因子
                    for (int i = 0; i < MainWindow.factor_online_list.Count; i++)
                    {
                        // Combines the factor's registers big-endian, 16 bits each, e.g. 0x0001
                        // then 0x86A0 gives 0x186A0 = 100000. A long holds up to four registers.
                        long register_result = 0;                   //取整
                        //线程地址条指定
                        if (MainWindow.factor_online_list[i][1] == MainWindow.device_online_list[index][0])
                        {
                            // Only factors whose device column matches this device are used; the
                            // factor name becomes a column name, backtick-quoted with any backtick
                            // doubled, so history_data needs a column for each such name.
                            mysql_field_str = mysql_field_str + "`" + MainWindow.factor_online_list[i][0].Replace("`", "``") + "`,";
                            // 取出正在读的因子的监测因子的位置（寄存器偏移量、数据占用寄存器长度）
                            int register_offset = int.Parse(MainWindow.factor_online_list[i][3]) - 1;
                            // The offset above is the 1-based factor address minus one, so address
                            // 11 reads holding_register[10]; the length is the number of
                            // consecutive registers in the value.
                            int register_length = int.Parse(MainWindow.factor_online_list[i][4]);
                            // 取出正在读的因子的数据处理方式（运算符和值，数据报警阈值）
                            double factor_upper = double.Parse(MainWindow.factor_online_list[i][9]);
                            // Column 9 is the upper limit and column 10 the lower; a non-numeric
                            // limit throws and ends this thread.
                            double factor_floor = double.Parse(MainWindow.factor_online_list[i][10]);
                            string equation1 = MainWindow.factor_online_list[i][5];
                            string equation_value1 = MainWindow.factor_online_list[i][6];
                            string equation2 = MainWindow.factor_online_list[i][7];
                            string equation_value2 = MainWindow.factor_online_list[i][8];
                            double after_process_result;

                            for (int j = 0; j < register_length; j++)
                            {
                                register_result = register_result << 16;
                                register_result += holding_register[register_offset + j];
                            }

                            //数据处理
                            after_process_result = operator_count(register_result, equation1, equation_value1, equation2, equation_value2);
                            // 正常，就不再作提示了
                            if (after_process_result < factor_floor || after_process_result > factor_upper)
                            {
                                // Column 14 records whether the factor is in alarm, so a warning
                                // row is written only when the value crosses a limit. Example with
                                // limits 19.5 to 23.5: readings 20.9, 24.0, 24.5, 21.0 give one
                                // over-limit record at 24.0 and one recovery record at 21.0.
                                if (MainWindow.factor_online_list[i][14] != "true")
                                {
                                    // Names follow the list size, so each warning adds @pN for its
                                    // text and @pN+1 for its time, keeping several warnings
                                    // distinct inside one batched command.
                                    string text_name = "@p" + alert_parameters.Count;
                                    alert_parameters.Add(new MySqlParameter(text_name, "设备：" + MainWindow.device_online_list[index][0] + "-" + MainWindow.factor_online_list[i][0] + "\r\n监测值：" + after_process_result.ToString() + "\r\n超阈值！"));
                                    string time_name = "@p" + alert_parameters.Count;
                                    alert_parameters.Add(new MySqlParameter(time_name, DateTime.Now.ToString()));
                                    mysql_write_alert += "insert into warning(text,time) values(" + text_name + "," + time_name + ");";
                                    MainWindow.factor_online_list[i][14] = "true";
                                }
                            }
                            else
                            {
                                if (MainWindow.factor_online_list[i][14] != "false")
                                {
                                    string text_name = "@p" + alert_parameters.Count;
                                    alert_parameters.Add(new MySqlParameter(text_name, "设备：" + MainWindow.device_online_list[index][0] + "-" + MainWindow.factor_online_list[i][0] + "\r\n监测值：" + after_process_result.ToString() + "\r\n恢复正常！"));
                                    string time_name = "@p" + alert_parameters.Count;
                                    alert_parameters.Add(new MySqlParameter(time_name, DateTime.Now.ToString()));
                                    mysql_write_alert += "insert into warning(text,time) values(" + text_name + "," + time_name + ");";
                                    MainWindow.factor_online_list[i][14] = "false";
                                }
                            }

                            // The clamp applies only when a second operator is set and runs after
                            // the limit check, so alarms see the unclamped value while column 13
                            // and history get the clamped one.
                            if (equation2 != "null")
                            {
                                if (after_process_result < 0)
                                {
                                    after_process_result = 0;
                                }
                            }
                            MainWindow.factor_online_list[i][13] = after_process_result.ToString();
                            //显示在界面的数据
                            string value_name = "@v" + history_parameters.Count;
                            history_parameters.Add(new MySqlParameter(value_name, MainWindow.factor_online_list[i][13]));
                            mysql_value_str = mysql_value_str + value_name + ",";
                        }
                    }
                    //整合批处理语句。
                    if (mysql_value_str != "")
                    {
                        // Device name and time go first to match the fixed leading columns. For
                        // factors A and B the statement reads: insert into history_data
                        // (设备名称,时间,`A`,`B`) values(@device_name,@time_value,@v0,@v1);
                        history_parameters.Add(new MySqlParameter("@device_name", MainWindow.device_online_list[index][0]));
                        history_parameters.Add(new MySqlParameter("@time_value", DateTime.Now.ToString()));
                        mysql_value_str = "@device_name,@time_value," + mysql_value_str;
                        mysql_field_str = mysql_field_str.Substring(0, mysql_field_str.Length - 1) + ")";
                        mysql_value_str = " values(" + mysql_value_str.Substring(0, mysql_value_str.Length - 1) + ");";
                        mysql_write_str_end = mysql_write_str_end + mysql_write_str + mysql_field_str + mysql_value_str;
                    }
                    if (judge % 3 == 0)
                    {
                        // The statement stays empty when no factor belongs to this device, and a
                        // full one is longer than 33 characters, so this skips the empty write.
                        if (mysql_write_str_end.Length > 33)
                        {
                            write_mysql_command(mysql_write_str_end, history_parameters);
                        }
                    }
                    //警报批处理
                    if (mysql_write_alert != "")
                    {
                        // Warnings are written on every pass, not every third, so alarm records
                        // are not held back by the history interval.
                        write_mysql_command(mysql_write_alert, alert_parameters);
                    }
                }
            }
            catch (Exception ex)
            {
                log_write.LogWrite(ex);
                lock (MainWindow.err_data_list_lock)
                {
                    MainWindow.err_data_list.Add("环境监测数据异常！ 错误代码：10020。\r\n时间：" + DateTime.Now.ToString("HH:mm:ss"));//警告信息，显示一次后消除。
                }
            }
        }

        //mysql写入
        private void write_mysql_command(string sql, List<MySqlParameter> parameters)
        {
            // Opens a fresh connection per call and attaches the given parameters; the text may
            // hold several statements separated by semicolons. Failures are logged and reported as
            // 10021 without rethrowing, so polling continues and that pass's data is dropped.
            try
            {
                using MySqlConnection connection = new MySqlConnection(MainWindow.connetStr);
                connection.Open();
                MySqlCommand cmd = new MySqlCommand(sql, connection);
                foreach (MySqlParameter parameter in parameters)
                {
                    cmd.Parameters.Add(parameter);
                }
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

        //数据处理
        public double operator_count(double value, string equation1, string equation_value1, string equation2, string equation_value2)
        {
            try
            {
                double output_value1 = 0;
                switch (equation1)
                {
                    case "+":
                        output_value1 = value + Convert.ToDouble(equation_value1);
                        break;
                    case "-":
                        output_value1 = value - Convert.ToDouble(equation_value1);
                        break;
                    case "*":
                        output_value1 = value * Convert.ToDouble(equation_value1);
                        break;
                    case "/":
                        output_value1 = value / Convert.ToDouble(equation_value1);
                        break;
                    default:
                        output_value1 = value;
                        break;
                }
                double output_value2 = 0;
                switch (equation2)
                {
                    case "+":
                        output_value2 = output_value1 + Convert.ToDouble(equation_value2);
                        break;
                    case "-":
                        output_value2 = output_value1 - Convert.ToDouble(equation_value2);
                        break;
                    case "*":
                        output_value2 = output_value1 * Convert.ToDouble(equation_value2);
                        break;
                    case "/":
                        output_value2 = output_value1 / Convert.ToDouble(equation_value2);
                        break;
                    default:
                        output_value2 = output_value1;
                        break;
                }
                return output_value2;
            }
            catch (Exception ex)
            {
                log_write.LogWrite(ex);
                return 0;
            }
        }
    }
}
