using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Text.Json;
using LormeDor.Binaries.ExternalOperations.RPC;
using Resto.Front.Api;
using Xunit;

namespace LormeDor.Plugin.Front.BarcodeEan13.Tests
{
    /// <summary>
    /// Drives the plug-in from the stand-in front's host side. PluginContext is static, so these
    /// tests stay in one class, which xunit runs one test at a time.
    /// </summary>
    public class PluginTests
    {
        /// <summary>
        /// xunit makes a new instance for each test, so every test gets its own empty log folder
        /// path.
        /// </summary>
        private readonly string logFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        public PluginTests()
        {
            // Under the test host, AppSettings reads testhost.dll.config.
            var config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            // Removing the key first lets the new folder replace any value an earlier test saved.
            config.AppSettings.Settings.Remove("logFolderPath");
            config.AppSettings.Settings.Add("logFolderPath", logFolder);
            config.Save();
            // Without the refresh, AppSettings would keep serving the cached section and the
            // plug-in would read the old folder.
            ConfigurationManager.RefreshSection("appSettings");
        }

        /// <summary>
        /// Prefix of every code made today. On 7 March it is "49920703".
        /// </summary>
        private static string DayPrefix => "4992" + DateTime.Now.ToString("ddMM");

        private static RpcResponse CallExternalOperation()
        {
            var answer = PluginContext.Operations.CallExternalOperation("BARCODEEAN13", "GetOrderAdditionalPrintInfoExternal", new byte[0]);
            return JsonSerializer.Deserialize<RpcResponse>(answer);
        }

        [Fact]
        public void PrintedCashChequeGetsBarcodeAndDigitsBeneathAndIsLogged()
        {
            var before = DateTime.Now.ToString("ddMMHHmm");
            using (new BarcodeEan13Plugin())
            {
                var cheque = PluginContext.Notifications.PrintCashCheque(Guid.NewGuid()).Single();

                var doc = cheque.AfterCheque;
                Assert.Equal("doc", doc.Name.LocalName);
                var parts = doc.Elements().ToList();
                Assert.Equal(new[] { "barcode", "center" }, parts.Select(e => e.Name.LocalName));
                string barcode = parts[0].Value;
                Assert.Equal(barcode, parts[1].Element("f0").Value);

                Assert.Matches("^[0-9]{13}$", barcode);
                // The minute can roll over between the first and second clock readings, so either
                // prefix is accepted.
                Assert.Contains(barcode.Substring(0, 12), new[] { "4992" + before, "4992" + DateTime.Now.ToString("ddMMHHmm") });
                // Weights run 1,3,1,… over all 13 digits. If the first twelve weigh 87 in total,
                // the last digit must be 3 to reach 90.
                Assert.Equal(0, barcode.Select((c, i) => (c - '0') * (i % 2 == 0 ? 1 : 3)).Sum() % 10);

                Assert.Equal(new[] { "[" + barcode + "]" }, File.ReadAllLines(Path.Combine(logFolder, barcode + ".txt")));
            }
        }

        [Fact]
        public void ExternalOperationAnswersWithPrintRequest()
        {
            using (new BarcodeEan13Plugin())
            {
                var response = CallExternalOperation();

                Assert.True(response.Success);
                Assert.Equal("Print", response.Params["Operation"].ToString());
                Assert.Equal("Ean13", response.Params["Type"].ToString());
                Assert.StartsWith(DayPrefix, response.Params["Data"].ToString());
            }
        }

        [Fact]
        public void FailingLogWriteGivesErrorResponseAndNoReceiptBarcode()
        {
            // A file at the folder path makes directory creation fail. The exception's message is
            // then expected back in the RPC error.
            File.WriteAllText(logFolder, "a file where the log folder should be");
            var error = Assert.ThrowsAny<IOException>(() => Directory.CreateDirectory(logFolder));
            using (new BarcodeEan13Plugin())
            {
                var response = CallExternalOperation();

                Assert.False(response.Success);
                Assert.Equal(error.Message, response.Exception.Message);
                // After the failure, the cheque handler still answers, but with null instead of a
                // cheque.
                Assert.Null(PluginContext.Notifications.PrintCashCheque(Guid.NewGuid()).Single());
            }
        }

        [Fact]
        public void DayFileIsAppendedToAndShortNamedFileIsPassedOver()
        {
            Directory.CreateDirectory(logFolder);
            File.WriteAllText(Path.Combine(logFolder, "a.txt"), "");
            using (new BarcodeEan13Plugin())
            {
                string first = CallExternalOperation().Params["Data"].ToString();
                Assert.Equal(new[] { "[" + first + "]" }, File.ReadAllLines(Path.Combine(logFolder, first + ".txt")));

                // Renaming gives a file that starts with the day's prefix. The second code is then
                // appended there, so the folder holds two files: a.txt and this one.
                File.Move(Path.Combine(logFolder, first + ".txt"), Path.Combine(logFolder, DayPrefix + "0000.txt"));
                string second = CallExternalOperation().Params["Data"].ToString();

                Assert.Equal(2, Directory.GetFiles(logFolder).Length);
                Assert.Equal(new[] { "[" + first + "]", "[" + second + "]" }, File.ReadAllLines(Path.Combine(logFolder, DayPrefix + "0000.txt")));
            }
        }

        [Fact]
        public void DisposedPluginAddsNothingToCashCheque()
        {
            new BarcodeEan13Plugin().Dispose();

            // Disposing removed the subscription, so printing yields no entries at all.
            Assert.Empty(PluginContext.Notifications.PrintCashCheque(Guid.NewGuid()));
        }
    }
}
