/*
 * Builds a 13-digit EAN-13 string from a fixed four-digit prefix, the local day, month, hour and
 * minute, and a computed check digit.
 */
using System;
using System.Text;

namespace LormeDor.Plugin.Front.BarcodeEan13
{
    internal static class BarcodeGenerator
    {
        internal static string GetBarcode()
        {
            string storeCode = "4992";
            string dateTimePart = DateTime.Now.ToString("ddMMHHmm");

            var builder = new StringBuilder();
            builder.Append(storeCode);
            builder.Append(dateTimePart);

            int checkDigit = CalculateCheckDigit(builder);
            builder.Append(checkDigit);

            return builder.ToString();
        }

        private static int CalculateCheckDigit(StringBuilder builder)
        {
            int sumOdd = 0;
            int sumEven = 0;

            for (int i = 0; i < builder.Length; i++)
            {
                int digit = int.Parse(builder[i].ToString());
                if (i % 2 == 0)
                {
                    sumOdd += digit;
                }
                else
                {
                    sumEven += digit;
                }
            }

            // Digits at even indexes weigh 1 and odd ones weigh 3, so 499215031430 gives 18 + 23 *
            // 3 = 87 and (10 - 7) % 10 = 3. The outer % 10 turns a remainder of 0 into 0 rather
            // than 10.
            int result = sumOdd + sumEven * 3;
            return (10 - result % 10) % 10;
        }
    }
}
