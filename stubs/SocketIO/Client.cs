// Stand-in for the Socket.IO client library the game used (namespace SocketIOClient: Client,
// MessageEventArgs, ErrorEventArgs), as WeltadexGameSocket calls it. It hands on to the NuGet package
// SocketIOClient 3.0.6 (class SocketIO, Engine.IO v4 / Socket.IO v4) and speaks the "message" event:
// Send emits the text as "message", a received "message" raises Message.
// Connect() returns at once; Opened, Message, SocketConnectionClosed and Error come later from the
// connection's threads, like the old client's callbacks, one at a time. If the constructing thread has
// a SynchronizationContext, they are posted to it instead.
using System;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace SocketIOClient
{
    public class SocketIOMessage
    {
        public SocketIOMessage(string eventName, string messageText)
        {
            Event = eventName;
            MessageText = messageText;
        }

        public string Event { get; private set; }
        public string MessageText { get; private set; }
    }

    public class MessageEventArgs : EventArgs
    {
        public MessageEventArgs(SocketIOMessage message)
        {
            Message = message;
        }

        public SocketIOMessage Message { get; private set; }
    }

    public class ErrorEventArgs : EventArgs
    {
        public ErrorEventArgs(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; private set; }
    }

    public class Client
    {
        private readonly string address;
        private readonly SynchronizationContext context;
        private readonly object gate = new object();
        private readonly object raising = new object();
        private SocketIO socket;
        private Task sending = Task.CompletedTask;
        private bool closed;

        public event EventHandler Opened;
        public event EventHandler<MessageEventArgs> Message;
        public event EventHandler SocketConnectionClosed;
        public event EventHandler<ErrorEventArgs> Error;

        // The game passes addresses like "http://localhost:3000/" or, typed in the menu, "localhost:3000".
        public Client(string url)
        {
            address = Normalize(url);
            context = SynchronizationContext.Current;
        }

        public void Connect()
        {
            SocketIO s;
            try {
                s = new SocketIO(address, new SocketIOOptions { Reconnection = false });
            } catch (Exception e) {
                Raise(() => Error?.Invoke(this, new ErrorEventArgs(e)));
                return;
            }
            s.OnConnected += (sender, e) => Raise(() => Opened?.Invoke(this, EventArgs.Empty));
            s.OnDisconnected += (sender, reason) => Raise(() => SocketConnectionClosed?.Invoke(this, EventArgs.Empty));
            s.OnError += (sender, text) => Raise(() => Error?.Invoke(this, new ErrorEventArgs(new Exception(text))));
            s.On("message", response => {
                JsonElement value = response.GetValue(0);
                string text = value.ValueKind == JsonValueKind.String ? value.GetString() : value.GetRawText();
                Raise(() => Message?.Invoke(this, new MessageEventArgs(new SocketIOMessage("message", text))));
            });
            lock (gate) {
                if (closed) {
                    return;
                }
                socket = s;
            }
            // Run off the caller's SynchronizationContext, so the connection never waits for the caller.
            Task.Run(() => s.ConnectAsync()).ContinueWith(t => RaiseFailure(t), CancellationToken.None, TaskContinuationOptions.OnlyOnFaulted, TaskScheduler.Default);
        }

        // Sends keep their order: each one starts when the one before it is done.
        public void Send(string text)
        {
            lock (gate) {
                SocketIO s = socket;
                if (s == null) {
                    return;
                }
                sending = sending.ContinueWith(_ => s.EmitAsync("message", text), TaskScheduler.Default).Unwrap();
                sending.ContinueWith(t => RaiseFailure(t), CancellationToken.None, TaskContinuationOptions.OnlyOnFaulted, TaskScheduler.Default);
            }
        }

        // Lets the queued sends go out (waiting a second at most), then disconnects. A closed client
        // raises no more events.
        public void Close()
        {
            SocketIO s;
            Task pending;
            lock (gate) {
                closed = true;
                s = socket;
                socket = null;
                pending = sending;
            }
            if (s == null) {
                return;
            }
            try {
                pending.Wait(1000);
            } catch (Exception) {
            }
            try {
                Task.Run(() => s.DisconnectAsync()).Wait(1000);
            } catch (Exception) {
            }
            try {
                s.Dispose();
            } catch (Exception) {
            }
        }

        private void RaiseFailure(Task task)
        {
            Exception e = task.Exception.InnerExceptions.Count == 1 ? task.Exception.InnerException : task.Exception;
            Raise(() => Error?.Invoke(this, new ErrorEventArgs(e)));
        }

        private void Raise(Action handler)
        {
            if (context != null) {
                context.Post(_ => Invoke(handler), null);
            } else {
                Invoke(handler);
            }
        }

        private void Invoke(Action handler)
        {
            lock (gate) {
                if (closed) {
                    return;
                }
            }
            // One event at a time; a handler that throws is reported without breaking the connection.
            lock (raising) {
                try {
                    handler();
                } catch (Exception e) {
                    Console.Error.WriteLine("SocketIOClient: event handler failed: " + e);
                }
            }
        }

        private static string Normalize(string url)
        {
            string a = (url ?? "").Trim();
            if (a.StartsWith("ws://", StringComparison.OrdinalIgnoreCase)) {
                a = "http://" + a.Substring(5);
            } else if (a.StartsWith("wss://", StringComparison.OrdinalIgnoreCase)) {
                a = "https://" + a.Substring(6);
            } else if (!a.Contains("://")) {
                a = "http://" + a;
            }
            return a;
        }
    }
}
