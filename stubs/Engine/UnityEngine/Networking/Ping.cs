// Stand-in for UnityEngine.Ping: an ICMP echo on the thread pool; while STANDIN_REDIRECT is set, an address other than loopback is measured as a TCP connect to the redirect address instead (the server stand-in stands for the network).
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class Ping
    {
        private static int inFlight;
        private static bool hooked;

        private readonly Task<int> task;

        public Ping(string address)
        {
            if (!hooked)
            {
                hooked = true;
                EngineHost.RegisterPendingSource(() => Volatile.Read(ref inFlight));
            }
            Interlocked.Increment(ref inFlight);
            task = Task.Run(() =>
            {
                try
                {
                    return Measure(address);
                }
                finally
                {
                    Interlocked.Decrement(ref inFlight);
                }
            });
        }

        public bool isDone
        {
            get { return task.IsCompleted; }
        }

        /// <summary>The round trip in milliseconds, or -1 when the address couldn't be reached.</summary>
        public int time
        {
            get { return task.IsCompleted ? task.Result : -1; }
        }

        private static int Measure(string address)
        {
            IPAddress ip;
            if (!IPAddress.TryParse(address ?? "", out ip))
            {
                return -1;
            }
            string redirect = Environment.GetEnvironmentVariable("STANDIN_REDIRECT");
            Uri destination;
            if (!IPAddress.IsLoopback(ip) && !string.IsNullOrEmpty(redirect) && Uri.TryCreate(redirect, UriKind.Absolute, out destination))
            {
                try
                {
                    var watch = Stopwatch.StartNew();
                    using (var client = new TcpClient())
                    {
                        if (!client.ConnectAsync(destination.Host, destination.Port).Wait(1000))
                        {
                            return -1;
                        }
                    }
                    return (int)watch.ElapsedMilliseconds;
                }
                catch (Exception)
                {
                    return -1;
                }
            }
            try
            {
                using (var ping = new System.Net.NetworkInformation.Ping())
                {
                    var reply = ping.Send(ip, 1000);
                    return reply.Status == System.Net.NetworkInformation.IPStatus.Success ? (int)reply.RoundtripTime : -1;
                }
            }
            catch (Exception)
            {
                return -1;
            }
        }
    }
}
