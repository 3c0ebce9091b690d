/*
 * Pairs a print ticket feature with the option list the capabilities offer for it. The initial
 * selection is the first option marked Selected, or null if none is. Setting SelectedOption writes
 * the value straight through to the ticket feature.
 */
namespace IXVEVO.PrinterExtension.Helpers
{
	using IXVEVO.PrinterExtension.Types;
	using System.Collections.Generic;

	public class PrintSchemaFeatureHelper
	{
		private IPrintSchemaFeature _printTicketFeature = null;
		private IPrintSchemaOption _selectedOption = null;

		internal PrintSchemaFeatureHelper(IPrintSchemaFeature ticketFeature, IPrintSchemaCapabilities capabilities, IPrintSchemaFeature capabilitiesFeature)
		{
			DisplayName = capabilitiesFeature.DisplayName;
			// The options come from the capabilities for the ticket feature, while the display
			// name comes from the separate capabilities feature.
			Options = new List<IPrintSchemaOption>(capabilities.GetOptions(ticketFeature));

			foreach (IPrintSchemaOption option in Options)
			{
				if (option.Selected)
				{
					_selectedOption = option;
					break;
				}
			}

			_printTicketFeature = ticketFeature;
		}

		public string DisplayName { get; private set; }
		public string FeatureName { get { return _printTicketFeature.Name; } }
		public List<IPrintSchemaOption> Options { get; private set; }

		public IPrintSchemaOption SelectedOption
		{
			get { return _selectedOption; }
			set
			{
				_selectedOption = value;
				// A null value is passed on to the ticket feature as well.
				_printTicketFeature.SelectedOption = _selectedOption;
			}
		}
	}
}
