/*
 * Settings record that set_system serializes to JSON, with start_up stored as the text "true" or
 * "false".
 */
namespace 气体监测上位机
{
    public class set_data
    {
        public string home_title { get; set; }
        public string start_up { get; set; }
        public string platform_name { get; set; }
        public string platform_ip { get; set; }
        public string platform_port { get; set; }
    }
}
