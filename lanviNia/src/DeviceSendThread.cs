/*
 * Queues commands for each serial port and writes them from one background thread. All instances
 * share the static jobList hashtable, keyed by SerialPort, whose values hold each port's commands
 * in priority order. push adds to it and starts the worker if it isn't running. Each pass of run
 * opens closed ports, writes the head command of every queue and requeues it on a write timeout,
 * then sleeps 20 ms. Other code locks the same table to stay out of a pass.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.IO.Ports;

namespace lanviNia
{
	/// <summary>
	/// Description of DeviceSendThread.
	/// </summary>
	public class DeviceSendThread
	{
		private class DeviceSendStack
		{
			public SerialPort port;
			public List<PortCommand> cmd;
			
			public static DeviceSendStack[] Create( SerialPort p, PortCommand[] cmds ) 
			{
				DeviceSendStack[] s = new DeviceSendStack[ 1 ];
				s[0] = new DeviceSendStack( p, cmds );

				return s;
			}

			/// <summary>
			/// Orders commands by prio: lower values first, equal values in arrival order, and prio
			/// -1 after all prioritized ones; for example "A"(-1), "B"(2), "C"(1) become C, B, A.
			/// </summary>
			public DeviceSendStack( SerialPort p, PortCommand[] cmds ) 
			{
				cmd = new List<PortCommand>();
				port = p;
				
				for( int i = 0; i < cmds.Length; i++ )
				{
					int prio = cmds[ i ].prio;
					if( prio != -1 )
					{
						bool isInserted = false;
						for( int j = 0; j < cmd.Count; j++ )
						{
							if( cmd[ j ].prio == -1 || prio < cmd[ j ].prio )
							{
								cmd.Insert( j, cmds[ i ] );
								isInserted = true;
								break;
							}
						}

						if( !isInserted ) { cmd.Add( cmds[ i ] ); }
					}
					else
					{
						cmd.Add( cmds[ i ] );
					}
				}
			}
		}

		private const int SDThread_TIMEOUT = 20;			// Waiting time in milliseconds to check new jobs
		private const int SDThread_PORTTIMEOUT = 250;		// Port closed time in milliseconds 
		/// <summary>
		/// Static, so every DeviceSendThread instance reads and writes the same queues.
		/// </summary>
		private static Hashtable jobList = new Hashtable();
		private Thread thread;

		public DeviceSendThread()
		{
		}

		// *****************************************
		// (De)queueing functions
		// *****************************************
		public void push( SerialPort port, PortCommand[] cmd ) 
		{
			if( cmd.Length > 0 )
			{
				Hashtable ht = get();
				lock( ht )
				{
					if( ht.Contains( port ) ) 
					{ 
						( (DeviceSendStack)ht[ port ] ).cmd.AddRange( cmd ); 
						// Rebuilding the stack re-sorts the merged list, so a new command with a
						// low prio can move ahead of commands that were already waiting.
						ht[ port ] = new DeviceSendStack( port, ( (DeviceSendStack)ht[ port ] ).cmd.ToArray() );
					}
					else 
					{ 
						ht.Add( port, new DeviceSendStack( port, cmd ) ); 
					}
				}
			}
			
			// The worker is started even when cmd is empty.
			if( thread == null || !thread.IsAlive )
			{
				thread = new Thread( new ThreadStart( run ) );
				thread.Start();
			}
		}

		public void push( SerialPort port, List<PortCommand> cmd )
		{
			push( port, cmd.ToArray() );
		}

		public void push( SerialPort port, List<PortCommand> cmd, bool autoconnect )
		{
			push( port, cmd.ToArray(), autoconnect );
		}

		public void push( SerialPort port, PortCommand[] cmd, bool autoconnect )
		{
			// Without auto connect nothing is queued for a closed port.
			if( autoconnect || port.IsOpen ) { push( port, cmd ); }
		}

		// *****************************************
		// (De)queueing functions
		// *****************************************
		public void clear( SerialPort port ) 
		{
			Hashtable ht = get();
			if( ht.Contains( port ) )
			{ 
				lock( ht ) 
				{ 
					( (DeviceSendStack)ht[ port ] ).cmd.Clear();
				}
			}
		}

		// *****************************************
		// Acces functions
		// *****************************************
		public Hashtable get() 
		{
			return jobList;
		}

		// *****************************************
		// run
		// *****************************************
		public void run() 
		{
			bool send = false;
			do 
			{
				send = false;

				Hashtable ht = get();
				lock( ht ) 
				{
					if( ht.Count > 0 ) 
					{
						// The keys are copied because a timeout below assigns ht[key], and
						// changing a Hashtable while enumerating its own Keys collection throws
						// InvalidOperationException.
						ICollection keyColl = new ArrayList( ht.Keys );
		
						foreach( SerialPort key in keyColl ) 
						{
							// A port that can't be opened keeps its queue until a later pass opens it.
							try
							{
								if( key.IsOpen == false )
									{ key.Open(); }
							}
							catch( Exception ) { continue; }
								
							DeviceSendStack s = (DeviceSendStack)ht[ key ];
							if( s.cmd.Count > 0 ) 
							{
								string cmd = s.cmd[ 0 ].cmd;
								int state = s.cmd[ 0 ].state;
								// Only one command per port leaves the queue in each pass, so the
								// ports take turns.
								s.cmd.RemoveAt( 0 );
							
								if( key.IsOpen )
								{
									// On a write timeout the command is requeued as a new
									// PortCommand without its prio, so after re-sorting it goes
									// behind any prioritized commands still waiting.
									try
									{
										if( state == DeviceRegister.DR_NONE )
										{
											key.Write( cmd + Commands.returnanser );
										}
										else
										{
											// The state is appended as decimal text between the
											// command and Commands.returnanser.
											key.Write( cmd + state + Commands.returnanser );
										}
									}
									catch( TimeoutException )
									{
										// Transmission timeout (try again to send)
										// new cmd on temporary stack
										// concat other commands
										// reassign heap

										PortCommand[] waitCmd = new PortCommand[ s.cmd.Count + 1 ];
										
										// Add new command
										waitCmd[ 0 ] = new PortCommand( cmd, state );
										
										// Concat other commands
										s.cmd.CopyTo( waitCmd, 1 );
										
										// Reassign heap
										ht[ key ] = new DeviceSendStack( key, waitCmd );
									}									
								}
							}
						}
						// The loop goes on while the table holds any entry, even if every queue in
						// it is empty.
						send = true;
					}
				}
				// SDThread_TIMEOUT sets the gap between passes.
				Thread.Sleep( SDThread_TIMEOUT );
			}
			while( send );
			Thread.Sleep( SDThread_PORTTIMEOUT );

			// Close all ports
			// Now all port will be closed after a command was send!
			Hashtable closeHt = get();
			lock( closeHt ) 
			{
				if( closeHt.Count > 0 ) 
				{
					ICollection keyColl = closeHt.Keys;

					foreach( SerialPort key in keyColl ) 
					{
						if( key.IsOpen )
							{ key.Close(); }							
					}
				}
			}
		}

		// *****************************************
		// run alive
		// *****************************************
		public bool IsAlive 
		{
			get
			{
				if( thread != null )
					{ return thread.IsAlive; }
				
				return false;
			}
		}

		// *****************************************
		// Abort current thread
		// *****************************************
		public void Abort()
		{
			if( thread != null && thread.IsAlive )
				{ thread.Abort(); }
		}		
	}
}
