using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Xunit;

namespace LocalizzatoreUDP.Tests
{
	/// <summary>
	/// Verifiche sul collegamento tra l'elenco di MainWindow.xaml e la classe Info.
	/// </summary>
	public class MainWindowTests
	{
		static readonly XNamespace presentazione = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";

		/// <summary>
		/// Ogni colonna dell'elenco deve mostrare una proprietà pubblica di Info, altrimenti resterebbe vuota.
		/// </summary>
		[Fact]
		public void ColonneElencoCollegateAInfo()
		{
			/////Lettura delle colonne dal file sorgente della finestra
			string percorso = Path.Combine(AppContext.BaseDirectory, "MainWindow.xaml");
			// Elements must carry the WPF presentation namespace, or Descendants finds no columns.
			var colonne = XDocument.Load(percorso).Descendants(presentazione + "GridViewColumn").ToList();

			// Without this count check, an empty list would let the loop pass with nothing
			// verified.
			Assert.Equal(2, colonne.Count);
			foreach (XElement colonna in colonne)
			{
				/////Estrapolazione del percorso del binding, ad esempio {Binding IndirizzoIP}
				string binding = (string)colonna.Attribute("DisplayMemberBinding") ?? "";
				// Only simple paths like {Binding IndirizzoIP} or {Binding Path=IndirizzoIP}
				// match; converters, dotted paths or extra settings fail.
				Match percorsoBinding = Regex.Match(binding, @"^\{Binding\s+(?:Path=)?(\w+)\}$");
				Assert.True(percorsoBinding.Success, $"Binding non riconosciuto: '{binding}'");

				string proprieta = percorsoBinding.Groups[1].Value;
				// Static or non-public properties count as missing.
				Assert.True(typeof(Info).GetProperty(proprieta, BindingFlags.Public | BindingFlags.Instance) != null,
					$"Info non ha la proprietà pubblica '{proprieta}'");
			}
		}
	}
}
