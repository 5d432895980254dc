using System.Collections.Generic;

namespace IXVEVO.PDUObjects.CSI
{
    /// <summary>
    /// Hands an engine the PDUs it runs.
    /// </summary>
    public interface IPDUProvider
    {
        IEnumerable<InstallablePDU> GetPDUList();
    }
}
