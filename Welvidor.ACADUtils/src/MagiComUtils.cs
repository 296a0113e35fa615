using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml;
using System.Xml.Linq;
using System.Globalization;
using System.ComponentModel;
using System.Text;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Collections.Generic;

namespace Welvidor.ACADUtils {

	/// <summary>
	/// One shared instance wraps a single MagiCOM object, created on the first call to
	/// GetMagiComUtilsInstance. The binary variable slots 0 and 1 used below therefore belong to
	/// every caller of that instance.
	/// </summary>
	public class MagiComUtils {

		private MagiCOM mc = new MagiCOM();

		private static MagiComUtils zMagiComUtils;

		/// <summary>
		/// The constructor is private so the only way to get an instance is
		/// GetMagiComUtilsInstance.
		/// </summary>
		private MagiComUtils()
		{
		}

		public static MagiComUtils GetMagiComUtilsInstance() {
			if (zMagiComUtils == null) {
				zMagiComUtils = new MagiComUtils();
			}

			return zMagiComUtils;
		}


		public int GetVersion() { return mc.GetVersion(); }



		///*********************************************************************************************

		/// <summary>
		/// Get the value of a string or numeric datatype attribute of a MagiCAD part.
		/// </summary>
		/// <typeparam name="T">Generic parameter. Type converter for the parameter is used whenever possible to convert string to correct type.</typeparam>
		/// <param name="_handle">The unique id of the Magicad object. Empty for the current dwg.</param>
		/// <param name="_name">Attribute identifier. See MagiCAD-documentation for variable names.</param>
		/// <returns>The value of the attribute (or array item). The default value of T is returned in case of error.</returns>
		public T GetPartAttribute<T>(string _handle, string _name)
		{
			return GetPartAttribute<T>(_handle, _name, default(T));
		}

		///*********************************************************************************************
		/// <summary>
		/// Get the value of a string or numeric datatype attribute of a MagiCAD part.
		/// </summary>
		/// <typeparam name="T">Generic parameter. Type converter for the parameter is used whenever possible to convert string to correct type.</typeparam>
		/// <param name="_handle">The unique id of the Magicad object. Empty for the current dwg.</param>
		/// <param name="_name">Attribute identifier. See MagiCAD-documentation for variable names.</param>
		/// <param name="_default_value">Optional default value which is returned in case of error.</param>
		/// <returns>The value of the attribute (or array item). _default_value is returned in case of error.</returns>
		public T GetPartAttribute<T>(string _handle, string _name, T _default_value)
		{
			string s;
			// A nonzero result from GetPartAtt is treated as failure, and the default is returned
			// without any conversion.
			if (mc.GetPartAtt(_handle, _name, out s) == 0)
			{
				TypeConverter converter = TypeDescriptor.GetConverter(typeof(T));

				if (converter != null)
				{
					// A string that the converter cannot parse throws here. Only a failed read
					// falls back to the default.
					return (T)converter.ConvertFromString(s);
				}
			}

			// This is also reached when no converter exists for T.
			return _default_value;
		}

		///*********************************************************************************************
		/// <summary>
		/// Set the value of a string or numeric datatype attribute of a MagiCAD part.
		/// Converts the given value to either a string or a point matrix.
		/// </summary>
		/// <typeparam name="T">Generic parameter.</typeparam>
		/// <param name="_handle">The unique id of the Magicad object. Empty for the current dwg.</param>
		/// <param name="_name">Attribute identifier. See MagiCAD-documentation for variable names.</param>
		/// <param name="_value">Attribute value.</param>
		/// <returns>The result code of the MagiCAD call (use mc.GetLastCallString() for more details).</returns>
		public int SetPartAttribute<T>(string _handle, string _name, T _value)
		{
			int ret_val = -1;
			
			// Points and vectors go through the point setter as three separate numbers. Every
			// other value is sent as its ToString() text.
			if (_value is Point3D)
			{
				Point3D point = (Point3D)(object)_value;
				ret_val = mc.SetPartAttPoint(_handle, _name, point.X, point.Y, point.Z);
			}
			else if (_value is Vector3D)
			{
				Vector3D vec = (Vector3D)(object)_value;
				ret_val = mc.SetPartAttPoint(_handle, _name, vec.X, vec.Y, vec.Z);
			}
			else
			{
				// ToString() uses the current culture, so a double can be sent with a comma
				// decimal separator. Pass numbers already formatted as invariant strings where
				// that matters.
				ret_val = mc.SetPartAtt(_handle, _name, _value.ToString());
			}

			return ret_val;
		}

		///*********************************************************************************************
		/// <summary>
		/// Set the contents of a binary variable
		/// </summary>
		/// <param name="ivar">The index of the binary variable. Obtain this by using qbinvar.next. It can be any invidual binary variable that was obtained using the qbinvar.from subelement within the retrieved query result.</param>
		/// <param name="data_stream">The contents of the variable</param>
		/// <returns>0 if succeeded, otherwise the error code of the failed call (use mc.GetLastCallString() for more details).</returns>
		public int BinVariableSetData(int ivar, Stream data_stream)
		{
			int ret_val = -1;

			// The total size is declared before any chunk is written. The stream must support
			// Length and is read from its current position.
			mc.SetBinVariableSize(ivar, (int)data_stream.Length);
			
			// The data is sent in chunks of up to 8192 bytes. Each byte becomes two uppercase hex
			// digits, so a full chunk is a 16384-character string.
			byte[] buffer = new byte[8192];
			int left = (int)data_stream.Length;
			int pos = 0;

			while (left > 0)
			{
				// A 20000-byte stream is written at byte offsets 0, 8192 and 16384, and the last
				// chunk holds 3616 bytes.
				int read = data_stream.Read(buffer, 0, buffer.Length);
				
				// If the stream ends before Length bytes have been read, the loop stops and 0 is
				// still returned.
				if (read <= 0) { break; }

				System.Text.StringBuilder sb = new System.Text.StringBuilder();
				
				for (int i = 0; i < read  ; i++)
				{
					sb.Append(String.Format("{0:X2}", buffer[i]));
				}

				// pos is a byte offset into the variable, not an offset into the hex string.
				ret_val = mc.SetBinVariableData(ivar, pos, sb.ToString());
				
				// The first failing chunk aborts the copy and its error code is returned. Chunks
				// already written stay in the variable.
				if (ret_val != 0) { return ret_val; }

				pos += read;
				left -= read;
			}

			ret_val = 0;
			return ret_val;
		}

		///*********************************************************************************************
		/// <summary>
		/// Set the contents of a binary variable
		/// </summary>
		/// <param name="ivar">The index of the binary variable. Obtain this by using qbinvar.next. It can be any invidual binary variable that was obtained using the qbinvar.from subelement within the retrieved query result.</param>
		/// <param name="filename">The name of the file whose contents will be stored into the variable</param>
		/// <returns>0 if succeeded, otherwise the error code of the failed call (use mc.GetLastCallString() for more details).</returns>
		public int BinVariableSetData(int ivar, string filename)
		{
			// The file is opened here and closed after the copy. An exception from the copy leaves
			// it open until it is collected.
			FileStream ifs = File.OpenRead(filename);
			int ret_val = BinVariableSetData(ivar, ifs);
			ifs.Close();
			return ret_val;
		}

		///*********************************************************************************************
		/// <summary>
		/// Free the contents of a binary variable
		/// </summary>
		/// <param name="ivar">The index of the binary variable. Obtain this by using qbinvar.next. It can be any invidual binary variable that was obtained using the qbinvar.from subelement within the retrieved query result.</param>
		/// <returns>0 if succeeded, otherwise the error code of the call (use mc.GetLastCallString() for more details).</returns>
		public int BinVariableFree(int ivar)
		{
			return mc.FreeBinVariable(ivar);
		}

		///*********************************************************************************************
		/// <summary>
		/// Return parthandle of total packagepart
		/// </summary>
		/// <param name="PartHandle"></param>
		/// <returns></returns>
		public string GetMainPartAtt(string PartHandle)
		{
			// An empty string means the attribute could not be read.
			return GetPartAttribute<string>(PartHandle, "/part/package/mainpart", "");
		}

		///*********************************************************************************************
		/// <summary>
		/// Get list of child part handles for given package main part
		/// </summary>
		/// <param name="mainPartHandle"></param>
		/// <returns></returns>
		public AcadHandlesList GetPackageList(string mainPartHandle)
		{
			// An unreadable list produces an AcadHandlesList built from an empty string.
			return new AcadHandlesList(GetPartAttribute<string>(mainPartHandle, "/Part/Package/PartList", ""));
		}


		///*********************************************************************************************
		public void SetPackageList(string mainPartHandle, AcadHandlesList partHandles)
		{
			SetPartAttribute(mainPartHandle, "/Part/Package/PartList", partHandles.GetAcadHandlesString());
		}

		///*********************************************************************************************
		public string CreateAirTerminalDevice(string QPDClassName, string UserCode, string ProductFamilyKey, string ProductKey, string PartTypeDefine, string SystemID, Point3D Pos, Vector3D Dir, Vector3D Nor, double AirFlow_l_s, int GrilleAngle_deg, int CollarLength_mm)
		{
			
			StringBuilder sb = new StringBuilder();
			// An XmlWriter over a StringBuilder writes an XML declaration with utf-16 encoding
			// before the CreatePart element.
			XmlWriter xw = XmlWriter.Create(sb);

			xw.WriteStartElement("CreatePart");

				xw.WriteStartElement("QPDClass");
					xw.WriteElementString("Name", QPDClassName);
				xw.WriteEndElement();

				xw.WriteElementString("Usercode", UserCode);
				xw.WriteElementString("Productfamilykey", ProductFamilyKey);
				xw.WriteElementString("Productkey", ProductKey);

				// main part:
				xw.WriteStartElement("Part");

					xw.WriteStartElement("Type");
						xw.WriteElementString("Define", PartTypeDefine);
					xw.WriteEndElement();

					xw.WriteStartElement("System");
						xw.WriteElementString("ID", SystemID);
					xw.WriteEndElement();

					xw.WriteStartElement("Position");
						xw.WriteElementString("WCS", POrVTostring(Pos));
					xw.WriteEndElement();

					xw.WriteStartElement("Direction");
						xw.WriteElementString("WCS", POrVTostring(Dir));
					xw.WriteEndElement();

					xw.WriteStartElement("Normal");
						xw.WriteElementString("WCS", POrVTostring(Nor));
					xw.WriteEndElement();

					xw.WriteStartElement("qv_set");
						// The air flow is written with the invariant culture so the decimal
						// separator is always a dot.
						xw.WriteElementString("ls", AirFlow_l_s.ToString(CultureInfo.InvariantCulture));
					xw.WriteEndElement();

					// Zero or negative angle and collar length are left out, so they cannot be
					// sent as explicit zeros.
					if (GrilleAngle_deg > 0) { xw.WriteElementString("GrilleAngle", GrilleAngle_deg.ToString()); }
					if (CollarLength_mm > 0) { xw.WriteElementString("CollarLength", CollarLength_mm.ToString()); }

				xw.WriteEndElement();
			xw.WriteEndElement();

			// Flush and Close must come before sb.ToString(), or the closing tags may not have
			// reached the builder yet.
			xw.Flush();
			xw.Close();

			string CreatedPartHandle = "";
			// The return code of CreatePart is not checked. The caller sees failure only as the
			// handle left by the call, which starts out empty.
			mc.CreatePart(sb.ToString(), out CreatedPartHandle);
				
			return CreatedPartHandle;
		}

		///*********************************************************************************************
		public string CreateControlAndBalancingValveShunt(string QPDClassName, string UserCode, string ProductFamilyKey, string ProductKey, string SystemID, string SecondarySystemID, string BehaviorList, string QvSizingLS, string DrivingPressureMinPa, string BValveDPMin, string BValveDPMax, string ControlValveKV, string deltaTMode, string deltaT, string QvTolPrs, string dpTolPrs, Point3D Pos, Vector3D Dir, Vector3D Nor)
		{
			
			// All shunt values are inserted as text exactly as given, so numeric strings must
			// already use a dot as the decimal separator.
			XDocument xdoc = new XDocument(
				new XElement("CreatePart",
					new XElement("QPDClass", new XElement("Name", QPDClassName)),
					new XElement("Usercode", UserCode),
					new XElement("Productfamilykey", ProductFamilyKey),
					new XElement("Productkey", ProductKey),					
					new XElement("SecondaryHeatingSystem", new XElement("ID", SecondarySystemID)),
					new XElement("Part",
						new XElement("Type", new XElement("Define", "EWAPART_SHUNT")),
						new XElement("Behavior", new XElement("List", BehaviorList)),
						new XElement("Position", new XElement("WCS", POrVTostring(Pos))),
						new XElement("Normal", new XElement("WCS", POrVTostring(Nor))),
						new XElement("Direction", new XElement("WCS", POrVTostring(Dir))),
						new XElement("System", new XElement("ID", SystemID)),
						new XElement("Shunt",
							new XElement("ValveConfiguration", new XElement("ID", "3001")),
							new XElement("Qv_Sizing", new XElement("ls", QvSizingLS)),
							new XElement("DrivingPressure", new XElement("min", new XElement("Pa", DrivingPressureMinPa))),
							new XElement("ControlValve", new XElement("kv",  ControlValveKV)),
							new XElement("BalancingValve", new XElement("kv", new XElement("dpmin", BValveDPMin), new XElement("dpmax", BValveDPMax))),
							new XElement("deltaTmode", new XElement("ID", deltaTMode)),
							new XElement("deltaT", deltaT),
							new XElement("Tolerance",
								new XElement("Qv", new XElement("prs", QvTolPrs)),
								new XElement("dp", new XElement("prs", dpTolPrs))
							)
						)
					)
				)
			);			

			string CreatedPartHandle = string.Empty;
			// DisableFormatting keeps the request on one line without indentation whitespace.
			mc.CreatePart(xdoc.ToString(SaveOptions.DisableFormatting), out CreatedPartHandle);

			return CreatedPartHandle;
		}

		///*********************************************************************************************
		public string CreatePressureIndependentControlValveShunt(string QPDClassName, string UserCode, string ProductFamilyKey, string ProductKey, string SystemID, string SecondarySystemID, string BehaviorList, string QvSizingLS, string DrivingPressureMinPa,string CValveDPMinPa, string CValveDPMaxPa, string deltaTMode, string deltaT, string QvTolPrs, string dpTolPrs, Point3D Pos, Vector3D Dir, Vector3D Nor)
		{
			
			XDocument xdoc = new XDocument(
				new XElement("CreatePart",
					new XElement("QPDClass", new XElement("Name", QPDClassName)),
					new XElement("Usercode", UserCode),
					new XElement("Productfamilykey", ProductFamilyKey),
					new XElement("Productkey", ProductKey),					
					new XElement("SecondaryHeatingSystem", new XElement("ID", SecondarySystemID)),
					new XElement("Part",
						new XElement("Type", new XElement("Define", "EWAPART_SHUNT")),
						new XElement("Behavior", new XElement("List", BehaviorList)),
						new XElement("Position", new XElement("WCS", POrVTostring(Pos))),
						new XElement("Normal", new XElement("WCS", POrVTostring(Nor))),
						new XElement("Direction", new XElement("WCS", POrVTostring(Dir))),
						new XElement("System", new XElement("ID", SystemID)),
						new XElement("Shunt",
							new XElement("ValveConfiguration", new XElement("ID", "3003")), 
							new XElement("Qv_Sizing", new XElement("ls", QvSizingLS)),
							new XElement("DrivingPressure", new XElement("min", new XElement("Pa", DrivingPressureMinPa))),
							new XElement("ControlValve",
								new XElement("dpmin", new XElement("Pa", CValveDPMinPa)),
								new XElement("dpmax", new XElement("Pa", CValveDPMaxPa))
							),							
							new XElement("deltaTmode", new XElement("ID", deltaTMode)),
							new XElement("deltaT", new XElement("C", deltaT)),
							new XElement("Tolerance",
								new XElement("Qv", new XElement("prs", QvTolPrs)),
								new XElement("dp", new XElement("prs", dpTolPrs))
							)
						)
					)
				)
			);
			
			string CreatedPartHandle = string.Empty;
			mc.CreatePart(xdoc.ToString(SaveOptions.DisableFormatting), out CreatedPartHandle);

			return CreatedPartHandle;
		}

		///*********************************************************************************************
		public string CreateOtherDevice(string QPDClassName, string UserCode, string ProductFamilyKey, string ProductKey, string PartTypeDefine, 
										string SystemID, Point3D Pos, Vector3D Dir, Vector3D Nor, double P_Heating_W, double PartTemp = 0.0)
		{
			
			StringBuilder sb = new StringBuilder();
			XmlWriter xw = XmlWriter.Create(sb);

			xw.WriteStartElement("CreatePart");

				xw.WriteStartElement("QPDClass");
					xw.WriteElementString("Name", QPDClassName);
				xw.WriteEndElement();

				xw.WriteElementString("Usercode", UserCode);
				xw.WriteElementString("Productfamilykey", ProductFamilyKey);
				xw.WriteElementString("Productkey", ProductKey);

				// main part:
				xw.WriteStartElement("Part");

					xw.WriteStartElement("Type");
						xw.WriteElementString("Define", PartTypeDefine);
					xw.WriteEndElement();

					xw.WriteStartElement("System");
						xw.WriteElementString("ID", SystemID);
					xw.WriteEndElement();

					xw.WriteStartElement("Position");
						xw.WriteElementString("WCS", POrVTostring(Pos));
					xw.WriteEndElement();

					xw.WriteStartElement("Direction");
						xw.WriteElementString("WCS", POrVTostring(Dir));
					xw.WriteEndElement();

					xw.WriteStartElement("Normal");
						xw.WriteElementString("WCS", POrVTostring(Nor));
					xw.WriteEndElement();

					xw.WriteStartElement("P_Heating");
						xw.WriteElementString("W", P_Heating_W.ToString(CultureInfo.InvariantCulture));
					xw.WriteEndElement();

					// A temperature of exactly 0.0 leaves out dt_by_part, so zero cannot be sent
					// explicitly.
					if (PartTemp != 0.0)
					{
						xw.WriteStartElement("dt_by_part");
							xw.WriteElementString("C", PartTemp.ToString(CultureInfo.InvariantCulture));
						xw.WriteEndElement();
					}
				xw.WriteEndElement();
			xw.WriteEndElement();

			xw.Flush();
			xw.Close();

			string CreatedPartHandle = "";
			mc.CreatePart(sb.ToString(), out CreatedPartHandle);
				
			return CreatedPartHandle;
		}

		///*********************************************************************************************
		public string CreateCustomObject(string SystemID, Point3D Pos, Vector3D Dir, Vector3D Nor, string CustomPartType, String ProductCode, string LayerName)
		{
			StringBuilder sb = new StringBuilder();
			XmlWriter xw = XmlWriter.Create(sb);
				
			xw.WriteStartElement("CreatePart");

				xw.WriteStartElement("Part");

					xw.WriteStartElement("Type");
						xw.WriteElementString("Define", "EWAPART_CUSTOM");
					xw.WriteEndElement();

					xw.WriteStartElement("System");
						xw.WriteElementString("ID", SystemID);
					xw.WriteEndElement();

					xw.WriteStartElement("Position");
						xw.WriteElementString("WCS", POrVTostring(Pos));
					xw.WriteEndElement();

					xw.WriteStartElement("Direction");
						xw.WriteElementString("WCS", POrVTostring(Dir));
					xw.WriteEndElement();

					xw.WriteStartElement("Normal");
						xw.WriteElementString("WCS", POrVTostring(Nor));
					xw.WriteEndElement();

					// An empty or null part type is sent as "Special".
					xw.WriteElementString("CustomPartType", string.IsNullOrEmpty(CustomPartType) ? "Special" : CustomPartType);
					// ifcClassType takes the product code. When the code is empty it falls back to
					// "Special", and the Productcode element is then left out.
					xw.WriteElementString("ifcClassType", string.IsNullOrEmpty(ProductCode) ? "Special" : ProductCode);

					if (!string.IsNullOrEmpty(ProductCode)) { xw.WriteElementString("Productcode", ProductCode); }


					xw.WriteStartElement("Geometry");

						xw.WriteStartElement("Layer");
							xw.WriteElementString("Name", LayerName);
						xw.WriteEndElement();

					xw.WriteEndElement();

				xw.WriteEndElement();
			xw.WriteEndElement();

			xw.Flush();
			xw.Close();

			string CreatedPartHandle = "";
			mc.CreatePart(sb.ToString(), out CreatedPartHandle);
				
			return CreatedPartHandle;
		}

		///*********************************************************************************************
		public void SetGeometryForCustomObject(string PartHandle, Stream QModelStream, string QModelParams)
		{
			// Slot 1 is also the slot AddDeviceToMagiCADProject uses for symbol geometry, so the
			// two must not run interleaved.
			int ivar = 1;
			BinVariableSetData(ivar, QModelStream);
			// The geometry must be attached to the part before the variable is freed. The return
			// codes of these three calls are not checked.
			SetPartAttribute<int>(PartHandle, "/Part/Geometry/Source[0]/QModel/binvar", ivar);
			BinVariableFree(ivar);
			
			if (!String.IsNullOrEmpty(QModelParams))
			{
				SetPartAttribute<string>(PartHandle, "/Part/Geometry/Source[0]/QModel/Params", QModelParams);
			}
		}

		///*********************************************************************************************
		public void SetGeometryForCustomObject(string PartHandle, string FileName, string QModelParams)
		{
			// The stream is closed after the geometry has been set. An exception in between leaves
			// the file open.
			FileStream ifs = File.OpenRead(FileName);
			
			SetGeometryForCustomObject(PartHandle, ifs, QModelParams);

			ifs.Close();
		}

		public void ErasePart(AcadHandlesList partHandles)
		{
			// All handles are sent in a single PartList element, as one string.
			ErasePart(partHandles.GetAcadHandlesString());
		}

		public void ErasePart(string partHandlesStr)
		{
			StringBuilder sb = new StringBuilder();
			XmlWriter xw = XmlWriter.Create(sb);

			xw.WriteStartElement("Erasepart");
				xw.WriteElementString("PartList", partHandlesStr);
			xw.WriteEndElement();

			xw.Flush();
			xw.Close();

			// The return code of ErasePart is discarded.
			mc.ErasePart(sb.ToString());
		}

		///*********************************************************************************************
		public AcadHandlesList GetPackagePartList(string mainPartHandle)
		{
			// This reads the same attribute as GetPackageList.
			return new AcadHandlesList(GetPartAttribute<string>(mainPartHandle, "/Part/Package/PartList", ""));
		}

		/// <summary>
		/// Tests if the MagiCAD is loaded and has project data loaded. Also the specified version of MagiCAD is checked.
		/// Project is loaded when MagiCAD has loaded .epj file.
		/// </summary>
		/// <param name="_VersionNumber">If greater than zero, the MagiCAD version must be equal or higher to return true.</param>
		/// <returns>True if MagiCAD is loaded, False if not</returns>
		public bool IsMagiCADLoaded(int _VersionNumber)
		{
			// The version check is skipped when _VersionNumber is zero or negative.
			if (!mc.IsLoaded())
			{
				return false;
			}

			if (_VersionNumber > 0)
			{
				if (mc.GetVersion() < _VersionNumber)
				{
					return false;
				}
			}

			// Logging is switched off because an empty project file name is an expected answer
			// here, not an error. If the read throws, logging stays off.
			mc.LogErrors = false;
			// A project counts as loaded only when the drawing reports a non-empty .epj file name.
			bool ret_val = !String.IsNullOrEmpty(GetPartAttribute<string>("", "/dwg/epjfilename", ""));
			mc.LogErrors = true;

			return ret_val;
		}

		/// <summary>
		/// Sets the MagiCAD .epj file access check flag of the current drawing.
		/// </summary>
		public void DisableMagiCADProjectFileAccessChecks()
		{
			// Writing 1 to the "no check" flag switches the checks off.
			SetPartAttribute<int>("", "/dwg/flag/noPrjFileAccessCheck", 1);
		}

		/// <summary>
		/// Add single product from QBASE to MagiCAD project.
		/// Optionally sets symbol geometry and length
		/// </summary>
		/// <param name="qbase_file_path">Path to QBASE containing needed QPD class for this device. If empty then class is expected to be found from MagiCAD project file.</param>
		/// <param name="qbase_stream">File stream to new QBASE containing needed QPD class for this device. If empty then class is expected to be found from MagiCAD project file.</param>
		/// <param name="class_name">The name of the class which is added to the project.</param>
		/// <param name="user_code">Part name that will be used in schedule.</param>
		/// <param name="family_id">Product type of this device in the given system template.</param>
		/// <param name="product_id">Optional unique id of the de device, used by callers to fetch additional device information from QBase.</param>
		/// <param name="symbol_gm_model_stream">Symbol symbol GM model</param>
		/// <param name="symbol_length">Symbol length in drawing units</param>
		/// <param name="symbol_scaling_method">One of "Nonuniform", "Uniform stretching to length" or "Uniform and centered". Default is "Nonuniform"</param>
		/// <returns>The id of the added project element. An exception is thrown in case of error.</returns>
		private int AddDeviceToMagiCADProject(string qbase_file_path, Stream qbase_stream, string class_name, string user_code, string family_id, string product_id, Stream symbol_gm_model_stream, int symbol_length, string symbol_scaling_method)
		{
			// The QBASE data always uses binary variable slot 0 and the symbol model always uses
			// slot 1.
			const int qbase_binvar = 0;
			const int symbol_gm_model_binvar = 1;


			if (qbase_stream != null)
			{
				// This throws before the symbol model is written. The caller's QBASE variable is
				// not freed on this path.
				if (BinVariableSetData(qbase_binvar, qbase_stream) != 0)
				{
					throw new ArgumentException("Can't set qbase_stream data to binary variable " + mc.GetLastCallString());
				}
			}

			if (symbol_gm_model_stream != null)
			{
				if (BinVariableSetData(symbol_gm_model_binvar, symbol_gm_model_stream) != 0)
				{
					throw new ArgumentException("Can't set symbol_gm_model_stream data to binary variable " + mc.GetLastCallString());
				}
			}

			StringBuilder sb = new StringBuilder();
			XmlWriter xw = XmlWriter.Create(sb);

			xw.WriteStartElement("ManageProductData");
				xw.WriteStartElement("Function");
					xw.WriteElementString("Name", "Add");
				xw.WriteEndElement();

				// The QPD element is omitted when there is neither a path nor a stream, so the
				// class must already exist in the project.
				if ((qbase_file_path != null && qbase_file_path.Length > 0) || qbase_stream != null)
				{
					xw.WriteStartElement("QPD");
						if (!string.IsNullOrEmpty(qbase_file_path))
						{
							xw.WriteElementString("Filename", qbase_file_path);
						}

						if (qbase_stream != null)
						{
							xw.WriteElementString("binvar", qbase_binvar.ToString());
						}

					xw.WriteEndElement();
				}

				xw.WriteStartElement("QPDClass");
					xw.WriteElementString("Name", class_name);
				xw.WriteEndElement();

				xw.WriteElementString("Usercode", user_code);
				xw.WriteElementString("Productfamilykey", family_id);

				// The product key is optional and is left out when it is empty.
				if (!string.IsNullOrEmpty(product_id))
				{
					xw.WriteElementString("Productkey", product_id);
				}


				// Length and ScalingMethod are sent only together with a symbol model. Without a
				// model they are ignored.
				if (symbol_gm_model_stream != null)
				{
					xw.WriteStartElement("symbol");
						xw.WriteStartElement("Source");
							xw.WriteStartElement("gm_model");
								xw.WriteElementString("binvar", symbol_gm_model_binvar.ToString());
							xw.WriteEndElement();
						xw.WriteEndElement();

						xw.WriteElementString("Length", symbol_length.ToString());
						// An empty scaling method defaults to "Nonuniform".
						xw.WriteElementString("ScalingMethod", string.IsNullOrEmpty(symbol_scaling_method) ? "Nonuniform" : symbol_scaling_method);
					xw.WriteEndElement();
				}

			xw.WriteEndElement();

			xw.Flush();
			xw.Close();

			int ret_val = mc.ManageProductData(sb.ToString());

			// The variables are freed before ret_val is checked, so the slots are released even
			// when adding the product fails.
			if (symbol_gm_model_stream != null)
			{
				if (BinVariableFree(symbol_gm_model_binvar) != 0)
				{
					throw new Exception("Can't free symbol_gm_model_stream binary variable " + mc.GetLastCallString());
				}
			}

			if (qbase_stream != null)
			{
				if (BinVariableFree(qbase_binvar) != 0)
				{
					throw new Exception("Can't free qbase_stream binary variable " + mc.GetLastCallString());
				}
			}

			// Only a negative result counts as failure. Zero or a positive value is returned as
			// the id of the added element.
			if (ret_val < 0)
			{
				throw new Exception("Can not add device to MagiCAD project " + mc.GetLastCallString());
			}

			return ret_val;
		}

		public int AddDeviceToMagiCADProject(string qbase_file_path, string class_name, string user_code, string family_id, string product_id)
		{
			return AddDeviceToMagiCADProject(qbase_file_path, null, class_name, user_code, family_id, product_id, null, 0, null);
		}

		public int AddDeviceToMagiCADProject(Stream qbase_stream, string class_name, string user_code, string family_id, string product_id)
		{
			return AddDeviceToMagiCADProject(null, qbase_stream, class_name, user_code, family_id, product_id, null, 0, null);
		}

		public int AddDeviceToMagiCADProject(string qbase_file_path, string class_name, string user_code, string family_id, string product_id, Stream symbol_gm_model_stream, int symbol_length, string symbol_scaling_method)
		{
			return AddDeviceToMagiCADProject(qbase_file_path, null, class_name, user_code, family_id, product_id, symbol_gm_model_stream, symbol_length, symbol_scaling_method);
		}

		public int AddDeviceToMagiCADProject(Stream qbase_stream, string class_name, string user_code, string family_id, string product_id, Stream symbol_gm_model_stream, int symbol_length, string symbol_scaling_method)
		{
			return AddDeviceToMagiCADProject(null, qbase_stream, class_name, user_code, family_id, product_id, symbol_gm_model_stream, symbol_length, symbol_scaling_method);
		}

		/// <summary>
		/// This follows the same slot 0 and free-then-check order as AddDeviceToMagiCADProject,
		/// with a Serie ID in place of the product fields.
		/// </summary>
		int AddDuctPipeSerieToMagiCADProject(string qbase_file_path, Stream qbase_stream, string class_name, string serie_id)
		{
			const int qbase_binvar = 0;

			if (qbase_stream != null)
			{
				if (BinVariableSetData(qbase_binvar, qbase_stream) != 0)
				{
					throw new ArgumentException("Can't set qbase_stream data to binary variable " + mc.GetLastCallString());
				}
			}

			StringBuilder sb = new StringBuilder();
			XmlWriter xw = XmlWriter.Create(sb);

			xw.WriteStartElement("ManageProductData");
				xw.WriteStartElement("Function");
					xw.WriteElementString("Name", "Add");
				xw.WriteEndElement();

				if ((qbase_file_path != null && qbase_file_path.Length > 0) || qbase_stream != null)
				{
					xw.WriteStartElement("QPD");
						if (!string.IsNullOrEmpty(qbase_file_path))
						{
							xw.WriteElementString("Filename", qbase_file_path);
						}

						if (qbase_stream != null)
						{
							xw.WriteElementString("binvar", qbase_binvar.ToString());
						}

					xw.WriteEndElement();
				}

				xw.WriteStartElement("QPDClass");
					xw.WriteElementString("Name", class_name);
				xw.WriteEndElement();

            	xw.WriteStartElement("Serie");
            		xw.WriteElementString("ID", serie_id);
            	xw.WriteEndElement();

			xw.WriteEndElement();

			xw.Flush();
			xw.Close();

			int ret_val = mc.ManageProductData(sb.ToString());

			if (qbase_stream != null)
			{
				if (BinVariableFree(qbase_binvar) != 0)
				{
					throw new Exception("Can't free qbase_stream binary variable " + mc.GetLastCallString());
				}
			}

			if (ret_val < 0)
			{
				throw new Exception("Can not add device to MagiCAD project " + mc.GetLastCallString());
			}

			return ret_val;
		}

		public int AddDuctPipeSerieToMagiCADProject(string qbase_file_path, string class_name, string serie_id)
		{
			return AddDuctPipeSerieToMagiCADProject(qbase_file_path, null, class_name, serie_id);
		}

		public int AddDuctPipeSerieToMagiCADProject(Stream qbase_stream, string class_name, string serie_id)
		{
			return AddDuctPipeSerieToMagiCADProject(null, qbase_stream, class_name, serie_id);
		}

		/// <summary>
		/// Get list of MagiCAD systems.
		/// </summary>
		/// <param name="SystemName">Name of MagiCAD system container to get systems from: "Supply", "Extract", "Heating", "Cooling", "Plumbing", "Drainage" or "Fire"</param>
		/// <returns>Returns list of MagiCAD systems</returns>
		public List<MagiCADSystem> GetSystems(string SystemName)
		{
			// A count of -1 is the sentinel for a failed query and is reported as an unknown
			// container name. Any name is spliced into the path unchecked.
			int NumSystems = GetPartAttribute<int>("", "Count(/Project/" + SystemName + "/System)", -1);
			if (NumSystems == -1) { throw new ArgumentException("Wrong system name \"" + SystemName + "\""); }

			List<MagiCADSystem> retVal = new List<MagiCADSystem>();

			// Systems are addressed with zero-based indices, so System[0] through
			// System[NumSystems-1] are read.
			for (int i = 0; i < NumSystems; i++)
			{
				retVal.Add(
					new MagiCADSystem(
						GetPartAttribute<string>("", "/Project/" + SystemName + "/System[" + i.ToString() + "]/ID"),
						GetPartAttribute<string>("", "/Project/" + SystemName + "/System[" + i.ToString() + "]/Name"),
						SystemName == "Heating" ? MagiDefines.EWA_SystemType.EWA_SYSTEMTYPE_HEAT : (MagiDefines.EWA_SystemType)GetPartAttribute<int>("", "/Project/" + SystemName + "/System[" + i.ToString() + "]/Type/ID"),
						GetPartAttribute<string>("", "/Project/" + SystemName + "/System[" + i.ToString() + "]/UserCode")
					)
				);
			}

			return retVal;
		}

		/// <summary>
		/// Get list of MagiCAD systems.
		/// </summary>
		/// <param name="systemName">Name of MagiCAD system container to get systems from: "Supply", "Extract", "Heating", "Cooling", "Plumbing", "Drainage" or "Fire"</param>
		/// <param name="predicate">Remove MagiCAD systems from the list if evaluates to false.</param>
		/// <returns>Returns list of MagiCAD systems</returns>
		public List<MagiCADSystem> GetMagiCADSystems(string systemName, System.Func<MagiCADSystem, bool> predicate)
		{
			// The full list is read first and then filtered, so the predicate does not reduce the
			// number of queries.
			return GetSystems(systemName).Where(predicate).ToList();
		}

		/// <summary>
		/// Get floor level in current view drawing files MagiCAD project.
		/// </summary>
		/// <typeparam name="T">Generic parameter. Type converter for the parameter is used whenever possible to convert string to correct type.</typeparam>
		/// <returns>Floor level value.</returns>
		public T GetFloorPosition<T>()
		{
			// On a failed read this returns default(T), for example 0 for a numeric T.
			return this.GetPartAttribute<T>("", "/dwg/floor/position/wcs");
		}

		bool IsPartOfType(string PartHandle, int PartTypeID)
		{
			// An unreadable type ID reads as 0 and is compared as such.
			return (GetPartAttribute<int>(PartHandle, "/Part/Type/ID") == PartTypeID);
		}

		bool IsPartOfType(string PartHandle, string PartTypeDefine)
		{
			return (GetPartAttribute<string>(PartHandle, "/Part/Type/Define") == PartTypeDefine);
		}

		/// <summary>
		/// Return part type define for QPD class
		/// </summary>
		/// <param name="qpd_class_name"></param>
		/// <returns></returns>
		string GetTypeDefineByQPDClassName(string qpd_class_name)
		{
			// Only the seven listed classes are mapped. Any other name throws ArgumentException.
			switch (qpd_class_name)
			{
				case "hZoneValveType":
					return "EWAPART_ZONEVALVE";
				case "hStopValveType":
					return "EWAPART_STOPVALVE";
				case "dSupplyType":
					return "EWAPART_SUPPLY";
				case "dExtractType":
					return "EWAPART_EXTRACT";
				case "dOutdoorType":
					return "EWAPART_OUTDOOR";
				case "dExhaustType":
					return "EWAPART_EXHAUST";
				case "dSilencerType":
					return "EWAPART_SILENCER";
                default:
					throw new ArgumentException("GetTypeDefineByQPDClassName: Unhandled qpd class " + qpd_class_name);
			}
		}

		/// <summary>
		/// Convert Point3D or Vector3D to string in MagiCAD format.
		/// MagiCAD uses dot ('.') as a decimal separator.
		/// </summary>
		/// <typeparam name="T">Point3D or Vector3D</typeparam>
		/// <param name="pointOrVector">Point3D or Vector3D</param>
		/// <returns>Orientation as string.</returns>
		public string POrVTostring<T>(T pointOrVector) where T : IFormattable
		{
			StringBuilder sb = new StringBuilder();

			// Each component is formatted with the invariant culture and separated by a space, so
			// (1.5, 2, 0) becomes "1.5 2 0". Any other IFormattable type yields an empty string.
			if (pointOrVector is Point3D)
			{
				Point3D point = (Point3D)(object)pointOrVector;
				sb.AppendFormat("{0} {1} {2}", point.X.ToString(CultureInfo.InvariantCulture), point.Y.ToString(CultureInfo.InvariantCulture), point.Z.ToString(CultureInfo.InvariantCulture));
			}
			else if (pointOrVector is Vector3D)
			{
				Vector3D vec = (Vector3D)(object)pointOrVector;
				sb.AppendFormat("{0} {1} {2}", vec.X.ToString(CultureInfo.InvariantCulture), vec.Y.ToString(CultureInfo.InvariantCulture), vec.Z.ToString(CultureInfo.InvariantCulture));
			}

			return sb.ToString();
		}

	}
}
