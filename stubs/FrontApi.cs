// Stand-in for the front's plug-in API, the point-of-sale host program that loads the plug-in.
// It holds only the members that the plug-in calls and what the front's part needs to drive them;
// it has no licence service.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Xml.Linq;
using Resto.Front.Api.Data.Cheques;
using Resto.Front.Api.RemotingHelpers;

namespace Resto.Front.Api
{
    public interface IFrontPlugin : IDisposable
    {
    }

    public static class PluginContext
    {
        public static NotificationService Notifications { get; } = new NotificationService();
        public static OperationService Operations { get; } = new OperationService();
        public static ConsoleLog Log { get; } = new ConsoleLog();
    }

    public class NotificationService
    {
        internal readonly List<Func<Guid, CashCheque>> CashChequePrinting = new List<Func<Guid, CashCheque>>();

        /// <summary>
        /// The front's part: a cash cheque prints, and each subscribed handler gives what it adds.
        /// </summary>
        public List<CashCheque> PrintCashCheque(Guid orderId)
        {
            return CashChequePrinting.ToList().Select(handler => handler(orderId)).ToList();
        }
    }

    public class OperationService
    {
        private readonly Dictionary<(string, string), RemotableFunc<byte[], byte[]>> externalOperations =
            new Dictionary<(string, string), RemotableFunc<byte[], byte[]>>();

        public void RegisterExternalOperation(string pluginName, string operationName, RemotableFunc<byte[], byte[]> operation)
        {
            externalOperations[(pluginName, operationName)] = operation;
        }

        /// <summary>
        /// The front's part: another program calls a registered operation by its plug-in and operation names.
        /// </summary>
        public byte[] CallExternalOperation(string pluginName, string operationName, byte[] argument)
        {
            return externalOperations[(pluginName, operationName)].Invoke(argument);
        }
    }

    public class ConsoleLog
    {
        public void Info(string message) => Console.WriteLine("INFO  " + message);

        public void Error(string message) => Console.WriteLine("ERROR " + message);
    }
}

namespace Resto.Front.Api.Extensions
{
    public static class NotificationServiceExtensions
    {
        public static IDisposable SubscribeOnCashChequePrinting(this NotificationService notifications, Func<Guid, CashCheque> handler)
        {
            notifications.CashChequePrinting.Add(handler);
            return Disposable.Create(() => notifications.CashChequePrinting.Remove(handler));
        }
    }
}

namespace Resto.Front.Api.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class PluginLicenseModuleIdAttribute : Attribute
    {
        public PluginLicenseModuleIdAttribute(int moduleId)
        {
        }
    }
}

namespace Resto.Front.Api.Data.Cheques
{
    public class CashCheque
    {
        public XElement AfterCheque { get; set; }
    }
}

namespace Resto.Front.Api.RemotingHelpers
{
    public class RemotableFunc<T, TResult>
    {
        private readonly Func<T, TResult> func;

        public RemotableFunc(Func<T, TResult> func)
        {
            this.func = func;
        }

        public TResult Invoke(T arg) => func(arg);
    }
}

namespace Resto.Framework.Common.Print.Tags.Xml
{
    public class BarCode : XElement
    {
        public BarCode(string value) : base("barcode", value)
        {
        }
    }

    public class Center : XElement
    {
        public Center(XElement content) : base("center", content)
        {
        }
    }

    public class F0 : XElement
    {
        public F0(string text) : base("f0", text)
        {
        }
    }
}
