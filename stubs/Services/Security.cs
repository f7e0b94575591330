// Stand-in for Unity IAP receipt validation, UnityEngine.Purchasing.Security (not Unity's code): no keys, nothing
// decoded; CrossPlatformValidator reads only the plain receipts of the stand-in store and throws IAPSecurityException otherwise.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;

namespace UnityEngine.Purchasing.Security
{
    public class IAPSecurityException : Exception
    {
        public IAPSecurityException()
        {
        }

        public IAPSecurityException(string message) : base(message)
        {
        }
    }

    public interface IPurchaseReceipt
    {
        string transactionID { get; }
        string productID { get; }
        DateTime purchaseDate { get; }
    }

    public static class GooglePlayTangle
    {
        public static byte[] Data()
        {
            return new byte[0];
        }
    }

    public static class AppleTangle
    {
        public static byte[] Data()
        {
            return new byte[0];
        }
    }

    public class CrossPlatformValidator
    {
        private class Receipt : IPurchaseReceipt
        {
            public string transactionID { get; set; }
            public string productID { get; set; }
            public DateTime purchaseDate { get; set; }
        }

        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId)
        {
        }

        public IPurchaseReceipt[] Validate(string unityIAPReceipt)
        {
            try
            {
                Dictionary<string, string> r = JsonSerializer.Deserialize<Dictionary<string, string>>(unityIAPReceipt);
                Receipt receipt = new Receipt {
                    transactionID = r["TransactionID"],
                    productID = r["ProductID"],
                    purchaseDate = DateTime.Parse(r["PurchaseDate"], CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind)
                };
                if (r["Store"] != "StandIn" || string.IsNullOrEmpty(receipt.productID))
                    throw new IAPSecurityException();
                return new IPurchaseReceipt[] { receipt };
            }
            catch (IAPSecurityException)
            {
                throw;
            }
            catch (Exception)
            {
                throw new IAPSecurityException("unreadable receipt");
            }
        }
    }
}
