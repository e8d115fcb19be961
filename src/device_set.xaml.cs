/*
 * Manages projects, regions, devices and factors in one window with four grids, each bound once to
 * its own observable collection. device_set_ref calls mysql_read_write's four read methods, then
 * refills the collections from MainWindow's static online lists. Selecting a row copies its names
 * into MainWindow's static *_name_edit fields, which the add dialogs read when they are built.
 * Each add button opens a modal dialog and refreshes the grids after it closes. Errors are logged
 * and also queued in MainWindow.err_data_list with a numeric code and the time.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace 气体监测上位机
{
    /// <summary>
    /// device_set.xaml 的交互逻辑
    /// </summary>
    public partial class device_set : Window
    {
        /// <summary>
        /// These collections are cleared and refilled in place, never replaced, so the grid
        /// bindings set in the constructor keep showing current rows.
        /// </summary>
        ObservableCollection<project_data_bind> project_table_list = new ObservableCollection<project_data_bind>();
        ObservableCollection<region_data_bind> region_table_list = new ObservableCollection<region_data_bind>();
        ObservableCollection<device_data_bind> device_table_list = new ObservableCollection<device_data_bind>();
        ObservableCollection<factor_data_bind> factor_table_list = new ObservableCollection<factor_data_bind>();
        // The device rows as listed, so that a selected row also gives its project (column 7).
        List<string[]> device_rows = new List<string[]>();

        public device_set()
        {
            // 初始化当前窗口样式
            InitializeComponent();
            // 设置窗口显示位置
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            // ItemsSource is set before the first device_set_ref, so the initial load appears with
            // no further rebinding.
            project_datagrid.ItemsSource = project_table_list;
            region_datagrid.ItemsSource = region_table_list;
            device_datagrid.ItemsSource = device_table_list;
            factor_datagrid.ItemsSource = factor_table_list;
            device_set_ref();
        }

        /// <summary>
        /// Reloads the main window's lists from the database, so its device tree shows new rows
        /// too, then lists them here.
        /// </summary>
        private void device_set_ref()
        {
            try
            {
                mysql_read_write mysql_opration = new mysql_read_write();
                // An exception anywhere in this block ends the refresh at that point. If a read
                // throws, the old rows stay. If a row is too short for an index used below, the
                // grids keep only the rows added before it.
                mysql_opration.read_project_fun();
                mysql_opration.read_region_fun();
                mysql_opration.read_device_fun();
                mysql_opration.read_factor_fun();
                project_table_list.Clear();
                region_table_list.Clear();
                device_table_list.Clear();
                factor_table_list.Clear();
                foreach (string[] row in MainWindow.project_online_list)
                {
                    project_table_list.Add(new project_data_bind() { name = row[0] });
                }
                foreach (string[] row in MainWindow.region_online_list)
                {
                    // Region rows hold the project in column 0 and the name in column 1, the
                    // reverse of the device and factor rows, which put the name first.
                    region_table_list.Add(new region_data_bind() { name = row[1], project = row[0] });
                }
                // A new list holding the same row arrays, so the index mapping used on selection
                // matches device_table_list, which is filled from it in the same order.
                device_rows = new List<string[]>(MainWindow.device_online_list);
                foreach (string[] row in device_rows)
                {
                    device_table_list.Add(new device_data_bind() { name = row[0], ip = row[1], port = row[2], region = row[3], slave_address = row[4], reg_address = row[5], reg_number = row[6] });
                }
                foreach (string[] row in MainWindow.factor_online_list)
                {
                    // Each factor row needs at least 11 columns, 0 through 10, or the loop throws.
                    factor_table_list.Add(new factor_data_bind() { name = row[0], device_name = row[1], unit = row[2], address = row[3], length = row[4], symbol1 = row[5], opera1 = row[6], symbol2 = row[7], opera2 = row[8], upper = row[9], floor = row[10] });
                }
            }
            catch (Exception ex)
            {
                log_write.LogWrite(ex);
                // Each add to err_data_list in this file holds err_data_list_lock. The entry
                // carries the code 10013 and the time as HH:mm:ss.
                lock (MainWindow.err_data_list_lock)
                {
                    MainWindow.err_data_list.Add("设备管理列表刷新失败！ 错误代码：10013。\r\n时间：" + DateTime.Now.ToString("HH:mm:ss"));
                }
            }
        }

        /// <summary>
        /// The selected project, region or device is the one the add dialogs file new rows under.
        /// </summary>
        private void datagrid_selection_changed(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // One handler serves all three grids, so sender picks the grid. When the selection
                // is cleared, SelectedItem is null, the pattern does not match, and the static
                // fields keep their earlier values.
                if (sender == project_datagrid && project_datagrid.SelectedItem is project_data_bind project)
                {
                    MainWindow.project_name_edit = project.name;
                }
                else if (sender == region_datagrid && region_datagrid.SelectedItem is region_data_bind region)
                {
                    MainWindow.region_name_edit = region.name;
                    // A region selection also sets its project, so an add dialog shows a matching
                    // pair. device_name_edit is left unchanged.
                    MainWindow.project_name_edit = region.project;
                }
                else if (sender == device_datagrid && device_datagrid.SelectedIndex >= 0)
                {
                    // The device is looked up by index because device_data_bind has no project
                    // field. SelectedIndex is -1 with no selection, which the condition above
                    // skips. For example, a row {"D1", …, "R1", …, "P1"} sets D1, R1 and P1.
                    string[] row = device_rows[device_datagrid.SelectedIndex];
                    MainWindow.device_name_edit = row[0];
                    MainWindow.region_name_edit = row[3];
                    MainWindow.project_name_edit = row[7];
                }
            }
            catch (Exception ex)
            {
                log_write.LogWrite(ex);
                lock (MainWindow.err_data_list_lock)
                {
                    MainWindow.err_data_list.Add("设备管理选择错误！ 错误代码：10014。\r\n时间：" + DateTime.Now.ToString("HH:mm:ss"));
                }
            }
        }

        private void add_project_click(object sender, RoutedEventArgs e)
        {
            // A new dialog is built on each click, since a closed WPF window cannot be shown
            // again.
            add_page_show(new project_set_page());
        }

        private void add_region_click(object sender, RoutedEventArgs e)
        {
            add_page_show(new region_set_page());
        }

        private void add_device_click(object sender, RoutedEventArgs e)
        {
            add_page_show(new device_set_page());
        }

        private void add_factor_click(object sender, RoutedEventArgs e)
        {
            add_page_show(new factor_set_page());
        }

        /// <summary>
        /// The lists are read again once the dialog closes.
        /// </summary>
        private void add_page_show(Window page)
        {
            try
            {
                // Owner keeps the dialog above this window. ShowDialog blocks until the dialog
                // closes, so the refresh runs after any insert. It also runs when the dialog was
                // closed without adding anything.
                page.Owner = this;
                page.ShowDialog();
                device_set_ref();
            }
            catch (Exception ex)
            {
                log_write.LogWrite(ex);
                lock (MainWindow.err_data_list_lock)
                {
                    MainWindow.err_data_list.Add("添加窗口打开失败！ 错误代码：10015。\r\n时间：" + DateTime.Now.ToString("HH:mm:ss"));
                }
            }
        }
    }
}
