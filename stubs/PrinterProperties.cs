// Stand-in for the print system: the printer queue and the property bags the driver and the queue
// expose. A bag is a <Properties> element of <Property name="..." type="String|Int|Bool">value</Property>.
namespace PrintSystemStandIn
{
	using IXVEVO.PrinterExtension.Types;
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Xml.Linq;

	internal sealed class PrinterQueue : IPrinterQueue
	{
		private readonly IPrinterPropertyBag _properties;

		internal PrinterQueue(string name, IPrinterPropertyBag properties)
		{
			Name = name;
			_properties = properties;
		}

		public string Name { get; private set; }

		public IPrinterPropertyBag GetProperties()
		{
			return _properties;
		}
	}

	internal sealed class PrinterPropertyBag : IPrinterPropertyBag
	{
		private readonly XElement _properties;

		internal PrinterPropertyBag(XElement properties)
		{
			_properties = properties;
		}

		public string GetString(string name)
		{
			return Value(name, "String");
		}

		public int GetInt(string name)
		{
			return int.Parse(Value(name, "Int"));
		}

		public bool GetBool(string name)
		{
			return bool.Parse(Value(name, "Bool"));
		}

		// Like the print system, a missing key or a value of another type throws.
		private string Value(string name, string type)
		{
			XElement property = _properties.Elements("Property").FirstOrDefault(p => (string)p.Attribute("name") == name);
			if (property == null) throw new KeyNotFoundException(name);
			if ((string)property.Attribute("type") != type) throw new InvalidCastException(name + " is not of type " + type);
			return property.Value;
		}
	}
}
