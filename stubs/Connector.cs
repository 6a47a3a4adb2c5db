// Stand-in for Ixvera.Proglibs.Ipc2: serves an instance over TCP, and connects to it.
// The port is derived from the server name, so a client finds the server without setup.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
namespace Ixvera.Proglibs.Ipc2
{
    public class Connector
    {
        private TcpListener mListener;
        private readonly List<ConnectionHandler> mServed = new List<ConnectionHandler>();

        public void SetProtocolChksum(string chksum)
        {
            // The clients of this stand-in send no checksum to compare it with.
        }
        public void RegisterServerImpl(string name, bool allowRemote, Type type, object instance, Func<object, Int32, ConnectionHandler, IStub> stubFactory, List<string> modules)
        {
            mListener = new TcpListener(allowRemote ? IPAddress.Any : IPAddress.Loopback, PortOf(name));
            mListener.Start();
            TcpListener listener = mListener;
            Start(() =>
            {
                while (true)
                {
                    ConnectionHandler ch;
                    try
                    {
                        ch = new ConnectionHandler(listener.AcceptTcpClient(), true, modules);
                    }
                    catch (Exception)
                    {
                        return; // stopped listening
                    }
                    lock (mServed)
                    {
                        mServed.Add(ch);
                    }
                    Start(() =>
                    {
                        ch.Serve(stubFactory(instance, 0, ch));
                        lock (mServed)
                        {
                            mServed.Remove(ch);
                        }
                    });
                }
            });
        }
        public void UnregisterServerImpl()
        {
            mListener?.Stop();
            mListener = null;
            lock (mServed)
            {
                mServed.ForEach(ch => ch.Close());
            }
        }
        public ConnectionHandler ConnectImpl(string name, string host, List<string> modules)
        {
            return new ConnectionHandler(new TcpClient(host ?? "localhost", PortOf(name)), false, modules);
        }
        public void DisconnectImpl(ConnectionHandler ch)
        {
            ch.Close();
        }
        private static int PortOf(string name)
        {
            int port = 0;
            foreach (char c in name)
            {
                port = (port * 31 + c) % 10000;
            }
            return 20000 + port;
        }
        private static void Start(ThreadStart run)
        {
            new Thread(run) { IsBackground = true }.Start();
        }
    }
}
