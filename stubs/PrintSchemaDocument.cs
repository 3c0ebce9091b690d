// Stand-in for the print system: the print ticket and print capabilities objects, read from and
// written to their print-schema XML.
namespace PrintSystemStandIn
{
	using IXVEVO.PrinterExtension.Types;
	using System.Collections.Generic;
	using System.Linq;
	using System.Xml.Linq;

	internal abstract class PrintSchemaDocument
	{
		protected PrintSchemaDocument(XElement root)
		{
			XmlNode = root;
		}

		public XElement XmlNode { get; private set; }

		public IPrintSchemaFeature GetFeature(string name)
		{
			return GetFeature(name, PrintSchemaElement.Psk.NamespaceName);
		}

		public IPrintSchemaFeature GetFeature(string name, string xmlNamespace)
		{
			XElement feature = PrintSchemaElement.Find(XmlNode, "Feature", XNamespace.Get(xmlNamespace) + name);
			return feature == null ? null : new PrintSchemaFeature(feature);
		}
	}

	internal sealed class PrintSchemaTicket : PrintSchemaDocument, IPrintSchemaTicket
	{
		private readonly IPrintSchemaCapabilities _capabilities;
		private readonly string _outputPath;

		internal PrintSchemaTicket(XElement root, IPrintSchemaCapabilities capabilities, string outputPath) : base(root)
		{
			_capabilities = capabilities;
			_outputPath = outputPath;
		}

		public IPrintSchemaCapabilities GetCapabilities()
		{
			return _capabilities;
		}

		/// <summary>
		/// This stub only saves the given XML to the output file; the print system checks a
		/// committed ticket against the printer's capabilities, and this stub does not.
		/// </summary>
		public void Commit(XElement printTicket)
		{
			printTicket.Save(_outputPath);
		}
	}

	internal sealed class PrintSchemaCapabilities : PrintSchemaDocument, IPrintSchemaCapabilities
	{
		private readonly XElement _ticket;

		/// <summary>The ticket is the one whose choices the options' Selected reflects.</summary>
		internal PrintSchemaCapabilities(XElement root, XElement ticket) : base(root)
		{
			_ticket = ticket;
		}

		public IEnumerable<IPrintSchemaOption> GetOptions(IPrintSchemaFeature feature)
		{
			XName featureName = XNamespace.Get(feature.XmlNamespace) + feature.Name;
			return PrintSchemaElement.Find(XmlNode, "Feature", featureName).Elements(PrintSchemaElement.Psf + "Option")
				.Select(option => (IPrintSchemaOption)new PrintSchemaOption(option, featureName, _ticket));
		}
	}
}
