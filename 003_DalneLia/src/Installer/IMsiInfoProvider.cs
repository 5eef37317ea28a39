using System.Collections.Generic;

namespace DalneLia.Installer
{
    public interface IMsiInfoProvider
    {
        List<string> GetProductCodes();
    }
}
