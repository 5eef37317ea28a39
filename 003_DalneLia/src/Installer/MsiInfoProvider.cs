/*
 * Exposes MsiHelper.GetProductCodes through IMsiInfoProvider, returning the product codes it
 * enumerates from msi.dll.
 */
using DalneLia.Win32;
using System.Collections.Generic;

namespace DalneLia.Installer
{
    public class MsiInfoProvider : IMsiInfoProvider
    {
        public List<string> GetProductCodes()
        {
            return MsiHelper.GetProductCodes();
        }
    }
}
