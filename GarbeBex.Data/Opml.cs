/*
 * XmlSerializer mapping for one OPML outline element, whose child outline elements nest
 * recursively through the outline array.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace GarbeBex.Data
{
	public class opmloutline {

			[XmlElement("outline")]
			public opmloutline[] outline;

			[XmlAttribute]
			public string text;

			[XmlAttribute]
			public string title;

			[XmlAttribute]
			public string xmlUrl;

			[XmlAttribute]
			public string htmlUrl;

			[XmlAttribute("id", Namespace="http://garbebex.com/schema/opml", Form=XmlSchemaForm.Qualified)]
			public string id;

			[XmlIgnore]
			public string folderId;

			/// <summary>
			/// Attributes matching no other field are collected here and written back on
			/// serialization.
			/// </summary>
			[XmlAnyAttribute]
			public XmlAttribute[] AnyAttr;
	}
}
