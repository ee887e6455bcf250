// Stand-in for fo-dicom's DicomClient: over TCP (no TLS) it opens a DICOM association (PS3.8),
// sends each C-ECHO request (PS3.7), hands on its response, then releases the association.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Dicom.Log;

namespace Dicom.Network
{
    public class DicomClient
    {
        private const string VerificationSopClass = "1.2.840.10008.1.1";
        private const byte ContextId = 1;
        private readonly List<DicomCEchoRequest> requests = new List<DicomCEchoRequest>();

        /// <summary>
        /// Takes only C-ECHO requests, whereas fo-dicom's client accepts any DicomRequest.
        /// </summary>
        public void AddRequest(DicomCEchoRequest request)
        {
            this.requests.Add(request);
        }

        /// <summary>
        /// useTls is never read and the stream is always plain TCP, unlike fo-dicom, which uses TLS
        /// when the flag is true.
        /// </summary>
        public async Task SendAsync(string host, int port, bool useTls, string callingAe, string calledAe)
        {
            using (var tcp = new TcpClient())
            {
                await tcp.ConnectAsync(host, port);
                var stream = tcp.GetStream();
                Logger.Info($"Association request from {callingAe} to {calledAe} at {host}:{port}");
                await WritePdu(stream, 0x01, AssociateRequest(callingAe, calledAe));
                var (type, body) = await ReadPdu(stream);
                if (type == 0x03)
                {
                    throw new DicomAssociationRejectedException(body[1], body[2], body[3]);
                }
                if (type != 0x02)
                {
                    throw new IOException($"Unexpected PDU type {type} in answer to the association request");
                }
                var accepted = ContextAccepted(body);
                Logger.Info(accepted ? "Association accepted" : "Verification presentation context rejected");
                for (var i = 0; accepted && i < this.requests.Count; i++)
                {
                    await WritePdu(stream, 0x04, Pdv(EchoCommand((ushort)(i + 1))));
                    var status = new DicomStatus(await ReadEchoStatus(stream));
                    Logger.Info($"C-ECHO response, status {status}");
                    this.requests[i].OnResponseReceived?.Invoke(this.requests[i], new DicomCEchoResponse(status));
                }
                await WritePdu(stream, 0x05, new byte[4]);
                await ReadPdu(stream);
                Logger.Info("Association released");
            }
        }

        private static byte[] AssociateRequest(string callingAe, string calledAe)
        {
            var context = Concat(new byte[] { ContextId, 0, 0, 0 }, Item(0x30, Ascii(VerificationSopClass)), Item(0x40, Ascii("1.2.840.10008.1.2")));
            var userInfo = Concat(Item(0x51, BigEndian(16384, 4)), Item(0x52, Ascii("2.25.292461784502135218710466931805283372945")));
            return Concat(BigEndian(1, 2), new byte[2], AeTitle(calledAe), AeTitle(callingAe), new byte[32],
                Item(0x10, Ascii("1.2.840.10008.3.1.1.1")), Item(0x20, context), Item(0x50, userInfo));
        }

        /// <summary>
        /// Finds the answer to our presentation context among the items after the fixed 68 bytes of an A-ASSOCIATE-AC.
        /// </summary>
        private static bool ContextAccepted(byte[] body)
        {
            for (var i = 68; i + 4 <= body.Length; i += 4 + (body[i + 2] << 8 | body[i + 3]))
            {
                if (body[i] == 0x21 && body[i + 4] == ContextId)
                {
                    return body[i + 6] == 0;
                }
            }
            return false;
        }

        private static byte[] EchoCommand(ushort messageId)
        {
            var uid = Ascii(VerificationSopClass);
            var rest = Concat(
                Element(0x0002, uid.Length % 2 == 0 ? uid : Concat(uid, new byte[1])),
                Element(0x0100, BitConverter.GetBytes((ushort)0x0030)),
                Element(0x0110, BitConverter.GetBytes(messageId)),
                Element(0x0800, BitConverter.GetBytes((ushort)0x0101)));
            return Concat(Element(0x0000, BitConverter.GetBytes(rest.Length)), rest);
        }

        /// <summary>
        /// Gathers the command fragments of the next P-DATA-TF PDUs and returns the status of the C-ECHO-RSP in them.
        /// </summary>
        private static async Task<ushort> ReadEchoStatus(Stream stream)
        {
            var command = new MemoryStream();
            var last = false;
            while (!last)
            {
                var (type, body) = await ReadPdu(stream);
                if (type != 0x04)
                {
                    throw new IOException($"Unexpected PDU type {type} in answer to the C-ECHO request");
                }
                for (var i = 0; i < body.Length; i += 4 + BigEndian(body, i))
                {
                    command.Write(body, i + 6, BigEndian(body, i) - 2);
                    last = (body[i + 5] & 0x03) == 0x03;
                }
            }
            var elements = new Dictionary<ushort, byte[]>();
            var data = command.ToArray();
            for (var i = 0; i + 8 <= data.Length; i += 8 + BitConverter.ToInt32(data, i + 4))
            {
                elements[BitConverter.ToUInt16(data, i + 2)] = data.Skip(i + 8).Take(BitConverter.ToInt32(data, i + 4)).ToArray();
            }
            if (!elements.ContainsKey(0x0100) || BitConverter.ToUInt16(elements[0x0100], 0) != 0x8030 || !elements.ContainsKey(0x0900))
            {
                throw new IOException("The answer is not a C-ECHO response");
            }
            return BitConverter.ToUInt16(elements[0x0900], 0);
        }

        private static async Task WritePdu(Stream stream, byte type, byte[] body)
        {
            var pdu = Concat(new byte[] { type, 0 }, BigEndian(body.Length, 4), body);
            await stream.WriteAsync(pdu, 0, pdu.Length);
        }

        private static async Task<(byte, byte[])> ReadPdu(Stream stream)
        {
            var header = await ReadExactly(stream, 6);
            var body = await ReadExactly(stream, BigEndian(header, 2));
            if (header[0] == 0x07)
            {
                // An A-ABORT surfaces as a plain IOException here, while fo-dicom raises
                // DicomAssociationAbortedException.
                throw new IOException("The association was aborted");
            }
            return (header[0], body);
        }

        private static async Task<byte[]> ReadExactly(Stream stream, int count)
        {
            var buffer = new byte[count];
            for (int read = 0, n; read < count; read += n)
            {
                n = await stream.ReadAsync(buffer, read, count - read);
                if (n == 0)
                {
                    throw new IOException("The connection was closed");
                }
            }
            return buffer;
        }

        private static byte[] Pdv(byte[] command) => Concat(BigEndian(command.Length + 2, 4), new byte[] { ContextId, 0x03 }, command);

        private static byte[] Element(ushort element, byte[] value) => Concat(new byte[2], BitConverter.GetBytes(element), BitConverter.GetBytes(value.Length), value);

        private static byte[] Item(byte type, byte[] value) => Concat(new byte[] { type, 0 }, BigEndian(value.Length, 2), value);

        private static byte[] AeTitle(string ae) => Ascii(ae.PadRight(16).Substring(0, 16));

        private static byte[] Ascii(string text) => Encoding.ASCII.GetBytes(text);

        private static byte[] BigEndian(int value, int size) => Enumerable.Range(0, size).Select(k => (byte)(value >> (8 * (size - 1 - k)))).ToArray();

        private static int BigEndian(byte[] data, int offset) => data[offset] << 24 | data[offset + 1] << 16 | data[offset + 2] << 8 | data[offset + 3];

        private static byte[] Concat(params byte[][] parts) => parts.SelectMany(p => p).ToArray();
    }
}
