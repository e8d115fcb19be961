/*
 * Wraps a project's name for binding, raising PropertyChanged with "name" whenever the name
 * property is set.
 */
using System.ComponentModel;

namespace 气体监测上位机
{
    public class project_data_bind : INotifyPropertyChanged
    {
        /// <summary>
        /// Writing _name directly skips the notification, because it is a plain public property.
        /// </summary>
        public string _name { get; set; }
        public string name
        {
            get { return _name; }
            set
            {
                _name = value;
                this.OnPropertyChanged("name");//通知外界，背后这个字发生改变，请大家手动刷新。
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected internal virtual void OnPropertyChanged(string propertyName)
        {

            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }

        }

    }
}
