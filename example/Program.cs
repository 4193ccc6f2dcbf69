using System;
using System.Text;
using Resto.Front.Api;

namespace LormeDor.Plugin.Front.BarcodeEan13.Example
{
    /// <summary>
    /// Does the front's part on the stand-in API: it starts where the front has passed the plug-in's
    /// licence check and loads it.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            using (new BarcodeEan13Plugin())
            {
                foreach (var cheque in PluginContext.Notifications.PrintCashCheque(Guid.NewGuid()))
                {
                    Console.WriteLine("AfterCheque: " + cheque?.AfterCheque);
                }

                var answer = PluginContext.Operations.CallExternalOperation("BARCODEEAN13", "GetOrderAdditionalPrintInfoExternal", new byte[0]);
                Console.WriteLine("External operation: " + Encoding.UTF8.GetString(answer));
            }
        }
    }
}
