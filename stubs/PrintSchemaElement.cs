// Stand-in for the print system: the feature and option objects over print-schema XML elements.
namespace PrintSystemStandIn
{
	using IXVEVO.PrinterExtension.Types;
	using System.Linq;
	using System.Xml.Linq;

	internal class PrintSchemaElement : IPrintSchemaDisplayableElement
	{
		internal static readonly XNamespace Psf = "http://schemas.microsoft.com/windows/2003/08/printing/printschemaframework";
		internal static readonly XNamespace Psk = "http://schemas.microsoft.com/windows/2003/08/printing/printschemakeywords";

		internal PrintSchemaElement(XElement node)
		{
			Node = node;
		}

		internal XElement Node { get; private set; }
		internal XName QualifiedName { get { return Resolve(Node, Node.Attribute("name").Value); } }
		public string Name { get { return QualifiedName.LocalName; } }
		public string XmlNamespace { get { return QualifiedName.NamespaceName; } }

		public string DisplayName
		{
			get
			{
				XElement displayName = Find(Node, "Property", Psk + "DisplayName");
				return displayName == null ? Name : displayName.Value;
			}
		}

		/// <summary>Resolves a "prefix:name" value against the namespaces in scope at the element.</summary>
		internal static XName Resolve(XElement scope, string qualifiedName)
		{
			int colon = qualifiedName.IndexOf(':');
			XNamespace ns = colon < 0 ? scope.GetDefaultNamespace() : scope.GetNamespaceOfPrefix(qualifiedName.Substring(0, colon));
			return ns + qualifiedName.Substring(colon + 1);
		}

		/// <summary>The psf child of that kind whose name attribute resolves to the name, or null.</summary>
		internal static XElement Find(XElement parent, string kind, XName name)
		{
			return parent.Elements(Psf + kind).FirstOrDefault(e => Resolve(e, e.Attribute("name").Value) == name);
		}
	}

	internal sealed class PrintSchemaFeature : PrintSchemaElement, IPrintSchemaFeature
	{
		internal PrintSchemaFeature(XElement node) : base(node)
		{
		}

		/// <summary>
		/// Replaces the feature's option with the given capabilities option and its scored
		/// properties, named with this document's own prefix; sub-features stay.
		/// </summary>
		public IPrintSchemaOption SelectedOption
		{
			// This stub gives SelectedOption only a setter, while the print system's
			// IPrintSchemaFeature also lets the selected option be read.
			set
			{
				if (value == null) return;
				PrintSchemaOption option = (PrintSchemaOption)value;
				Node.Elements(Psf + "Option").Remove();
				Node.AddFirst(new XElement(Psf + "Option",
					new XAttribute("name", Node.GetPrefixOfNamespace(option.XmlNamespace) + ":" + option.Name),
					option.Node.Elements(Psf + "ScoredProperty")));
			}
		}
	}

	internal sealed class PrintSchemaOption : PrintSchemaElement, IPrintSchemaPageMediaSizeOption, IPrintSchemaNUpOption
	{
		private readonly XName _featureName;
		private readonly XElement _ticket;

		internal PrintSchemaOption(XElement node, XName featureName, XElement ticket) : base(node)
		{
			_featureName = featureName;
			_ticket = ticket;
		}

		public bool Selected
		{
			get
			{
				XElement feature = Find(_ticket, "Feature", _featureName);
				XElement option = feature == null ? null : feature.Element(Psf + "Option");
				return option != null && Resolve(option, option.Attribute("name").Value) == QualifiedName;
			}
		}

		public PrintSchemaConstrainedSetting Constrained
		{
			get
			{
				XAttribute constrained = Node.Attribute("constrained");
				switch (constrained == null ? "None" : Resolve(Node, constrained.Value).LocalName)
				{
					case "PrintTicketSettings": return PrintSchemaConstrainedSetting.Locked;
					case "AdminSettings": return PrintSchemaConstrainedSetting.ReadOnly;
					case "DeviceSettings": return PrintSchemaConstrainedSetting.Device;
					default: return PrintSchemaConstrainedSetting.None;
				}
			}
		}

		public uint WidthInMicrons { get { return Number(Find(Node, "ScoredProperty", Psk + "MediaSizeWidth")); } }
		public uint HeightInMicrons { get { return Number(Find(Node, "ScoredProperty", Psk + "MediaSizeHeight")); } }
		public uint PagesPerSheet { get { return Number(Node.Element(Psf + "ScoredProperty")); } }

		// A scored property that is absent or refers to a parameter gives 0.
		private static uint Number(XElement scoredProperty)
		{
			XElement value = scoredProperty == null ? null : scoredProperty.Element(Psf + "Value");
			return value == null ? 0 : uint.Parse(value.Value);
		}
	}
}
