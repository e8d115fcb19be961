// Stand-in for the NModbus4 library (no registry here serves it): a Modbus TCP master with only the
// members that the program calls.
using System;
using System.IO;
using System.Net.Sockets;

namespace Modbus.Device
{
    public class ModbusIpMaster
    {
        private readonly TcpClient client;
        private ushort transaction_id;

        private ModbusIpMaster(TcpClient client)
        {
            this.client = client;
        }

        public static ModbusIpMaster CreateIp(TcpClient tcpClient)
        {
            return new ModbusIpMaster(tcpClient);
        }

        /// <summary>
        /// Function 0x03 over the client's stream: an MBAP header, then the request; the registers
        /// come back big-endian. An exception reply or a short read throws.
        /// </summary>
        public ushort[] ReadHoldingRegisters(byte slaveAddress, ushort startAddress, ushort numberOfPoints)
        {
            // numberOfPoints is sent unchecked. NModbus4 rejects counts outside 1 to 125 with an
            // ArgumentException.
            transaction_id++;
            byte[] request =
            {
                (byte)(transaction_id >> 8), (byte)transaction_id, 0, 0, 0, 6,
                slaveAddress, 0x03,
                (byte)(startAddress >> 8), (byte)startAddress,
                (byte)(numberOfPoints >> 8), (byte)numberOfPoints
            };
            NetworkStream stream = client.GetStream();
            stream.Write(request, 0, request.Length);

            byte[] header = read_exactly(stream, 7);
            if (((header[0] << 8) | header[1]) != transaction_id)
                throw new IOException("Modbus reply has another transaction id.");
            byte[] pdu = read_exactly(stream, ((header[4] << 8) | header[5]) - 1);
            if (pdu.Length < 2)
                throw new IOException("Modbus reply is too short.");
            // An exception reply throws IOException here, whereas NModbus4 throws its
            // SlaveException.
            if (pdu[0] == (0x03 | 0x80))
                throw new IOException("Modbus exception reply, code " + pdu[1] + ".");
            if (pdu[0] != 0x03 || pdu[1] != numberOfPoints * 2 || pdu.Length < 2 + numberOfPoints * 2)
                throw new IOException("Modbus reply does not answer the request.");
            ushort[] registers = new ushort[numberOfPoints];
            for (int i = 0; i < numberOfPoints; i++)
                registers[i] = (ushort)((pdu[2 + 2 * i] << 8) | pdu[3 + 2 * i]);
            return registers;
        }

        private static byte[] read_exactly(Stream stream, int count)
        {
            if (count < 0)
                throw new IOException("Modbus reply has a bad length.");
            byte[] buffer = new byte[count];
            int read = 0;
            while (read < count)
            {
                int n = stream.Read(buffer, read, count - read);
                if (n == 0)
                    throw new IOException("Modbus reply ended early.");
                read += n;
            }
            return buffer;
        }
    }
}
