using System.Windows;

namespace 气体监测上位机
{
    public partial class App : Application
    {
    }
}
