/*
 * Builds outgoing room requests as string lists whose first entry is a tag naming the request and
 * whose remaining entries are its fields in a fixed order. Each formatter returns a new list;
 * numbers are written with ToString and booleans with SysImport.boolToStr.
 */
using System.Collections.Generic;

namespace GameBase
{
	public class RoomClientMsgFormat
	{
		public const string cgRequireDelegate = "<cg_Svr_Replace>" ;
		public const string cgRequireExitRoom = "<cg_Qiju_PlayerOut>";
		public const string cgRequireChangeSeat = "<cg_Choose_Seat>";
		public const string cgRequireChat = "<cg_Chat>";
		public const string cgRequestToStart = "<cg_Qiju_Start>";
		public const string cgForceExitRoom = "<cg_Force_Close>";

		/// <summary>
		/// Fields follow the tag as room, seat index, then the delegate flag; a receiver reads them
		/// by position, so the order must not change.
		/// </summary>
		public static List<string> formatRequireDelegate( string roomName, int seatIdx, bool isDelegate )
		{
			List<string> strList = new List<string>();
			strList.Add( cgRequireDelegate );
			strList.Add( roomName );
			strList.Add( seatIdx.ToString() );
			strList.Add( SysImport.boolToStr( isDelegate ) );
			return strList;
		}

		public static List<string> formatRequireExitRoom( string roomName, string playerName )
		{
			List<string> strList = new List<string>();
			strList.Add( cgRequireExitRoom );
			strList.Add( roomName );
			strList.Add( playerName );
			return strList;
		}

		/// <summary>
		/// The current seat comes before the new seat.
		/// </summary>
		public static List<string> formatRequireChangeSeat( string roomName, int curSeatIdx, int newSeatIdx )
		{
			List<string> strList = new List<string>();
			strList.Add( cgRequireChangeSeat );
			strList.Add( roomName );
			strList.Add( curSeatIdx.ToString() );
			strList.Add( newSeatIdx.ToString() );
			return strList ;
		}

		/// <summary>
		/// Room, then the destination name, then the message text.
		/// </summary>
		public static List<string> formatRequireChat( string roomName, string destName, string content )
		{
			List<string> strList = new List<string>();
			strList.Add( cgRequireChat );
			strList.Add( roomName );
			strList.Add( destName ) ;
			strList.Add( content );
			return strList ;
		}

		public static List<string> formatRequestToStart(  string roomName, int seatIdx  )
		{
			List<string> strList = new List<string>();
			strList.Add( cgRequestToStart );
			strList.Add( roomName );
			strList.Add( seatIdx.ToString() );
			return strList ;
		}

		/// <summary>
		/// Carries the tag alone, with no room or player fields.
		/// </summary>
		public static List<string> formatRequestForceExitRoom()
		{
			List<string> strList = new List<string>();
			strList.Add( cgForceExitRoom );
			return strList ;
		}
	}
}
