/*
 * Defines the fixed 848-byte block passed through shared memory and converts between it and an
 * object. Layout: user name (64 bytes), password (64), a 4-byte flag at offset 128, file name,
 * server name and server IP (64 each), server port, type and index (4 each), then 512 reserved
 * bytes; text uses the shared encoding with zero padding. getSharedMemoryBytes fills the first
 * four fields for the launcher, bytesToSharedMemoryData decodes every field for the child, and
 * resetSharedData sets the flag the launcher polls.
 */
using System;
using System.Text;

namespace GameBase
{
	public class TSharedMemoryData
	{
		public const int Total_Size = 848 ;

		public const int Item_Size = 64;

		public const int Reserved_Size = 512;

		public const int Flags_Offset = 128; // Item_Size * 2;
		
		public static Encoding encoding = Encoding.GetEncoding( 936 );

		public int validFlag;
		public int serverPort ;
		public int serverType ;

		public byte[] userNameBytes = new byte[Item_Size];
		public byte[] passwordBytes = new byte[Item_Size];
		public byte[] fileNameBytes = new byte[ Item_Size ];
		public byte[] serverNameBytes = new byte[ Item_Size ];
		public byte[] serverIpBytes  = new byte[ Item_Size ];
		public int serverIndex = -1 ;
		public byte[] reservedBytes = new byte[ Reserved_Size ];

		/// <summary>
		/// Decodes all 64 bytes and removes every NUL, which strips the zero padding along with any
		/// NUL inside the text.
		/// </summary>
		public string userName
		{
			get
			{
				string name = encoding.GetString( userNameBytes );
				return name.Replace( "\0", string.Empty );
			}
		}

		public string password
		{
			get
			{
				string passw = encoding.GetString( passwordBytes );
				return passw.Replace( "\0", string.Empty ) ;
			}
		}

		/// <summary>
		/// Writes the one-byte value of true at Flags_Offset in place and returns the same array;
		/// an array of any other length comes back unchanged.
		/// </summary>
		public static byte[] resetSharedData( byte[] datas )
		{
			if( ( datas != null ) && ( datas.Length == Total_Size ) )
			{
				// Write the flag.
				byte[] flags = BitConverter.GetBytes( true );
				Array.Copy( flags, 0, datas, Flags_Offset, flags.Length ) ;
			}

			return datas ;
		}

		/// <summary>
		/// Decodes fields in layout order, advancing offset by each field's size; bytes past 848
		/// are ignored, and null or shorter input gives null.
		/// </summary>
		public static TSharedMemoryData bytesToSharedMemoryData( byte[] datas )
		{
			if( ( datas != null ) && ( datas.Length >= Total_Size ) )
			{
				TSharedMemoryData sharedData = new TSharedMemoryData();

				int offset = 0;
				Array.Copy( datas, offset, sharedData.userNameBytes, 0, sharedData.userNameBytes.Length ) ;
				offset += sharedData.userNameBytes.Length;

				Array.Copy( datas, offset, sharedData.passwordBytes, 0, sharedData.passwordBytes.Length ) ;
				offset += sharedData.passwordBytes.Length;
			
				sharedData.validFlag = BitConverter.ToInt32( datas, offset );
				offset += 4;

				Array.Copy( datas, offset, sharedData.fileNameBytes, 0, sharedData.fileNameBytes.Length ) ;
				offset += sharedData.fileNameBytes.Length ;

				Array.Copy( datas, offset, sharedData.serverNameBytes, 0, sharedData.serverNameBytes.Length ) ;
				offset += sharedData.serverNameBytes.Length ;

				Array.Copy( datas, offset, sharedData.serverIpBytes, 0, sharedData.serverIpBytes.Length ) ;
				offset += sharedData.serverIpBytes.Length ;

				sharedData.serverPort = BitConverter.ToInt32( datas, offset ) ;
				offset += 4;

				sharedData.serverType = BitConverter.ToInt32( datas, offset ) ;
				offset += 4;

				sharedData.serverIndex = BitConverter.ToInt32( datas, offset ) ;
				offset += 4;

				Array.Copy( datas, offset, sharedData.reservedBytes, 0, sharedData.reservedBytes.Length ) ;
				offset += sharedData.reservedBytes.Length ;

				return sharedData ;
			}

			return null;
		}

		/// <summary>
		/// Starts from a zeroed block and fills user name, password, flag and mapping name; null or
		/// empty credentials leave their slot zero, and the server fields always stay zero.
		/// </summary>
		public static byte[] getSharedMemoryBytes( string userName, string password, string mappingFileName )
		{
			byte[] bytes = new byte[ Total_Size ];
			for( int i=0;i<bytes.Length; i++ )
			{
				bytes[ i ] = 0x0;
			}

			int offset = 0 ;
			byte[] curBytes = null ;
			if( !string.IsNullOrEmpty( userName ) )
			{
				curBytes = encoding.GetBytes( userName );
				// Text longer than 64 encoded bytes is cut at 64, which can split a multibyte
				// character.
				Array.Copy( curBytes, 0, bytes, offset, Math.Min( curBytes.Length, Item_Size ) ) ;
			}
			offset += Item_Size ;

			if( !string.IsNullOrEmpty( password ) )
			{
				curBytes = encoding.GetBytes( password );
				Array.Copy( curBytes, 0, bytes, offset, Math.Min( curBytes.Length, Item_Size ) ) ;
			}
			offset += Item_Size ;

			// The flag is a single byte of 1, but offset still advances by 4 to match the 4-byte
			// flag field.
			curBytes = BitConverter.GetBytes( true );
			Array.Copy( curBytes, 0, bytes, offset, curBytes.Length );
			offset += 4 ;

			curBytes = encoding.GetBytes( mappingFileName );
			Array.Copy( curBytes, 0, bytes, offset, Math.Min( curBytes.Length, Item_Size ) ) ;
			offset += Item_Size ;

			return bytes;
		}
	}
}
