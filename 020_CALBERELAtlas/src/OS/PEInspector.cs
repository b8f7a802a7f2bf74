using System;
using System.Runtime.InteropServices;
using System.IO;
using Microsoft.Win32;

namespace CALBEREL.Atlas.OS
{
	/// <summary>PE Inspector.</summary>
	/// <remarks>Util class which exposes static methods and provides functionality to derive the OS architecture for which the binary files were built.</remarks>
	public class PEInspector
	{
		#region Public constants .......................................................

		/// <summary>32bit (based on Maschine Type of generic image)</summary>
		public const ushort PE32 = 0x10B;

		/// <summary>64bit (based on Maschine Type of generic image)</summary>
		public const ushort PE32plus = 0x20B;

		/// <summary>32bit (based on ImageFileDefines)</summary>
		public const int IMAGE_FILE_MACHINE_I386 = 332; 

		/// <summary>64bit (based on ImageFileDefines)</summary>
		public const int IMAGE_FILE_MACHINE_IA64 = 512; 
		#endregion
		
		#region Public methods .........................................................

		/// <summary>Gets the architecture of the executable (*.exe) or library (*.dll) files that were compiled for.</summary>
		/// <remarks>Works for both managed and unmanaged files (http://www.microsoft.com/msdownload/platformsdk/sdkupdate/xpsp2htmldbg.htm .</remarks>
		/// <param name="pFilePath">A string that hold the full file path to the binary file we want to inspect.</param>
		/// <returns>The architecture <c>PE32</c> or <c>PE32+</c> which are respectively defined as constants <c>PE32</c> and <c>PE32plus</c> in current class <c>PEInspector</c>.</returns>
		public static ushort GetPEArchitecture(String pFilePath)
		{ 
			// Zero is returned for a null path, an unreadable file or a file without valid
			// headers.
			ushort architecture = 0; 

			if (pFilePath == null)
			{
				return 0;
			}

			try
			{
				using (FileStream fStream = new FileStream(pFilePath, FileMode.Open, FileAccess.Read)) 
				{
					using (BinaryReader bReader = new BinaryReader(fStream))
					{
						// Check DOS header magic number
						if (bReader.ReadUInt16() == 23117) // Check the MZ signature 
						{ 
							// After the two signature bytes, skipping 58 lands at offset 60
							// (0x3C), where e_lfanew holds the NT header offset.
							fStream.Seek(58, SeekOrigin.Current); // Seek to e_lfanew
							fStream.Seek(bReader.ReadUInt32(), SeekOrigin.Begin); // Seek to the start of the NT header
							
							// Check the PE/IMAGE_NT_HEADERS32 signature
							if (bReader.ReadUInt32() == 17744) // Check the PE/IMAGE_NT_HEADERS32 signature
							{
								// Skips the 20-byte COFF header, so the next read is the optional
								// header magic (0x10B or 0x20B), not the machine type.
								fStream.Seek(20, SeekOrigin.Current); // Seek: first 20 bytes of the header (PE\0\0 + COFF) 

								architecture = bReader.ReadUInt16();
							}
						}
					}
				}
			}
			catch (Exception)
			{
			}

			return architecture; 
		}


		/// <summary>Retrieve your file type by Static PE image header data</summary>
		/// <param name="fileName">Source file name</param>
		/// <returns>Enumeration MachineType where we can get more information from</returns>
		public static MachineType GetMachineType(string fileName)
		{
			MachineType retVal = MachineType.Unknown;
			int h_offset;
			int h_machType;

			if (string.IsNullOrEmpty(fileName))
			{
				return retVal;
			}

			byte[] data = new byte[4096];

			using (Stream s = new FileStream(
				fileName, 
				FileMode.Open,
				FileAccess.Read))
			{
				// Only the first 4096 bytes are read; a header offset beyond that makes the
				// following reads throw.
				s.Read(data, 0, 4096);
			}

			h_offset = BitConverter.ToInt32(data, 0x3c);
			// The machine field sits four bytes after the "PE\0\0" signature; this method does not
			// check the signature itself.
			h_machType = BitConverter.ToUInt16(data, h_offset + 4);

			// Converting to enumeration value
			if (Enum.IsDefined(typeof (MachineType), h_machType))
			{
				retVal = (MachineType)h_machType;
			}
			else
			{
				retVal = MachineType.Unknown;
			}

			return retVal;
		}//end of GetMachineType


		public static bool GetPEType(MachineType mt, out PEType peType)
		{
			// Only x86 and x64 map to a type; everything else returns false with Unknown.
			peType = PEType.Unknown;

			bool ret = false;

			switch(mt)
			{
				case MachineType.x86 :
					peType = PEType.i386;
					ret = true;
					break;

				case MachineType.x64 :
					peType = PEType.x64;
					ret = true;
					break;

				default :
					peType = PEType.Unknown;
					ret = false;
					break;
			}

			return ret;
		}//end of GetPEType



		/// <summary>Gets Platform enum value from generic image file name.</summary>
		[Obsolete("GetBinaryPath does not work when called from .Net dll", true)]
		public static bool GetPEType(string sPath, out PEType peType)
		{
			peType = PEType.Unknown;

			if (string.IsNullOrEmpty(sPath))
			{
				return false;
			}

			bool result = false;
			BinaryType bt;
			result = GetBinaryType(sPath, out bt);

			if (result == false)
			{
				return false;
			}
			
			peType = convert(bt);

			return true;
		}//end of GetPEType


		/// <summary>Gets Platform enum value from generic image file name.</summary>
		public static PEType GetPEType(string sFilePath)
		{
			ushort arc = GetPEArchitecture(sFilePath);
			PEType pe;


			// Maps the optional header magic from GetPEArchitecture: 0x10B gives i386, 0x20B gives
			// x64.
			switch (arc)
			{
				case PE32:
					pe = PEType.i386;
					break;
				case PE32plus:
					pe = PEType.x64;
					break;
				default:
					pe = PEType.Unknown;
					break;
			}

			return pe;
		}
		


		/// <summary>Gets Platform enum value from class progID.</summary>
		/// <remarks>Class must be managed class.</remarks>
		/// <param name="progId">Assembly ID</param>
		/// <returns>Architecture of the PE file.</returns>
		public static PEType GetEXETypeByProgId(string progId)
		{
			return GetEXETypeByProgId(progId, null);
		}


		/// <summary>Gets manage PE type by progId.</summary>
		/// <param name="progId">Assembly ID.</param>
		/// <returns>PE Type value.</returns>
		public static PEType GetManagedPETypeByProgId(string progId)
		{
			// The object is created by progId, so the module of the implementing class is read;
			// an unregistered progId throws and gives Unknown.
			PEType pe = PEType.Unknown;

			if (progId == null)
			{
				return pe;
			}

			try
			{
				// Create object by progID
				Type t = Type.GetTypeFromProgID(progId);
				// Get module that implement type
				System.Reflection.Module module = Activator.CreateInstance(t).GetType().Module;
				// Define parameters
				System.Reflection.PortableExecutableKinds portableKind;
				System.Reflection.ImageFileMachine iFileMachine;
				// Get PE type
				module.GetPEKind(out portableKind, out iFileMachine);

				pe = convert(iFileMachine);
			}
			catch (Exception) 
			{
				pe = PEType.Unknown;
			}

			return pe;
		}


		/// <summary>Get 32bit EXE type by progId.</summary>
		/// <param name="progId">Assembly Id.</param>
		/// <param name="a_logger">The logger.</param>
		/// <returns>PE type.</returns>
		public static PEType Get32BitEXETypeByProgId(string progId, Log.IATLog a_logger)
		{
			Log.IATLog logger = Log.ATLogVerifier.Verify(a_logger);
			PEType peType = PEType.Unknown;

			if (progId == null)
			{
				return peType;
			}

			try
			{
				// An empty path is logged and then still passed on; GetMachineType returns Unknown
				// for it.
				string path = COMObjectInfo.Get32BitEXEPathFromProgID(progId, logger);

				if (String.IsNullOrEmpty(path))
				{
					logger.WARNING("Get32BitEXEPathFromProgID(" + progId + ") returned path==null.");
				}
				else
				{
					logger.TRACE("Get32BitEXEPathFromProgID(" + progId + ") returned path==" + path + ".");
				}

				// The type comes from the machine field of the file header, not from the optional
				// header magic.
				if (GetPEType(GetMachineType(path), out peType))
				{
					logger.TRACE(String.Format("GetPEType({0}) returned peType=={1}.", path, peType));
					return peType;
				}

				logger.WARNING(String.Format("GetPEType({0}) returned peType=={1}.", path, peType));
			}
			catch (Exception) { }

			return PEType.Unknown;
		}



		/// <summary>Gets Platform enum value from class progID.</summary>
		/// <remarks>Class must be managed class.</remarks>
		/// <param name="progId">Assembly Id.</param>
		/// <param name="a_logger">The logger.</param>
		/// <returns>Architecture of the PE file.</returns>
		public static PEType GetEXETypeByProgId(string progId, Log.IATLog a_logger)
		{
			Log.IATLog logger = Log.ATLogVerifier.Verify(a_logger);
			PEType peType = PEType.Unknown;

			if (progId == null)
			{
				return peType;
			}

			try
			{
				// Same flow as the 32-bit variant but reads the registry view of the current
				// process first, with fallback.
				string path = COMObjectInfo.GetEXEPathFromProgID(progId, logger);

				if (String.IsNullOrEmpty(path))
				{
					logger.WARNING("GetEXEPathFromProgID(" + progId + ") returned path==null.");
				}
				else
				{
					logger.TRACE("GetEXEPathFromProgID(" + progId + ") returned path==" + path + ".");
				}

				if (GetPEType(GetMachineType(path), out peType))
				{
					logger.TRACE(String.Format("GetPEType({0}) returned peType=={1}.", path, peType));
					return peType;
				}

				logger.WARNING(String.Format("GetPEType({0}) returned peType=={1}.", path, peType));
			}
			catch (Exception)
			{
			}

			return PEType.Unknown;
		}


		
		
		#endregion

		#region Protected methods ......................................................

		/// <summary>Gets platform type depending on machine type.</summary>
		private static PEType convert(System.Reflection.ImageFileMachine ifm)
		{
			PEType peType;

			switch (ifm)
			{
				case System.Reflection.ImageFileMachine.I386:
					peType = PEType.i386;
					break;
				case System.Reflection.ImageFileMachine.AMD64:
					peType = PEType.x64;
					break;
				default:
					peType = PEType.Unknown;
					break;
			}

			return peType;
		}


		private static PEType convert(BinaryType bt)
		{
			PEType peType;

			switch (bt)
			{
				case BinaryType.SCS_64BIT_BINARY:
					peType = PEType.x64;
					break;
				case BinaryType.SCS_32BIT_BINARY:
					peType = PEType.i386;
					break;
				// DOS and 16-bit OS/2 binaries are both reported as i286.
				case BinaryType.SCS_DOS_BINARY:
				case BinaryType.SCS_OS216_BINARY:
					peType = PEType.i286;
					break;
				default:
					peType = PEType.Unknown;
					break;
			}

			return peType;
		}


		private static MachineType GetDllMachineType(string dllPath)
		{
			FileStream fs = new FileStream(dllPath, FileMode.Open, FileAccess.Read);
			BinaryReader br = new BinaryReader(fs);

			// 0x3C is the position of e_lfanew in the DOS header.
			fs.Seek(0x3c, SeekOrigin.Begin);
			Int32 peOffset = br.ReadInt32();
			fs.Seek(peOffset, SeekOrigin.Begin);
			UInt32 peHead = br.ReadUInt32();

			// 0x00004550 is "PE\0\0"; anything else is not a PE image.
			if (peHead != 0x00004550)
				throw new System.Exception("Can't find PE header");

			MachineType machineType = (MachineType)br.ReadUInt16();

			br.Close();
			fs.Close();
			
			return machineType;
		}
		#endregion


		#region External methods .......................................................

		/// <summary>The <c>GetBinaryType</c> determines whether a file is executable, and if so, what type of executable file it is.</summary>
		/// <remarks>Note: This function is not a part of .Net Api but belongs to the <c>Windows API</c> so I had to use <c>DLLImport</c> in order to be able to call it.</remarks>
		/// <param name="lpApplicationName">Pointer to a null-terminated string containing the fully qualified path of the file to check.</param>
		/// <param name="lpBinaryType">Pointer to a variable that receives information about the binary.</param>
		/// <returns>If the file type is one of those defined in <c>BinaryType</c> enumerator, the function sets the value pointed to by <c>lpBinaryType</c> and returns <c>true</c>. Otherwise, it returns <c>false</c>.</returns>
		[DllImport("kernel32.dll")]
		protected static extern bool GetBinaryType(string lpApplicationName, out BinaryType lpBinaryType);
		#endregion
	}
}
