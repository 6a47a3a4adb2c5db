// Serves an IServer in this process, connects to it and calls Get() on the proxy.
// Usage: dotnet run --project example [-- host]
using System;
using Ixvera.IFace.Dmmi;
using Ixvera.IFace.Dmmiprintererror;
using Ixvera.Proglibs.Ipc2;

PrinterServer server = new PrinterServer();
ServerConnector.RegisterServer(server);
IServer proxy = ServerConnector.Connect(args.Length > 0 ? args[0] : null);
IErrorServer previous = null;
// The first two calls get back the same error server, so the second reports the same proxy as the
// first; the third follows the switch and reports a different stub.
for (int call = 1; call <= 3; call++)
{
    if (call == 3)
    {
        server.Current = new PrinterError();
        Console.WriteLine("The server switched to another error server.");
    }
    IErrorServer error = proxy.Get();
    Console.WriteLine("Get() #" + call + ": error-server proxy for stub " + ((IProxy)error).StubId + ", same proxy as before: " + ReferenceEquals(error, previous));
    previous = error;
}
ServerConnector.Disconnect(proxy);
ServerConnector.UnregisterServer();

class PrinterError : IErrorServer
{
}

class PrinterServer : IServer
{
    public IErrorServer Current = new PrinterError();
    public IErrorServer Get()
    {
        return Current;
    }
}
