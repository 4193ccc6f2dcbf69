/*
 * Adds an EAN-13 barcode to printed cash cheques and also hands barcodes out through an external
 * operation. Construction subscribes AddBarcodeToBill to cheque printing and registers
 * GetOrderAdditionalPrintInfoExternal under the names given there. Both paths build a barcode with
 * BarcodeGenerator and append it to the day's file through BarcodeLogger. The subscription is held
 * in a CompositeDisposable that Dispose releases.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using LormeDor.Binaries.ExternalOperations.RPC;
using Resto.Front.Api;
using Resto.Front.Api.Attributes;
using Resto.Front.Api.Data.Cheques;
using Resto.Front.Api.Extensions;
using Resto.Front.Api.RemotingHelpers;
using Resto.Framework.Common.Print.Tags.Xml;
using System.Xml.Linq;

namespace LormeDor.Plugin.Front.BarcodeEan13
{
    [PluginLicenseModuleId(21016318)]
    public class BarcodeEan13Plugin : IFrontPlugin
    {
        private readonly CompositeDisposable subscriptions;

        public BarcodeEan13Plugin()
        {
            // Any failure while subscribing or registering is logged and swallowed, so the plugin
            // still loads but may be left without one or both hooks.
            try
            {
                this.subscriptions = new CompositeDisposable();
                this.subscriptions.Add(PluginContext.Notifications.SubscribeOnCashChequePrinting(AddBarcodeToBill));
                PluginContext.Operations.RegisterExternalOperation("BARCODEEAN13", "GetOrderAdditionalPrintInfoExternal", new RemotableFunc<byte[], byte[]>(GetOrderAdditionalPrintInfoExternal));
            }
            catch (Exception e)
            {
                PluginContext.Log.Error($"{e}");
            }
        }

        /// <summary>
        /// Runs for each cheque being printed and returns a CashCheque whose AfterCheque holds the
        /// barcode graphic followed by its digits centred in F0 text. If anything throws, it logs
        /// the error and returns null.
        /// </summary>
        public static CashCheque AddBarcodeToBill(Guid guid)
        {
            try
            {
                string barcode = BarcodeGenerator.GetBarcode();
                PluginContext.Log.Info("Add " + barcode + " barcode to bill");

                var cashCheque = new CashCheque();
                var cheque = new XElement("doc");

                var barcodeArea = GetBarcodeArea(barcode);
                cheque.Add(barcodeArea);

                cashCheque.AfterCheque = cheque;

                PluginContext.Log.Info("Barcode printed");

                // The file write comes after the cheque content is built, so a file error falls
                // into the catch and the method returns null instead of the cheque.
                BarcodeLogger.LogToFile(barcode);
                PluginContext.Log.Info("Barcode added to log file");

                return cashCheque;
            }
            catch (Exception e)
            {
                PluginContext.Log.Error($"{e}");
            }
            return null;
        }

        private static List<XElement> GetBarcodeArea(string barcodeNumber)
        {
            return new List<XElement>
            {
                new BarCode(barcodeNumber),
                new Center(new F0(barcodeNumber))
            };
        }

        /// <summary>
        /// Answers external callers with a byte array from Helper.ResponseToByteArray. On success,
        /// Params carries Operation, Type and Data keys, with the new barcode as Data. On any
        /// failure, Success is false and an RpcException holds the message.
        /// </summary>
        public byte[] GetOrderAdditionalPrintInfoExternal(byte[] arg)
        {
            PluginContext.Log.Info("GetOrderAdditionalPrintInfoExternal called");

            RpcResponse response = new RpcResponse();
            try
            {
                string barcode = BarcodeGenerator.GetBarcode();

                if (string.IsNullOrEmpty(barcode))
                {
                    PluginContext.Log.Error("Barcode number is null or empty");
                    response.Success = false;
                    response.Exception = new RpcException("Barcode number is null or empty");
                    return Helper.ResponseToByteArray(response);
                }

                BarcodeLogger.LogToFile(barcode);
                PluginContext.Log.Info("Barcode '" + barcode + "' added to log file");

                var dictionary = new Dictionary<string, object>();
                dictionary.Add("Operation", "Print");
                dictionary.Add("Type", "Ean13");
                dictionary.Add("Data", barcode);

                response.Params = dictionary;
                response.Success = true;
                return Helper.ResponseToByteArray(response);
            }
            catch (Exception e)
            {
                PluginContext.Log.Error($"{e}");
                response.Success = false;
                response.Exception = new RpcException(e.Message);
                return Helper.ResponseToByteArray(response);
            }
        }

        public void Dispose()
        {
            PluginContext.Log.Info("Disposing plugin");
            this.subscriptions?.Dispose();
        }
    }
}
