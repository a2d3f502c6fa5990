namespace lanviNia
{
	/// <summary>
	/// The commands sent to the device; each is written with returnanser after it.
	/// </summary>
	public class Commands
	{
		public const string cmdIdentification = "N00N";
		public const string cmdN01N = "N01N";
		public const string cmdN02N = "N02N";
		public const string cmdN03N = "N03N";
		public const string cmdSM = "SM";
		public const string cmdSK = "SK";
		public const string cmdCFM = "cfm";
		public const string returnanser = "\r\n";
	}

	/// <summary>
	/// Device states of a PortCommand; DR_NONE sends the command without a state.
	/// </summary>
	public class DeviceRegister
	{
		public const int DR_NONE = 0;
	}
}
