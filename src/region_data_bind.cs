/*
 * Binds a region's name and a project string, raising PropertyChanged after each setter stores its
 * value.
 */
using System.ComponentModel;

namespace 气体监测上位机
{
    public class region_data_bind : INotifyPropertyChanged
    {
        public string _name { get; set; }//name变量
        public string _project { get; set; }//项目变量
        public string name//区间name
        {
            get { return _name; }
            set
            {
                _name = value;
                this.OnPropertyChanged("name");//通知外界，背后这个字发生改变，请大家手动刷新。
            }
        }

        /// <summary>
        /// project is only stored as text here; nothing checks that it matches an existing
        /// project's name.
        /// </summary>
        public string project
        {
            get { return _project; }
            set
            {
                _project = value;
                this.OnPropertyChanged("project");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Shared by both setters; nothing is raised when no handler is attached.
        /// </summary>
        protected internal virtual void OnPropertyChanged(string propertyName)
        {

            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }

        }

    }
}
