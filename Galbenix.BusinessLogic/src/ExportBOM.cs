/*
 * Builds a bill of materials from shunt units the user selects in the drawing and copies it to the
 * clipboard as tab-separated text. GetBomData prompts for a selection and reads each object's
 * serialized shunt from its Galbenix extended record. It appends part rows and technical-data rows
 * to the shared bom_data list. ExportBOMtoClipboard formats that same list, so GetBomData must run
 * first on the same instance.
 */
using Welvidor.ACADUtils;
using Welvidor.Utils;
using Galbenix.Utils;
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;

namespace Galbenix.BusinessLogic
{
	public class TechnicalData
	{
		[System.Xml.Serialization.XmlElement("row")]
		public List<string> row { get; set; }
	}
	public class ExportBOM
	{
		/// <summary>
		/// Replaced by each GetBomData call and null until the first one, which makes
		/// ExportBOMtoClipboard throw.
		/// </summary>
		private List<BOM_Item> bom_data;

		public void ExportBOMtoClipboard()
		{
			if (bom_data == null || bom_data.Count == 0)
				throw new Exception("There is no technical data for selected product.");
			try
			{
				StringBuilder sb = new StringBuilder();

				// A header row comes first, then one row per item with the amount before the
				// title, each ending in CRLF.
				sb.AppendFormat("{0}\t{1}\r\n", "Count", "Description");
				foreach (BOM_Item item in bom_data)
				{
					sb.AppendFormat("{0}\t{1}\r\n", item.Amount, item.Title);
				}

				Clipboard.SetText(sb.ToString());
			}
			catch (Exception e)
			{
				// The new exception keeps only the message text of the original.
				throw new Exception(e.Message);
			}
		}

		public List<BOM_Item> GetBomData()
		{
			bom_data = new List<BOM_Item>();
			SelectObjectsRetVal retVal;
			AcadHandlesList selected_objects = ACADUtils.SelectObjects(
				"Galbenix MagiCAD plugin Select Galbenix shunt group for the bill of materials",
				out retVal, true);
			// A cancelled or failed selection returns the empty list, so a later export throws.
			if (retVal == SelectObjectsRetVal.OK)
			{
				List<string> selected_handles = selected_objects.GetHandlesList();
				foreach (string handle in selected_handles)
				{
					string ser_part_data = XDataUtils.GetXrecord(handle,
							 "Galbenix", "data");

					if (!string.IsNullOrEmpty(ser_part_data))
					{
						Shunt obj = ObjectSerializer.DeserializeObject<Shunt>(ser_part_data);
						if (obj != null)
						{
							foreach (var item in obj.BomDatas.rows)
							{
								// BOM_Item takes the title first, so item.row becomes Title and
								// item.count becomes Amount.
								bom_data.Add(new BOM_Item(item.row, item.count));
							}
							// Two blank rows, a "Technical Data" heading and one more blank row
							// separate each shunt's parts from its technical lines, all with an
							// empty Amount.
							bom_data.Add(new BOM_Item("", ""));
							bom_data.Add(new BOM_Item("", ""));
							bom_data.Add(new BOM_Item("Technical Data", ""));
							bom_data.Add(new BOM_Item("", ""));
							foreach (var item in obj.BomDatas.TechDatas.row)
							{
								bom_data.Add(new BOM_Item(item, ""));
							}
						}
					}
					else
					{
						// A single selected object without Galbenix data aborts the whole export,
						// including shunts already read.
						throw new Welvidor.Utils.ApplicationException("Selected object is not Galbenix shunt unit.");
					}
				}
			}

			return bom_data;
		}

		public class BOM_Item
		{
			public string Title { get; set; }
			public string Amount { get; set; }

			public BOM_Item(string _Title, string _Amount)
			{
				Title = _Title;
				Amount = _Amount;
			}
		}
	}
}
