/*
 * Hosts one WCF service object over net.tcp on localhost port 8523, under a caller-chosen name,
 * with security off. Clients call Subscribe to hand over their IExportClient callback channel and
 * get back the symbols registered so far. The owning code then calls RegisterSymbol, SendTick and
 * UnregisterSymbol, and each call is fanned out through Broadcast to every subscribed callback.
 * The callback list and the symbol list are both guarded by locking the clients list. Open must be
 * called before anyone can subscribe, and Close stops hosting.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;

namespace QExport.Service
{
    /// <summary>
    /// The callback contract makes every session's callback channel implement IExportClient.
    /// </summary>
    [ServiceContract(CallbackContract = typeof(IExportClient))]
    public interface IExportService
    {
        // Subscribes the caller to IExportClient's calls; returns the symbols registered now.
        [OperationContract]
        string[] Subscribe();
    }

    public interface IExportClient
    {
        /// <summary>
        /// One-way, so the service gets no reply message for a tick.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void SendTick(string symbol, MqlTick tick);

        [OperationContract(IsOneWay = true)]
        void RegisterSymbol(string symbol);

        [OperationContract(IsOneWay = true)]
        void UnregisterSymbol(string symbol);
    }

    /// <summary>
    /// ServiceHost(object) needs Single mode. Multiple concurrency lets calls from several threads
    /// run at once, which is why both lists are touched only under a lock.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class ExportService : IExportService
    {
        /// <summary>
        /// Static, so clients build their factories with the same binding as the host.
        /// </summary>
        public static readonly NetTcpBinding Binding = new NetTcpBinding(SecurityMode.None);

        /// <summary>
        /// Also the lock object for symbols.
        /// </summary>
        readonly List<IExportClient> clients = new List<IExportClient>();
        readonly List<string> symbols = new List<string>();
        readonly ServiceHost host;

        public ExportService(string serverName)
        {
            // Hosts this very instance rather than one object per session.
            host = new ServiceHost(this);
            host.AddServiceEndpoint(typeof(IExportService), Binding, Address(serverName));
        }

        public static string Address(string serverName)
        {
            return "net.tcp://localhost:8523/" + serverName;
        }

        public void Open()
        {
            host.Open();
        }

        public void Close()
        {
            host.Close();
        }

        public string[] Subscribe()
        {
            lock (clients)
            {
                // OperationContext.Current exists only inside a service operation, so this line
                // works only when a client calls it over the channel.
                clients.Add(OperationContext.Current.GetCallbackChannel<IExportClient>());
                return symbols.ToArray();
            }
        }

        public void SendTick(string symbol, MqlTick tick)
        {
            // Symbols are not checked, so a tick for an unregistered symbol still goes out.
            Broadcast(client => client.SendTick(symbol, tick));
        }

        public void RegisterSymbol(string symbol)
        {
            lock (clients)
            {
                // A duplicate registration is ignored and nothing is broadcast.
                if (symbols.Contains(symbol))
                    return;
                symbols.Add(symbol);
                // Broadcast takes the same lock again, which Monitor allows on the same thread.
                Broadcast(client => client.RegisterSymbol(symbol));
            }
        }

        public void UnregisterSymbol(string symbol)
        {
            lock (clients)
            {
                // Remove returns false for an unknown symbol, so nothing is broadcast.
                if (symbols.Remove(symbol))
                    Broadcast(client => client.UnregisterSymbol(symbol));
            }
        }

        /// <summary>
        /// Walking backwards lets RemoveAt drop an entry without shifting the ones not yet visited.
        /// Every call runs under the lock, so one slow client holds up other broadcasts and
        /// subscriptions.
        /// </summary>
        void Broadcast(Action<IExportClient> call)
        {
            lock (clients)
            {
                // By index: a callback proxy can't be told apart by Equals.
                for (int i = clients.Count - 1; i >= 0; i--)
                {
                    try
                    {
                        call(clients[i]);
                    }
                    catch (Exception)
                    {
                        // A client that can't be reached is dropped; the others go on.
                        clients.RemoveAt(i);
                    }
                }
            }
        }
    }
}
