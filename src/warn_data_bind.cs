/*
 * Bindable warning entry holding text, time and number as strings; each setter stores into its
 * underscore-named property and then notifies listeners by name.
 */
using System.ComponentModel;

namespace 气体监测上位机
{
    public class warn_data_bind : INotifyPropertyChanged
    {
        /// <summary>
        /// Setting _text, _time or _number directly updates the value silently, without notifying
        /// bound views.
        /// </summary>
        public string _text { get; set; }
        public string _time { get; set; }
        public string _number { get; set; }
        public string text
        {
            get { return _text; }
            set
            {
                _text = value;
                this.OnPropertyChanged("text");//通知外界，背后这个字发生改变，请大家手动刷新。
            }
        }
        public string time
        {
            get { return _time; }
            set
            {
                _time = value;
                this.OnPropertyChanged("time");
            }
        }
        public string number
        {
            get { return _number; }
            set
            {
                _number = value;
                this.OnPropertyChanged("number");
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Skips raising when no handler is attached, because the event is then null.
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
