/*
 * Holds one command text for the send queue, with a state appended when it is written and a
 * priority used for ordering.
 */
namespace lanviNia
{
	public class PortCommand
	{
		private string _cmd;
		/// <summary>
		/// -1 means unprioritized: such commands queue after prioritized ones in arrival order,
		/// while among prioritized ones lower values are sent first.
		/// </summary>
		private int _prio = -1;
		private int _state;
		
		// ***************************************** 
		// Properties
		// *****************************************
		public string cmd
		{
			get{ return this._cmd; }
			set{ this._cmd = value; }
		}
		
		public int prio
		{
			get{ return this._prio; }
			set{ this._prio = value; }
		}
		
		public int state
		{
			get{ return this._state; }
			set{ this._state = value; }
		}
		
		// ***************************************** 
		// Constructors
		// *****************************************
		public PortCommand( string cmd )
		{
			this._cmd = cmd;
		}
		
		public PortCommand( string cmd, int state )
		{
			this._cmd = cmd;
			this._state = state;
		}
		
		public PortCommand( string cmd, int state, int prio )
		{
			this._cmd = cmd;
			this._state = state;
			this._prio = prio;
		}
	}
}
