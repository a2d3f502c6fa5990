/*
 * Holds the user-facing strings, which default to the compiled resources. load can replace them
 * from a text file read line by line, in the fixed field order of the switch. A missing file
 * changes nothing, and a short file leaves the remaining fields at their defaults. Lines past the
 * nineteenth value are read but ignored.
 */
using System.IO;
using System.Text;

namespace lanviNia
{
	public class StringResources
	{
		public string	DEVICE_CONNECTION = lanviNia.Properties.Resources.DEVICE_CONNECTION,
						DEVICE_DATE_OF_PRODUCTION = lanviNia.Properties.Resources.DEVICE_DATE_OF_PRODUCTION,
						DEVICE_NUMBER = lanviNia.Properties.Resources.DEVICE_NUMBER,
						DEVICE_PORT = lanviNia.Properties.Resources.DEVICE_PORT,
						DEVICE_SOFTWARE_VERSION = lanviNia.Properties.Resources.DEVICE_SOFTWARE_VERSION,
						DEVICE_TYPE = lanviNia.Properties.Resources.DEVICE_TYPE,
						DEVICE_UNKNOWN = lanviNia.Properties.Resources.DEVICE_UNKNOWN,
						NN = lanviNia.Properties.Resources.NN,
						NO = lanviNia.Properties.Resources.NO,
						OFF = lanviNia.Properties.Resources.OFF,
						ON = lanviNia.Properties.Resources.ON,
						SERIALPINCHANGE_BREAK = lanviNia.Properties.Resources.SERIALPINCHANGE_BREAK,
						SERIALPINCHANGE_CDCHANGED = lanviNia.Properties.Resources.SERIALPINCHANGE_CDCHANGED,
						SERIALPINCHANGE_CTSCHANGED = lanviNia.Properties.Resources.SERIALPINCHANGE_CTSCHANGED,
						SERIALPINCHANGE_DSRCHANGED = lanviNia.Properties.Resources.SERIALPINCHANGE_DSRCHANGED,
						SERIALPINCHANGE_RING = lanviNia.Properties.Resources.SERIALPINCHANGE_RING,
						UNIT_DEGREE = lanviNia.Properties.Resources.UNIT_DEGREE,
						UNIT_METER = lanviNia.Properties.Resources.UNIT_METER,
						YES = lanviNia.Properties.Resources.YES;

		public void load( string fileName )
		{
			if( File.Exists( fileName ) == true )
			{
				// The text is decoded with the system ANSI code page.
				StreamReader sr = new StreamReader( fileName, Encoding.Default );
				int c = 0;
				bool ready = false;
				while( sr.EndOfStream != true )
				{
					// Lines before the first empty line are never stored, and each empty line is
					// replaced by the one after it: "x", "", "A", "B", "", "C" give A, B, C, but
					// an empty line right after another is stored as an empty value.
					string s = sr.ReadLine();
			
					// Skip empty lines for comments
					if( s == "")
					{
						ready = true;
						// At the end of the file ReadLine returns null, so a trailing empty line
						// stores null in the next field.
						s = sr.ReadLine();
					}
				
					// Activate lines for content
					if( ready == true )
					{
						switch( c )
						{
							case 0: { DEVICE_CONNECTION = s; break; }
							case 1: { DEVICE_DATE_OF_PRODUCTION = s; break; }
							case 2: { DEVICE_NUMBER = s; break; }
							case 3: { DEVICE_PORT = s; break; }
							case 4: { DEVICE_SOFTWARE_VERSION = s; break; }
							case 5: { DEVICE_TYPE = s; break; }
							case 6: { DEVICE_UNKNOWN = s; break; }
							case 7: { NN = s; break; }
							case 8: { NO = s; break; }
							case 9: { OFF = s; break; }
							case 10: { ON = s; break; }
							case 11: { SERIALPINCHANGE_BREAK = s; break; }
							case 12: { SERIALPINCHANGE_CDCHANGED = s; break; }
							case 13: { SERIALPINCHANGE_CTSCHANGED = s; break; }
							case 14: { SERIALPINCHANGE_DSRCHANGED = s; break; }
							case 15: { SERIALPINCHANGE_RING = s; break; }
							case 16: { UNIT_DEGREE = s; break; }
							case 17: { UNIT_METER = s; break; }
							case 18: { YES = s; break; }
						}
						c++;
					}
				}
				sr.Close();
			}
		}
	}
}
