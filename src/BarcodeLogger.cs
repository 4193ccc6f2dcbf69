/*
 * Appends each barcode, wrapped in brackets, to a text file in a configurable folder, grouping a
 * day's barcodes in one file. The first barcode of a day names the file, and later barcodes find
 * that file by matching the first eight characters.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;

namespace LormeDor.Plugin.Front.BarcodeEan13
{
    internal static class BarcodeLogger
    {
        internal static void LogToFile(string barcode)
        {
            var logFolderPath = GetLogFolderPath();

            var directory = Directory.CreateDirectory(logFolderPath);
            var directoryFiles = directory.GetFiles();

            string fileName = string.Empty;
            string defaultFileName = barcode + ".txt";

            if (directoryFiles.Any())
            {
                // 4992150314303 starts with 49921503, the prefix plus day and month, so it matches
                // any file whose name starts that way. Array.Find takes the first match in
                // GetFiles order.
                var currentDayFile = Array.Find(directoryFiles, f => IsCurrentDayFile(f.Name, barcode));

                if (currentDayFile != null)
                {
                    fileName = currentDayFile.Name;
                }
                else
                {
                    fileName = defaultFileName;
                }
            }
            else
            {
                fileName = defaultFileName;
            }

            using (var sw = File.AppendText(Path.Combine(directory.FullName, fileName)))
            {
                sw.WriteLine("[" + barcode + "]");
            }
        }

        private static bool IsCurrentDayFile(string fileName, string barcode)
        {
            int startIndex = 0;
            int count = 8;

            // Names shorter than eight characters can never match.
            if (fileName.Length < count || barcode.Length < count)
            {
                return false;
            }

            string datePartFileName = fileName.Substring(startIndex, count);
            string datePartBarcode = barcode.Substring(startIndex, count);

            return datePartFileName == datePartBarcode;
        }

        private static string GetLogFolderPath()
        {
            // Falls back to the fixed folder when the appSettings key is absent.
            return ConfigurationManager.AppSettings["logFolderPath"] ?? @"C:\SKD_LOG";
        }
    }
}
