using System;

namespace Fensanix.Foundation.Data.Sbo.BusinessObjects
{
    /// <summary>
    /// A registered extension (TORDENIA_EXT): the class, by type and assembly name, that the
    /// add-on loads for the extension type.
    /// </summary>
    public class TordeniaExtension : IDisposable
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public string ExtensionTypeCode { get; set; }
        public string Type { get; set; }

        public void Dispose()
        {
        }
    }
}
