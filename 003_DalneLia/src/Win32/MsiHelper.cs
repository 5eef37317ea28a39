using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace DalneLia.Win32
{
    public static class MsiHelper
    {
        // The returned product information string is limited to 512 or 1024 characters depending on the final target system unless a sufficiently large buffer is supplied.
        /// <see href="https://learn.microsoft.com/en-us/windows/win32/api/msi/nf-msi-msigetproductinfoa"/>
        [DllImport(dllName:"msi.dll", CharSet=CharSet.Unicode)]
        private static extern int MsiGetProductInfo(string product, string property, [Out] StringBuilder valueBuf, ref int len);

        [DllImport(dllName: "msi.dll", SetLastError = true)]
        private static extern int MsiEnumProducts(int productIndex, StringBuilder productBuf);

        public static string ProductNameKey => "ProductName";
        public static string InstallDateKey => "InstallDate";
        public static string PublisherKey => "Publisher";
        public static string VersionKey => "VersionString";

        public static string GetMsiProductInfo(string productCode, string targetInfo, int len)
        {
            var productInfoBuilder = new StringBuilder(len);
            MsiGetProductInfo(productCode, targetInfo, productInfoBuilder, ref len);
            return productInfoBuilder.ToString();
        }

        /// <see href="https://learn.microsoft.com/en-us/windows/win32/api/msi/nf-msi-msienumproductsa"/>
        public static int EnumMsiProducts(ref int index, StringBuilder productCodeBuilder)
        {
            return MsiEnumProducts(index++, productCodeBuilder);
        }

        public static List<string> GetProductCodes()
        {
            //  need an int to track when the tool is called which iteration it is on
            //  need a string builder to output the product codes
            var ret = new List<string>();
            var productCode = new StringBuilder(_productCodeLen);

            var i = 0;
            while (EnumMsiProducts(ref i, productCode) == 0)
            {
                ret.Add(productCode.ToString());
                // just loop until there are no more installs
            }

            return ret;
        }

        // https://learn.microsoft.com/en-us/windows/win32/api/msi/nf-msi-msienumproductsa
        // fixed length 39 char
        private static readonly int _productCodeLen = 39;
    }
}
