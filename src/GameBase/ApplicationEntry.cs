/*
 * Hands a user name and password from a launching process to a launched one through named shared
 * memory, and reads them back in the launched process. startApplication writes a block under a
 * random prefix plus the current tick count in seconds, starts the target with the prefix as a
 * "key=value" argument, then polls a flag in the block until the child marks it read. In the
 * child, instance() builds the single object once, parses the command line for the prefix, and
 * getSharedData tries names with descending second suffixes until one opens, copying out the
 * credentials and setting the flag. startEntranceApplication repeats the launch step with the
 * credentials received.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Text;

namespace GameBase
{
	public class ApplicationEntry
	{
		/// <summary>
		/// ShellExecute nShowCmd constants
		/// </summary>


		public enum ShowCommands: int
		{
			SW_HIDE = 0,
			SW_NORMAL = 1,
			SW_SHOWMINIMIZED = 2,
			SW_SHOWMAXIMIZED = 3,
			SW_SHOWNOACTIVATE = 4,
			SW_SHOW = 5,
			SW_MINIMIZE = 6,
			SW_SHOWMINNOACTIVE = 7,
			SW_SHOWNA = 8,
			SW_RESTORE = 9,
			SW_SHOWDEFAULT = 10,
			SW_FORCEMINIMIZE = 11,
		}


		[DllImport("shell32.dll",EntryPoint="ShellExecute")]
		public static extern IntPtr ShellExecute(
		IntPtr hwnd,
		string lpszOp,
		string lpszFile,
		string lpszParams,
		string lpszDir,
		ShowCommands nShowCmd
		);	


		/// <summary>
		/// Upper bound on how many second suffixes getSharedData tries, stepping back one second
		/// each time, so a block named up to 499 seconds before the lookup can still be found.
		/// </summary>
		const int Enum_Data_Count = 500;

		/// <summary>
		/// Alphabet for getRandomMappingFileName; each prefix character is picked by a random
		/// 32-bit value modulo its length.
		/// </summary>
		const string Random_String = "ABCDEFGHIJKLMNOPQRSTUVWSYZ012345679abcdefghijklmnopqrstuvwxyz";

		/// <summary>
		/// Number of characters in a random mapping-name prefix.
		/// </summary>
		const int Operation_Count = 10;

		/// <summary>
		/// Milliseconds slept between polls in testSharedMemoryReaded, and the amount added to its
		/// elapsed counter per poll.
		/// </summary>
		const int Operation_Interval = 10;

		/// <summary>
		/// Poll budget in milliseconds, counted only by the sleeps, so it allows at most 500 polls.
		/// </summary>
		const int Operation_Max_Time = 5000;	// 10 * 500. 

		/// <summary>
		/// Key of the "key=value" argument that carries the mapping-name prefix; parseCommandLine
		/// matches it without regard to case.
		/// </summary>
		const string Random_ID_Key = "RondomID";

		const char Value_Separator = '=';

		#region private fields
		private string m_EntranceApplicationPath = string.Empty;	 
		private string m_ApplicationPath = string.Empty;
		private string m_FileMappingId = string.Empty;
		private string m_SharedUserName = string.Empty;
		private string m_SharedPassword = string.Empty;
		#endregion


		#region constructor

		// Make constructor private to prevent C# compiler generate default constructor.
		private ApplicationEntry()
		{
		}
		#endregion

		#region private methods
		/// <summary>
		/// Splitting on every '=' means a value that itself contains '=' keeps only the part before
		/// its next '='.
		/// </summary>
		static char[] Value_Separators = { Value_Separator } ;

		/// <summary>
		/// Created on the first call of instance() and returned by every later call.
		/// </summary>
		static ApplicationEntry g_Manager = null;

		/// <summary>
		/// Argument 0 becomes this program's path; only with at least three arguments is argument 1
		/// taken as the entrance path and argument 2 searched for the prefix. Example: ["game.exe",
		/// "lobby.exe", "rondomid=AbC"] gives prefix "AbC"; with two arguments both stay empty.
		/// </summary>
		private void parseCommandLine()
		{
			string[] arg_list = System.Environment.GetCommandLineArgs();
			// Fields are reset first so a missing or malformed argument leaves them empty rather
			// than stale.
			m_EntranceApplicationPath = string.Empty;
			m_ApplicationPath = string.Empty;
			m_FileMappingId = string.Empty;
			if( ( arg_list != null ) && ( arg_list.Length > 0 ) )
			{
				m_ApplicationPath = arg_list[ 0 ] ;
				if( arg_list.Length >= 3 )
				{
					m_EntranceApplicationPath = arg_list[ 1 ];

					if( !string.IsNullOrEmpty( arg_list[2] ) )
					{
						string[] sub_strs = arg_list[ 2 ].Split( Value_Separators );
						if( ( sub_strs != null ) && ( sub_strs.Length >= 2 ) )
						{
							if( string.Compare( sub_strs[ 0 ], Random_ID_Key, true ) == 0 )
							{
								m_FileMappingId = sub_strs[ 1 ] ;
							}
						}
					} // End If. not empty string. 
				}
			}
		}
		#endregion

		#region public methods
		/// <summary>
		/// Builds candidate names from the prefix plus the current seconds value, then that value
		/// minus 1, 2 and so on. Example: prefix "AbC" at 125 seconds tries "AbC125", "AbC124",
		/// down to "AbC0" or 500 tries; a negative value ends the search at once. On success it
		/// decodes the block, sets the flag, writes the bytes back so the launcher's poll can see
		/// them, and closes the handles. Returns false with shareData null when no prefix was
		/// parsed or no name opened.
		/// </summary>
		public bool getSharedData( out TSharedMemoryData shareData )
		{
			shareData = null;

			if( !string.IsNullOrEmpty( m_FileMappingId ) )
			{
				int curValue = System.Environment.TickCount / TTimeConst.csMsPerSec;
				int enumCounter = 0;
				while( ( enumCounter < Enum_Data_Count ) && (curValue >= 0 ) )
				{
					string mapping_file_name = m_FileMappingId + curValue.ToString();

					byte[] readed_bytes = null;
					IntPtr hMapping;
					IntPtr pFile;
					uint file_size = 0;
					if( FileMapping.readSharedMemory( mapping_file_name, 
						(uint) TSharedMemoryData.Total_Size, out readed_bytes, out hMapping, out pFile, out file_size ) )
					{
						// Decoding comes before resetSharedData, which writes over validFlag's
						// position, so the object keeps the flag value as read.
						shareData =TSharedMemoryData.bytesToSharedMemoryData(readed_bytes);
						readed_bytes = TSharedMemoryData.resetSharedData( readed_bytes );

						// write flags info back to mem.
						FileMapping.resetSharedMemory( hMapping, pFile, readed_bytes, file_size ) ;
						FileMapping.closeSharedMemory( hMapping, pFile );

						return true ;
					}

					curValue -- ;
					enumCounter ++;
				}
			}

			return false;
		}

		/// <summary>
		/// Draws one 4-byte value from the cryptographic generator per character and reduces it
		/// modulo the alphabet length, giving a 10-character prefix.
		/// </summary>
		public static string getRandomMappingFileName()
		{
			StringBuilder mapping_name = new StringBuilder();

			using( RandomNumberGenerator randomer = RandomNumberGenerator.Create() )
			{
				byte[] random_bytes = new byte[ 4 ];
				for( int i=0; i < Operation_Count; i++ )
				{
					randomer.GetBytes( random_bytes );
					int idx = (int)( BitConverter.ToUInt32( random_bytes, 0 ) % (uint) Random_String.Length );
					mapping_name.Append( Random_String[ idx ] );
				}
			}

			return mapping_name.ToString() ;
		}

		/// <summary>
		/// Stored password is still encrypted hex text; this getter decrypts it with a key taken
		/// from the C: volume serial, and is empty when no password was received.
		/// </summary>
		public string sharedPassword_UTF8
		{
			get 
			{ 
				if( !string.IsNullOrEmpty( m_SharedPassword ) )
				{
					return DecryptSharePassword.decryptPassword( m_SharedPassword, TSharedMemoryData.encoding );
				}
				return string.Empty ;
			}
		}

		/// <summary>
		/// Opens the named block, then rereads the mapped view every 10 ms until the 4-byte value
		/// at Flags_Offset is positive, giving up after about 5000 ms of sleeps. Returns false at
		/// once if the block cannot be opened.
		/// </summary>
		public static bool testSharedMemoryReaded( string mappingFileName )
		{
			bool isReaded = false ;

			byte[] bytes;
			IntPtr hFile;
			IntPtr hMapping;
			uint file_size = 0;
			if( FileMapping.readSharedMemory( mappingFileName, 
				(uint) TSharedMemoryData.Total_Size, out bytes, out hMapping, out hFile, out file_size ) )
			{
				int opCounter = 0;
				while( ( opCounter < Operation_Max_Time ) && ( !isReaded ) )
				{
					// The other process writes into the shared view, so the local array must be
					// refreshed on every pass.
					Marshal.Copy( hFile, bytes, 0, bytes.Length );


					isReaded = BitConverter.ToInt32( bytes, TSharedMemoryData.Flags_Offset ) > 0 ;
					if( isReaded )
					{
						TextLog.writeLine( TLogType.ltAssert, "testSharedMemoryReaded Succ." );
					}
					else
					{
						System.Threading.Thread.Sleep( Operation_Interval );

						opCounter += Operation_Interval;
					}
				}

				// Handles are closed whether or not the flag was seen.
				FileMapping.closeSharedMemory( hMapping, hFile );
			}

			return isReaded;
		}

		/// <summary>
		/// Example: prefix "AbC" at 125 seconds writes block "AbC125" and starts the target with
		/// argument "RondomID=AbC"; the child finds the block by counting down from its own seconds
		/// value. validFileName is set even when the call returns false, and true comes only when
		/// the child flags the block within the poll budget.
		/// </summary>
		public static bool startApplication( string fullFileName, string userName, string password, out string validFileName )
		{
			string mappingName = getRandomMappingFileName();
			validFileName = mappingName + ( System.Environment.TickCount / TTimeConst.csMsPerSec ).ToString();

			byte[] mapBytes = TSharedMemoryData.getSharedMemoryBytes( userName, password , validFileName );

			TextLog.writeLine( TLogType.ltLog, "mappedFileName: " + validFileName );

			if( FileMapping.writeSharedMemory( validFileName, mapBytes ) )
			{
				StringBuilder startPmStr = new StringBuilder();
				startPmStr.AppendFormat( "{0}{1}{2}", Random_ID_Key, Value_Separator, mappingName );

				ProcessStartInfo startInfo = new ProcessStartInfo( fullFileName, startPmStr.ToString() );
				startInfo.UseShellExecute = true ;
				// Relative paths the target opens resolve beside its own executable.
				startInfo.WorkingDirectory = System.IO.Path.GetDirectoryName( fullFileName );
				TextLog.writeLineWithParams( TLogType.ltLog, "FileName:{0}; WorkingDirectory:{1}; Params:{2}", startInfo.FileName, startInfo.WorkingDirectory, startInfo.Arguments );

				try
				{
					// Disposing releases only this Process object; the started program keeps
					// running.
					using( Process startedProcess = Process.Start( startInfo ) )
					{
					}
				}
				catch( Exception ex )
				{
					TextLog.writeLine( TLogType.ltException, ex.Message );
					return false;
				}
				
				return ApplicationEntry.testSharedMemoryReaded( validFileName );
			}
			return false;
		}
		#endregion

		#region public properties
		public string entranceApplicationPath
		{
			get{ return m_EntranceApplicationPath; }
		}

		public string fileMappingId
		{
			get{ return m_FileMappingId; }
		}

		public string applicationPath
		{
			get{ return m_ApplicationPath; }
		}

		public string sharedUserName_UTF8
		{
			get 
			{ 
				if( !string.IsNullOrEmpty( m_SharedUserName ) )
				{
					// User name is converted from the shared-memory encoding to the communication
					// encoding before it is returned.
					return SysImport.convertString( m_SharedUserName, TSharedMemoryData.encoding , SysImport.getCommunicationEncoding() ) ;
				}
				return string.Empty;
			}
		}

		public string sharedPassword
		{
			get
			{
				return m_SharedPassword ;
			}
		}

		/// <summary>
		/// True only when the entrance path and prefix came from the command line and a non-empty
		/// user name was read from the shared block.
		/// </summary>
		public bool isExecutedByCommandLine
		{
			get 
			{ 
				return ( !string.IsNullOrEmpty( m_EntranceApplicationPath ) ) && ( !string.IsNullOrEmpty( m_FileMappingId ) ) &&
					( !string.IsNullOrEmpty( m_SharedUserName ) );
			}
		}
		#endregion

		#region public instance methods
		/// <summary>
		/// Relaunches the entrance application with the credentials this process received,
		/// returning false without launching unless isExecutedByCommandLine holds; the generated
		/// mapping name is discarded.
		/// </summary>
		public bool startEntranceApplication()
		{
			string validFileName;
			return isExecutedByCommandLine && startApplication( m_EntranceApplicationPath, m_SharedUserName, m_SharedPassword, out validFileName );
		}
		#endregion

		#region singleton instnace
		/// <summary>
		/// The command line and shared block are read only on the first call, so later calls see
		/// the credentials as they were then.
		/// </summary>
		public static ApplicationEntry instance()
		{
			if( g_Manager == null )
			{
				g_Manager = new ApplicationEntry();
				g_Manager.parseCommandLine();

				TSharedMemoryData shareData;

				if( g_Manager.getSharedData( out shareData ) )
				{
					g_Manager.m_SharedUserName = shareData.userName ;
					g_Manager.m_SharedPassword = shareData.password ;
				}
			}

			return g_Manager;
		}
		#endregion
	}
}
