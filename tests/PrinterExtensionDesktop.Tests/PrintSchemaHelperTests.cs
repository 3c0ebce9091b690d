/*
 * Runs PrintSchemaHelper against the example-printer ticket and capabilities loaded from the test
 * output folder. The tests check which features are kept and in what order, that options come from
 * the capabilities and the selection from the ticket, and that selecting an option rewrites the
 * ticket XML. xUnit creates a new class instance per test, so printer is reloaded each time and
 * edits made in one test do not reach another.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using IXVEVO.PrinterExtension.Helpers;
using IXVEVO.PrinterExtension.Types;
using PrintSystemStandIn;
using Xunit;

public class PrintSchemaHelperTests
{
	static readonly XNamespace psf = "http://schemas.microsoft.com/windows/2003/08/printing/printschemaframework";
	static readonly XNamespace psk = "http://schemas.microsoft.com/windows/2003/08/printing/printschemakeywords";

	readonly PrinterExtensionContext printer = PrinterExtensionContext.Load(Path.Combine(AppContext.BaseDirectory, "example-printer"));

	PrintSchemaFeatureHelper Feature(string name)
	{
		// This builds a fresh helper on each call, so it reflects the current XML, for example
		// after a feature is removed; it returns null when no helper has that name.
		return new PrintSchemaHelper(printer.Ticket).Features.Find(node => node.FeatureName == name);
	}

	XElement TicketFeature(string qualifiedName)
	{
		// Single throws unless exactly one ticket feature has that prefixed name.
		return printer.Ticket.XmlNode.Elements(psf + "Feature").Single(f => f.Attribute("name").Value == qualifiedName);
	}

	[Fact]
	public void Features_FollowTheTicket_PrivateOnesIncluded()
	{
		List<string> ticketFeatures = printer.Ticket.XmlNode.Elements(psf + "Feature")
			.Select(f => f.Attribute("name").Value.Split(':')[1]).ToList();

		List<string> names = new PrintSchemaHelper(printer.Ticket).Features.Select(f => f.FeatureName).ToList();

		// Comparing whole lists proves that no ticket feature was dropped and that ticket order is
		// kept.
		Assert.Equal(ticketFeatures, names);
		Assert.Contains("JobTouchByUser", names);
		Assert.Contains("JobSnapp_ISOA4", names);
	}

	[Fact]
	public void FeatureMissingFromCapabilities_IsLeftOut()
	{
		printer.Ticket.GetCapabilities().XmlNode.Elements(psf + "Feature")
			.Single(f => f.Attribute("name").Value == "ns0000:JobStorage").Remove();

		Assert.Null(Feature("JobStorage"));
		Assert.NotNull(Feature("JobTouchByUser"));
	}

	[Fact]
	public void Options_FollowCapabilities_SelectedFromTicket()
	{
		PrintSchemaFeatureHelper size = Feature("PageMediaSize");

		Assert.Equal(new[] { "NorthAmericaLetter", "ISOA4", "NorthAmericaNumber10Envelope", "HP_4X6_IN", "CustomMediaSize" },
			size.Options.Select(o => o.Name));
		Assert.Same(size.Options[1], size.SelectedOption);
		Assert.Equal("Paper Size", size.DisplayName);
	}

	[Fact]
	public void SettingSelectedOption_RewritesTicketOption_KeepsSubFeatures()
	{
		PrintSchemaFeatureHelper nup = Feature("DocumentNUp");

		nup.SelectedOption = nup.Options[2];

		XElement feature = TicketFeature("psk:DocumentNUp");
		XElement option = feature.Element(psf + "Option");
		Assert.Equal("ns0000:NUp4", option.Attribute("name").Value);
		Assert.Equal("4", option.Element(psf + "ScoredProperty").Value);
		Assert.Equal(2, feature.Elements(psf + "Feature").Count());
		Assert.True(nup.Options[2].Selected);
		Assert.False(nup.Options[0].Selected);
	}
}
