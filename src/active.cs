/*
 * Derives a code for this computer and checks a DES-encrypted activation file against it.
 * get_machine_code hashes three environment values with MD5, and byteToHexStr turns the 16-byte
 * hash into a 32-character code. verify_machine reads the file, decrypts it with DecryptDES and
 * parses the JSON into verify_js. It then checks, in turn, a5 against a fresh EncryptDES of a1 to
 * a4, a1 against this machine's code, and the clock against the a2 and a4 dates.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace 气体监测上位机
{
    // 软件激活验证
    public class active
    {
        /// <summary>
        /// The MD5 of the machine name, processor count and OS version.
        /// </summary>
        public byte[] get_machine_code()
        {
            // The values are joined with no separator, so the code changes when the machine is
            // renamed, when the processor count changes, or when the OS version string changes.
            string machine = Environment.MachineName + Environment.ProcessorCount + Environment.OSVersion.VersionString;
            using (MD5 md5 = MD5.Create())
            {
                return md5.ComputeHash(Encoding.UTF8.GetBytes(machine));
            }
        }

        public string byteToHexStr(byte[] bytes)
        {
            StringBuilder builder = new StringBuilder();
            foreach (byte b in bytes)
            {
                // X2 gives two uppercase digits per byte, so 0x0A becomes "0A" and the MD5 hash
                // becomes 32 characters. verify_machine compares a1 with this text exactly, so a
                // lowercase a1 does not match.
                builder.Append(b.ToString("X2"));
            }
            return builder.ToString();
        }

        /// <summary>
        /// Text that isn't hex, or has an odd length, throws.
        /// </summary>
        public byte[] strToToHexByte(string hexString)
        {
            if (hexString.Length % 2 != 0)
                throw new FormatException("激活码长度错误");
            byte[] bytes = new byte[hexString.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                // Parsing is case-insensitive: "a1B2" gives the bytes 0xA1 and 0xB2.
                bytes[i] = Convert.ToByte(hexString.Substring(i * 2, 2), 16);
            }
            return bytes;
        }

        /// <summary>
        /// DES with the 8-character key as key and IV; the result is Base64.
        /// </summary>
        public string EncryptDES(string text, string key)
        {
            using (DES des = DES.Create())
            using (ICryptoTransform transform = des.CreateEncryptor(Encoding.UTF8.GetBytes(key), Encoding.UTF8.GetBytes(key)))
            {
                byte[] input = Encoding.UTF8.GetBytes(text);
                // The key bytes serve as both key and IV, with the default CBC mode and PKCS7
                // padding. Output is padded to whole 8-byte blocks, so a 5-byte text becomes 8
                // bytes, which is 12 Base64 characters.
                return Convert.ToBase64String(transform.TransformFinalBlock(input, 0, input.Length));
            }
        }

        private string DecryptDES(string text, string key)
        {
            using (DES des = DES.Create())
            using (ICryptoTransform transform = des.CreateDecryptor(Encoding.UTF8.GetBytes(key), Encoding.UTF8.GetBytes(key)))
            {
                byte[] input = Convert.FromBase64String(text);
                return Encoding.UTF8.GetString(transform.TransformFinalBlock(input, 0, input.Length));
            }
        }

        /// <summary>
        /// "" when the activation file written by set_system is valid for this machine and not
        /// expired; otherwise the message to show.
        /// </summary>
        public string verify_machine()
        {
            string path = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData).ToString() + "\\home-json.json";
            if (!File.Exists(path))
            {
                return "软件未激活！请在系统设置中激活！";
            }
            try
            {
                verify_js verifyJS = JsonConvert.DeserializeObject<verify_js>(DecryptDES(File.ReadAllText(path), "<DESKEY>"));
                // a5 must equal EncryptDES of a1 to a4 joined in that order, so changing any of
                // those fields without recomputing a5 fails. A clock set before the a2 date also
                // fails here.
                if (verifyJS.a5 != EncryptDES(verifyJS.a1 + verifyJS.a2 + verifyJS.a3 + verifyJS.a4, "<DESKEY>")
                    || verifyJS.a1 != byteToHexStr(get_machine_code())
                    || DateTime.Now < Convert.ToDateTime(verifyJS.a2))
                {
                    return "无法验证,请尝试重新激活！";
                }
                // Expiry is checked only after the checks above pass, so a file that fails them
                // reports "cannot verify" even if it is also out of date. A clock exactly at a4
                // still passes.
                if (DateTime.Now > Convert.ToDateTime(verifyJS.a4))
                {
                    return "软件已过期！请重新激活！";
                }
            }
            catch (Exception ex)
            {
                // Failures in Base64, decryption, JSON or date parsing, and a JSON text of null,
                // all end here with the same message as a failed check.
                log_write.LogWrite(ex);
                return "无法验证,请尝试重新激活！";
            }
            return "";
        }
    }
}
