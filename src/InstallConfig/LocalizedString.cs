using System.Xml.Serialization;

namespace IXVEVO.InstallConfig.CSI
{
    /// <summary>
    /// One string of the installer in one language.
    /// </summary>
    public class LocalizedString
    {
        [XmlAttribute]
        public string Key { get; set; }

        [XmlAttribute]
        public int LCID { get; set; }

        [XmlText]
        public string Value { get; set; }
    }
}
