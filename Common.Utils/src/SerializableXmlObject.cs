/*
 * Converts the type T to and from an XML string with XmlSerializer. Serialize writes this instance
 * as T, so T is meant to be the deriving class itself; Deserialize parses one whole XML string
 * back into a T.
 */
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Common.Utils
{
	public abstract class SerializableXmlObject<T>
	{
		public string Serialize()
		{
			XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));

			using (StringWriter stringWriter = new StringWriter()) {
				using (XmlWriter xmlTextWriter = XmlWriter.Create(stringWriter)) {
					xmlSerializer.Serialize(xmlTextWriter, this);
					stringWriter.Flush();
					return stringWriter.ToString();
				}
			}
		}

        public static T Deserialize(string xml)
        {
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
            using (StringReader stringReader = new StringReader(xml))
            {
                return (T)xmlSerializer.Deserialize(stringReader);
            }
        }
	}
}
