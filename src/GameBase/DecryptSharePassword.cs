/*
 * Recovers a password from hex text with a key derived from the C: volume serial number, so the
 * same text decrypted on another volume gives different bytes. decryptPassword builds key text
 * from the serial, turns the hex into bytes with resolveHexPassword, scrambles the key with
 * translateKey, and runs decryptBytes, which XORs each byte with the high byte of a 16-bit key
 * word and rewrites the next word from the ciphertext.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace GameBase
{
	public class DecryptSharePassword
	{
		#region constants
		/// <summary>
		/// Both constants feed the key-word update in decryptBytes; only the low 16 bits of the
		/// result are kept by the ushort cast.
		/// </summary>
		public const int IV1 = 6447407; // key increase coefficient.

		public const int IV2 = 5850529; // key add value.
		#endregion

		#region p/invoke
		[DllImport("kernel32.dll", CharSet = CharSet.Auto)]
		private static extern bool GetVolumeInformation(string rootPathName, 
			StringBuilder volumeName, uint volumeNameSize, 
			out UInt32 serialNumber, out UInt32 serialNumberLength, 
			out UInt32 fileSystemFlags, StringBuilder fileSystemName,
			uint nFileSystemNameSize );
		#endregion

		#region static methods
		/// <summary>
		/// Returns the serial number GetVolumeInformation reports for a root path such as @"C:\".
		/// </summary>
		public static uint getDiskSerialNumber( string disk )
		{
			UInt32 serialNumber, serialNumberLength, fileSystemFlags ;
			StringBuilder volumeName = new StringBuilder(256);
			StringBuilder nameBuf = new StringBuilder(256);

			GetVolumeInformation( disk, volumeName, (uint) ( volumeName.Capacity - 1 ), 
				out serialNumber, out serialNumberLength, out fileSystemFlags,
				nameBuf, (uint) ( nameBuf.Capacity - 1 ) );

			return serialNumber ;
		}

		/// <summary>
		/// Reads pairs of hex digits into bytes, high digit first: the characters '3' and 'F' give
		/// 0x3F. An odd trailing digit is ignored, and a non-hex character makes Convert.ToInt32
		/// throw.
		/// </summary>
		public static byte[] resolveHexPassword( byte[] hexBytes )
		{
			int resolved_length = hexBytes.Length / 2;
			byte[] resolved_bytes = new byte[ resolved_length ];

			for( int i=0; i<resolved_length; i++ )
			{
				char v1 = Convert.ToChar( hexBytes[ 2 * i ] );
				char v2 = Convert.ToChar( hexBytes[ 2 * i + 1 ] );

				int i1 = Convert.ToInt32( v1.ToString(), 16 );
				int i2 = Convert.ToInt32( v2.ToString(), 16 ) ;

				int final_val = ( i1 << 4 | i2 ) ;
				resolved_bytes[ i ] = Convert.ToByte( final_val );
			}

			return resolved_bytes ;
		}

		/// <summary>
		/// Shuffles the key in place for four times its length: at step i, position i mod n and the
		/// position named by that byte mod n receive mixed copies of each other. The caller's array
		/// is changed and also returned.
		/// </summary>
		public static byte[] translateKey( byte[] keyBytes )
		{
			int keyCounter = keyBytes.Length * 4 ;
			for( int i=0; i<keyCounter ; i++  )
			{
				int valid_idx = i % keyBytes.Length ;

				int swap_idx = (int) ( keyBytes[ valid_idx ] % keyBytes.Length ) ;

				int idx_mid_value = keyBytes[ valid_idx] ;

				keyBytes[ valid_idx ] = (byte)( ( ( keyBytes[ swap_idx ] ^ 75217 ) + 45833 ) % 256 ); 
				keyBytes[ swap_idx ] = (byte)( ( ( idx_mid_value ^ 58937 ) + 89821 ) % 256 );
			}
			return keyBytes;
		}

		/// <summary>
		/// Pairs key bytes into big-endian 16-bit words, dropping an odd last byte. Byte i uses
		/// word (i+1) mod count, XORing the cipher byte with that word's high byte; unless that
		/// word is the last, the next word becomes (cipher + word) * IV1 + IV2. Example with words
		/// w0, w1, w2: byte 0 uses w1 and rewrites w2, byte 1 uses w2, byte 2 uses w0 and rewrites
		/// w1. Returns null for an empty input or key.
		/// </summary>
		public static byte[] decryptBytes( byte[] encryptionBytes, byte[] keyBytes )
		{
			if( ( encryptionBytes != null ) && ( encryptionBytes.Length > 0) &&
				( keyBytes != null ) && ( keyBytes.Length > 0 ) )
			{
				byte[] reserve_key = translateKey( keyBytes );
				int key_counter = reserve_key.Length / 2 ;
				ushort[] ticket_num = new ushort[ key_counter ] ;
				for( int i=0; i<key_counter ; i++ )
				{
					int v1 = reserve_key[ 2 * i ] * 256 + reserve_key[ 2 * i + 1 ];
					ticket_num[ i ] = Convert.ToUInt16( v1 );
				}

				byte[] decryOutputBytes = new byte[ encryptionBytes.Length ] ;
				for( int i=0; i<encryptionBytes.Length; i++)
				{
					int key_idx = ( i + 1 ) % key_counter; // 密钥从1开始.

					int val =  encryptionBytes[ i ] ^ ( ticket_num[ key_idx ] / 256 );
					decryOutputBytes[ i ] = Convert.ToByte( val );

					if( key_idx + 1 < ticket_num.Length )
					{
						int k = encryptionBytes[ i ] + ticket_num[ key_idx ] ;
						k = k * IV1 + IV2 ;
						ticket_num[ key_idx + 1 ] = (ushort) k ;
					}
				}

				return decryOutputBytes ;
			}
			return null ;
		}

		public static string decryptPassword(string encryptionPassword, Encoding encoding )
		{
			if( !string.IsNullOrEmpty( encryptionPassword ) )
			{
				// Key text is eight upper-case hex digits plus their length, padded with a space
				// to even length: serial 0x1A2B3C4D gives "1A2B3C4D8 ", ten characters and so five
				// key words.
				uint diskSerialNum = getDiskSerialNumber( @"C:\" ) ;
				string diskSerialNumStr = diskSerialNum.ToString("X8");

				diskSerialNumStr += diskSerialNumStr.Length.ToString() ;
				if( diskSerialNumStr.Length % 2 != 0 )
				{
					diskSerialNumStr += " ";
				}

				diskSerialNumStr = SysImport.convertString( diskSerialNumStr, SysImport.getDefaultEncoding(), encoding );

				// The stored password is hex text, encoded to bytes and then parsed in pairs.
				byte[] parsedBytes = resolveHexPassword( encoding.GetBytes( encryptionPassword ) );
				byte[] decryPassBytes = decryptBytes( parsedBytes, encoding.GetBytes( diskSerialNumStr ) );

				return encoding.GetString( decryPassBytes );
			}

			return string.Empty ;
		}
		#endregion
	}
}
