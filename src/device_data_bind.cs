/*
 * Holds one device's connection and register settings as strings: name, IP, port, region, slave
 * address, register address and register count. Each public property writes its underscore-named
 * twin and then raises PropertyChanged with its own name, so bound views can refresh.
 */
using System.ComponentModel;

namespace 气体监测上位机
{
    public class device_data_bind : INotifyPropertyChanged
    {
        /// <summary>
        /// These underscore-named properties are public and plain, so assigning them directly
        /// changes the value without raising PropertyChanged, and a bound view keeps showing the
        /// old value.
        /// </summary>
        public string _name { get; set; }
        public string _ip { get; set; }
        public string _port { get; set; }
        public string _region { get; set; }
        public string _slave_address { get; set; }
        public string _reg_address { get; set; }
        public string _reg_number { get; set; }
        /// <summary>
        /// Every setter raises the event even when the new value equals the old one. The string
        /// passed is the name listeners match on, so renaming a property means renaming its string
        /// too.
        /// </summary>
        public string name
        {
            get { return _name; }
            set
            {
                _name = value;
                this.OnPropertyChanged("name");
            }
        }
        public string ip
        {
            get { return _ip; }
            set
            {
                _ip = value;
                this.OnPropertyChanged("ip");
            }
        }
        public string port
        {
            get { return _port; }
            set
            {
                _port = value;
                this.OnPropertyChanged("port");
            }
        }
        public string region
        {
            get { return _region; }
            set
            {
                _region = value;
                this.OnPropertyChanged("region");
            }
        }
        public string slave_address
        {
            get { return _slave_address; }
            set
            {
                _slave_address = value;
                this.OnPropertyChanged("slave_address");
            }
        }
        public string reg_address
        {
            get { return _reg_address; }
            set
            {
                _reg_address = value;
                this.OnPropertyChanged("reg_address");
            }
        }
        public string reg_number
        {
            get { return _reg_number; }
            set
            {
                _reg_number = value;
                this.OnPropertyChanged("reg_number");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// With no subscribers the event is null, so the check skips the call instead of throwing
        /// NullReferenceException.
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
