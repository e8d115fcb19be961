namespace 气体监测上位机
{
    // 激活文件内容：a1 机器码，a2 激活时间，a3 写入时间，a4 到期时间，a5 校验
    public class verify_js
    {
        public string a1 { get; set; }
        public string a2 { get; set; }
        public string a3 { get; set; }
        public string a4 { get; set; }
        public string a5 { get; set; }
    }
}
