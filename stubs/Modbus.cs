// Stand-in for a Modbus library (namespaces Modbus.Device and Modbus.IO), which no registry
// here serves: a small Modbus RTU master over a SerialPort with only the members that the
// program calls.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Threading;

namespace Modbus.IO
{
    /// <summary>
    /// Sends one request and reads its reply: station, function code, data and CRC-16/Modbus
    /// (low byte first). ReadTimeout bounds the wait for a reply in ms; Retries repeats a
    /// request that timed out or came back broken that many extra times.
    /// </summary>
    public class ModbusSerialTransport
    {
        private readonly SerialPort port;
        private readonly object syncLock = new object();

        internal ModbusSerialTransport(SerialPort port)
        {
            this.port = port;
            ReadTimeout = 1000;
            WriteTimeout = 1000;
            Retries = 3;
        }

        public int ReadTimeout { get; set; }
        public int WriteTimeout { get; set; }
        public int Retries { get; set; }

        private static ushort Crc16(byte[] data, int length)
        {
            ushort crc = 0xFFFF;
            for (int i = 0; i < length; i++)
            {
                crc ^= data[i];
                for (int bit = 0; bit < 8; bit++)
                    crc = (ushort)((crc & 1) != 0 ? (crc >> 1) ^ 0xA001 : crc >> 1);
            }
            return crc;
        }

        /// <summary>Sends station + pdu and returns the reply's data after the function code.</summary>
        internal byte[] Transact(byte slave, byte[] pdu)
        {
            lock (syncLock)
            {
                for (int attempt = 0; ; attempt++)
                {
                    try
                    {
                        return TransactOnce(slave, pdu);
                    }
                    catch (Exception ex) when ((ex is TimeoutException || ex is IOException) && attempt < Retries)
                    {
                    }
                }
            }
        }

        private byte[] TransactOnce(byte slave, byte[] pdu)
        {
            byte[] frame = new byte[pdu.Length + 3];
            frame[0] = slave;
            Array.Copy(pdu, 0, frame, 1, pdu.Length);
            ushort crc = Crc16(frame, frame.Length - 2);
            frame[frame.Length - 2] = (byte)(crc & 0xFF);
            frame[frame.Length - 1] = (byte)(crc >> 8);

            port.WriteTimeout = WriteTimeout;
            port.DiscardInBuffer();
            port.Write(frame, 0, frame.Length);

            Stopwatch clock = Stopwatch.StartNew();
            List<byte> reply = new List<byte>(Read(2, clock));
            byte function = pdu[0];
            if (reply[1] == (function | 0x80))
            {
                reply.AddRange(Read(3, clock)); // exception code and CRC
            }
            else if (function <= 4)
            {
                byte count = Read(1, clock)[0];
                reply.Add(count);
                reply.AddRange(Read(count + 2, clock));
            }
            else
            {
                reply.AddRange(Read(6, clock)); // address, quantity and CRC
            }

            int length = reply.Count;
            ushort got = (ushort)(reply[length - 2] | (reply[length - 1] << 8));
            if (got != Crc16(reply.ToArray(), length - 2))
                throw new IOException("CRC error in the reply.");
            if (reply[0] != slave)
                throw new IOException("Reply from station " + reply[0] + ", expected " + slave + ".");
            if (reply[1] == (function | 0x80))
                throw new InvalidOperationException("Modbus exception reply: function " + function + ", exception code " + reply[2] + ".");
            if (reply[1] != function)
                throw new IOException("Reply with function " + reply[1] + ", expected " + function + ".");

            return reply.GetRange(2, length - 4).ToArray();
        }

        /// <summary>
        /// Here ReadTimeout bounds the whole reply, counted from the send, and the port's own
        /// ReadTimeout is never set, whereas the library passes ReadTimeout to the port for each
        /// read.
        /// </summary>
        private byte[] Read(int count, Stopwatch clock)
        {
            byte[] buffer = new byte[count];
            int done = 0;
            while (done < count)
            {
                if (port.BytesToRead > 0)
                {
                    done += port.Read(buffer, done, Math.Min(count - done, port.BytesToRead));
                }
                else if (clock.ElapsedMilliseconds > ReadTimeout)
                {
                    throw new TimeoutException("The operation has timed out.");
                }
                else
                {
                    Thread.Sleep(2);
                }
            }
            return buffer;
        }
    }
}

namespace Modbus.Device
{
    using Modbus.IO;

    public class ModbusSerialMaster
    {
        private ModbusSerialMaster(SerialPort port)
        {
            Transport = new ModbusSerialTransport(port);
        }

        public ModbusSerialTransport Transport { get; private set; }

        public static ModbusSerialMaster CreateRtu(SerialPort port)
        {
            return new ModbusSerialMaster(port);
        }

        /// <summary>
        /// Point counts are not checked in this stub's read and write methods, unlike the library,
        /// which throws ArgumentException for a count outside the function's limit, such as 1 to
        /// 2000 coils.
        /// </summary>
        public bool[] ReadCoils(byte slaveAddress, ushort startAddress, ushort numberOfPoints)
        {
            return ReadBits(1, slaveAddress, startAddress, numberOfPoints);
        }

        public bool[] ReadInputs(byte slaveAddress, ushort startAddress, ushort numberOfPoints)
        {
            return ReadBits(2, slaveAddress, startAddress, numberOfPoints);
        }

        public ushort[] ReadHoldingRegisters(byte slaveAddress, ushort startAddress, ushort numberOfPoints)
        {
            return ReadRegisters(3, slaveAddress, startAddress, numberOfPoints);
        }

        public ushort[] ReadInputRegisters(byte slaveAddress, ushort startAddress, ushort numberOfPoints)
        {
            return ReadRegisters(4, slaveAddress, startAddress, numberOfPoints);
        }

        public void WriteMultipleCoils(byte slaveAddress, ushort startAddress, bool[] data)
        {
            byte[] pdu = Header(15, startAddress, data.Length, (data.Length + 7) / 8);
            for (int i = 0; i < data.Length; i++)
            {
                if (data[i])
                    pdu[6 + i / 8] |= (byte)(1 << (i % 8));
            }
            Transport.Transact(slaveAddress, pdu);
        }

        public void WriteMultipleRegisters(byte slaveAddress, ushort startAddress, ushort[] data)
        {
            byte[] pdu = Header(16, startAddress, data.Length, data.Length * 2);
            for (int i = 0; i < data.Length; i++)
            {
                pdu[6 + i * 2] = (byte)(data[i] >> 8);
                pdu[7 + i * 2] = (byte)(data[i] & 0xFF);
            }
            Transport.Transact(slaveAddress, pdu);
        }

        /// <summary>Function code, start and quantity high byte first, then the byte count and room for the data when there is any.</summary>
        private static byte[] Header(byte function, ushort start, int quantity, int dataBytes)
        {
            byte[] pdu = new byte[dataBytes > 0 ? 6 + dataBytes : 5];
            pdu[0] = function;
            pdu[1] = (byte)(start >> 8);
            pdu[2] = (byte)(start & 0xFF);
            pdu[3] = (byte)(quantity >> 8);
            pdu[4] = (byte)(quantity & 0xFF);
            if (dataBytes > 0)
                pdu[5] = (byte)dataBytes;
            return pdu;
        }

        private bool[] ReadBits(byte function, byte slave, ushort start, ushort count)
        {
            byte[] data = Transport.Transact(slave, Header(function, start, count, 0));
            bool[] bits = new bool[count];
            for (int i = 0; i < count; i++)
                bits[i] = (data[1 + i / 8] & (1 << (i % 8))) != 0;
            return bits;
        }

        private ushort[] ReadRegisters(byte function, byte slave, ushort start, ushort count)
        {
            byte[] data = Transport.Transact(slave, Header(function, start, count, 0));
            ushort[] registers = new ushort[count];
            for (int i = 0; i < count; i++)
                registers[i] = (ushort)((data[1 + i * 2] << 8) | data[2 + i * 2]);
            return registers;
        }
    }
}
