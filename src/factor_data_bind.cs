/*
 * Carries one factor's settings as strings for data binding: its name, device name, unit, address
 * and length, two symbol/opera pairs, and upper and floor values. Each public property stores into
 * its underscore-named twin and then calls OnPropertyChanged with its own name. No value is parsed
 * or checked here, so fields such as address, length, upper and floor may hold any text, including
 * null.
 */
using System.ComponentModel;

namespace 气体监测上位机
{
    public class factor_data_bind : INotifyPropertyChanged
    {
        /// <summary>
        /// The backing properties are public auto-properties, so writing them directly updates the
        /// value silently and bound views are not told.
        /// </summary>
        public string _name { get; set; }
        public string _device_name { get; set; }
        public string _unit { get; set; }
        public string _address { get; set; }
        public string _length { get; set; }
        public string _symbol1 { get; set; }
        public string _opera1 { get; set; }
        public string _symbol2 { get; set; }
        public string _opera2 { get; set; }
        public string _upper { get; set; }
        public string _floor { get; set; }
        public string name
        {
            get { return _name; }
            set
            {
                _name = value;
                this.OnPropertyChanged("name");
            }
        }
        public string device_name
        {
            get { return _device_name; }
            set
            {
                _device_name = value;
                this.OnPropertyChanged("device_name");
            }
        }
        public string unit
        {
            get { return _unit; }
            set
            {
                _unit = value;
                this.OnPropertyChanged("unit");
            }
        }
        public string address
        {
            get { return _address; }
            set
            {
                _address = value;
                this.OnPropertyChanged("address");
            }
        }
        public string length
        {
            get { return _length; }
            set
            {
                _length = value;
                this.OnPropertyChanged("length");
            }
        }
        /// <summary>
        /// The symbol and opera values are separate properties with separate notifications, so
        /// setting both members of a pair raises two events, one per name.
        /// </summary>
        public string symbol1
        {
            get { return _symbol1; }
            set
            {
                _symbol1 = value;
                this.OnPropertyChanged("symbol1");
            }
        }
        public string opera1
        {
            get { return _opera1; }
            set
            {
                _opera1 = value;
                this.OnPropertyChanged("opera1");
            }
        }
        public string symbol2
        {
            get { return _symbol2; }
            set
            {
                _symbol2 = value;
                this.OnPropertyChanged("symbol2");
            }
        }
        public string opera2
        {
            get { return _opera2; }
            set
            {
                _opera2 = value;
                this.OnPropertyChanged("opera2");
            }
        }
        public string upper
        {
            get { return _upper; }
            set
            {
                _upper = value;
                this.OnPropertyChanged("upper");
            }
        }
        public string floor
        {
            get { return _floor; }
            set
            {
                _floor = value;
                this.OnPropertyChanged("floor");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Each setter calls this only after storing, so a handler that reads the property sees the
        /// new value. With no handler attached the event is null and nothing is raised.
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
