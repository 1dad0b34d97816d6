// Stand-in for the vision board, the camera device that CadShotVision, HideShot, PrintShot and the camera
// calibration talk to. Run on this machine, it answers the CALLABEX discovery request (UDP 9460) as a vision
// device at the address given, answers the commands the device code sends it (health, stored settings, file
// writes) and serves over HTTP the photo (cgi-bin/photograph.py, the image file given at start) and the files
// written to it (calibration.yaml).
//
//     mono VisionBoard.exe <image file> [address [subnet mask]]
//
// The address (default 127.0.0.2, on this machine's loopback) must not be one of the network cards' own: the
// programs bind those on port 9460 themselves. The default mask 0.0.0.0 puts it in the subnet of every card,
// so the discovery wizard takes it as reachable.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace VisionBoard
{
    public static class Program
    {
        private const int Port = 9460;
        private const uint DiscoverySignature = 0x416D7800;    // "Amx\0": the discovery request and answer
        private const uint CommandSignature = 0x414D5800;      // "AMX\0": every other command
        private const uint VisionSignature = 0x56697332;       // "Vis2"
        private const uint WebServerBit = 0x04;

        private static readonly byte[] Mac = { 0x02, 0x00, 0x56, 0x69, 0x73, 0x32 };
        private static readonly ConcurrentDictionary<string, string> Settings = new ConcurrentDictionary<string, string>();
        private static readonly ConcurrentDictionary<string, byte[]> Files = new ConcurrentDictionary<string, byte[]>();
        private static string _imageFile;
        private static IPAddress _address;
        private static IPAddress _mask;

        public static int Main(string[] args)
        {
            if (args.Length < 1 || !File.Exists(args[0]))
            {
                Console.Error.WriteLine("usage: VisionBoard.exe <image file> [address [subnet mask]]");
                return 1;
            }

            Start(args[0], IPAddress.Parse(args.Length > 1 ? args[1] : "127.0.0.2"), IPAddress.Parse(args.Length > 2 ? args[2] : "0.0.0.0"));
            Console.WriteLine($"Vision board {BitConverter.ToString(Mac)} at {_address} (mask {_mask}), photo {_imageFile}");
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        /// <summary>
        /// Starts the UDP and HTTP listeners on background threads.
        /// </summary>
        private static void Start(string imageFile, IPAddress address, IPAddress mask)
        {
            _imageFile = Path.GetFullPath(imageFile);
            _address = address;
            _mask = mask;

            // Replies go out from the device's own address; broadcasts arrive on the second socket.
            var unicast = Bind(address);
            var broadcast = Bind(IPAddress.Broadcast);
            StartThread(() => Receive(unicast, unicast));
            StartThread(() => Receive(broadcast, unicast));

            var http = new HttpListener();
            http.Prefixes.Add($"http://{address}:80/");
            http.Start();
            StartThread(() => Serve(http));
        }

        private static void StartThread(ThreadStart start) => new Thread(start) { IsBackground = true }.Start();

        private static UdpClient Bind(IPAddress address)
        {
            var client = new UdpClient(AddressFamily.InterNetwork) { ExclusiveAddressUse = false, EnableBroadcast = true };
            client.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            client.Client.Bind(new IPEndPoint(address, Port));
            return client;
        }

        private static void Receive(UdpClient socket, UdpClient replySocket)
        {
            while (true)
            {
                var from = new IPEndPoint(IPAddress.Any, 0);
                byte[] request = socket.Receive(ref from);
                byte[] reply = null;
                try
                {
                    reply = Answer(request);
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine(ex.Message);
                }

                if (reply != null)
                {
                    replySocket.Send(reply, reply.Length, from);
                }
            }
        }

        /// <summary>
        /// The answer to one datagram, or null for one that is not for this device.
        /// </summary>
        private static byte[] Answer(byte[] request)
        {
            var reader = new BinaryReader(new MemoryStream(request));
            uint signature = ReadUInt32(reader);
            ReadUInt32(reader); // length
            uint command = ReadUInt32(reader);

            var answer = new MemoryStream();
            var writer = new BinaryWriter(answer);
            if (signature == DiscoverySignature && command == 0x00AE0001)
            {
                WriteUInt32(writer, DiscoverySignature);
                WriteUInt32(writer, 0);
                WriteUInt32(writer, command | 0x80000000);
                writer.Write(Mac);
                WriteUInt32(writer, VisionSignature);
                WriteUInt32(writer, WebServerBit);
                writer.Write(_address.GetAddressBytes());
                writer.Write(_mask.GetAddressBytes());
                writer.Write(new byte[4]); // no gateway
                writer.Write(Environment.MachineName);
                return Finish(answer);
            }

            if (signature != CommandSignature || request.Length < 18 || !reader.ReadBytes(6).SequenceEqual(Mac))
            {
                return null;
            }

            WriteUInt32(writer, CommandSignature);
            WriteUInt32(writer, 0);
            WriteUInt32(writer, command | 0x80000000);
            writer.Write(Mac);
            switch (command)
            {
                case 0x00AE0004: // health: every check passes
                    WriteUInt32(writer, 0);
                    break;

                case 0x00AE0005: // save a setting
                    Settings[reader.ReadString()] = reader.ReadString();
                    WriteUInt32(writer, 0);
                    break;

                case 0x00AE0006: // query a setting: unknown ones are empty
                    writer.Write(Settings.TryGetValue(reader.ReadString(), out var value) ? value : "");
                    break;

                case 0x00AE0008: // write part of a file at an offset
                    uint offset = ReadUInt32(reader);
                    string name = reader.ReadString();
                    byte[] data = reader.ReadBytes(request.Length - (int)reader.BaseStream.Position);
                    Files.AddOrUpdate(name, _ => Write(new byte[0], offset, data), (_, old) => Write(old, offset, data));
                    WriteUInt32(writer, offset);
                    break;

                default:
                    Console.Error.WriteLine($"command 0x{command:X8} is not answered");
                    return null;
            }

            return Finish(answer);
        }

        private static byte[] Write(byte[] file, uint offset, byte[] data)
        {
            var result = new byte[offset + data.Length];
            Array.Copy(file, result, Math.Min(file.Length, (int)offset));
            Array.Copy(data, 0, result, offset, data.Length);
            return result;
        }

        /// <summary>
        /// The message with its total length written after the signature.
        /// </summary>
        private static byte[] Finish(MemoryStream answer)
        {
            byte[] message = answer.ToArray();
            var length = BitConverter.GetBytes(IPAddress.HostToNetworkOrder(message.Length));
            Array.Copy(length, 0, message, 4, 4);
            return message;
        }

        private static uint ReadUInt32(BinaryReader reader) => (uint)IPAddress.NetworkToHostOrder(reader.ReadInt32());

        private static void WriteUInt32(BinaryWriter writer, uint value) => writer.Write(IPAddress.HostToNetworkOrder((int)value));

        private static void Serve(HttpListener http)
        {
            while (true)
            {
                var context = http.GetContext();
                string path = context.Request.Url.AbsolutePath.TrimStart('/');
                byte[] body = null;
                if (path == "cgi-bin/photograph.py")
                {
                    body = File.ReadAllBytes(_imageFile);
                }
                else if (!Files.TryGetValue(path, out body))
                {
                    context.Response.StatusCode = 404;
                }

                Console.WriteLine($"{context.Request.HttpMethod} /{path} {context.Response.StatusCode}");
                if (body != null)
                {
                    context.Response.ContentLength64 = body.Length;
                    context.Response.OutputStream.Write(body, 0, body.Length);
                }

                context.Response.Close();
            }
        }
    }
}
