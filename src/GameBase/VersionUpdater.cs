/*
 * Holds the loader settings and writes them as one section of an INI-style file in a given folder.
 * clear sets defaults, with version "1.00"; SaveInfos calls clear on the file, writes five keys
 * under the "general" section and saves it, using the shared-memory encoding for the file text.
 */
using System.IO;

namespace GameBase
{
	public struct TVersionUpdaterConfig
	{
		public string updaterUrl; 
		public string gameExeName;
		public string gameVersion;
		public bool isAutoUpdate;
		public string gameCaption;

		public void clear()
		{
			updaterUrl = string.Empty;
			gameExeName = string.Empty;
			gameVersion = "1.00";
			isAutoUpdate = false;
			gameCaption = string.Empty;
		}
	}

	public class VersionUpdater
	{
		const string csVersionConfigName = "LoaderCfg.vol" ;
		const string csSectionName = "general";
		const string csUpdaterUrlKey = "NewProgramInfoURL";
		const string csGameExeNameKey = "ProgramName";
		const string csGameVersionKey = "ProgramVersion";
		const string csAutoUpdateKey = "IsAutoUpdate";
		const string csGameCaptionKey = "ProgramCaption";

		public VersionUpdater()
		{
		}

		/// <summary>
		/// Target file is LoaderCfg.vol inside path; the auto-update flag is written through
		/// SysImport.boolToStr, the same text form the room messages use for booleans.
		/// </summary>
		public static void SaveInfos( TVersionUpdaterConfig info, string path )
		{
			string configPath = Path.Combine( path, csVersionConfigName );
			IniFile iniFile = new IniFile( configPath, TSharedMemoryData.encoding );

			iniFile.clear();

			iniFile.writeValue( csSectionName, csUpdaterUrlKey, info.updaterUrl );
			iniFile.writeValue( csSectionName, csGameExeNameKey, info.gameExeName );
			iniFile.writeValue( csSectionName, csGameVersionKey, info.gameVersion.ToString() );
			iniFile.writeValue( csSectionName, csAutoUpdateKey, SysImport.boolToStr( info.isAutoUpdate ) );
			iniFile.writeValue( csSectionName, csGameCaptionKey, info.gameCaption );

			iniFile.saveFile();
		}
	}
}
