/*
 * Collects the feature helpers the dialogs bind to. The constructor walks only the direct
 * psf:Feature children of the ticket root, in document order, and splits each prefixed name into a
 * local name and a namespace URI. It then wraps the matching ticket and capabilities features in a
 * PrintSchemaFeatureHelper.
 */
namespace IXVEVO.PrinterExtension.Helpers
{
	using IXVEVO.PrinterExtension.Types;
	using System.Collections.Generic;
	using System.Xml.Linq;

	public class PrintSchemaHelper
	{
		private static readonly XNamespace psf = "http://schemas.microsoft.com/windows/2003/08/printing/printschemaframework";

		/// <summary>
		/// One helper per top-level ticket feature, in ticket order, that the ticket and its
		/// capabilities both know. Private features are kept.
		/// </summary>
		public PrintSchemaHelper(IPrintSchemaTicket ticket)
		{
			Features = new List<PrintSchemaFeatureHelper>();
			IPrintSchemaCapabilities capabilities = ticket.GetCapabilities();

			foreach (XElement feature in ticket.XmlNode.Elements(psf + "Feature"))
			{
				string name = feature.Attribute("name").Value;
				int colon = name.IndexOf(':');
				string localName = name.Substring(colon + 1);
				// The prefix must be bound in scope: "psk:DocumentNUp" gives the local name
				// "DocumentNUp" and the URI declared for psk.
				string namespaceUri = feature.GetNamespaceOfPrefix(name.Substring(0, colon)).NamespaceName;

				IPrintSchemaFeature ticketFeature = ticket.GetFeature(localName, namespaceUri);
				IPrintSchemaFeature capabilitiesFeature = capabilities.GetFeature(localName, namespaceUri);
				if (ticketFeature != null && capabilitiesFeature != null)
				{
					Features.Add(new PrintSchemaFeatureHelper(ticketFeature, capabilities, capabilitiesFeature));
				}
			}
		}

		public List<PrintSchemaFeatureHelper> Features { get; private set; }
	}
}
