/*
 * Writes filtered log lines to GameLog.log under Application.dataPath and also echoes them to the
 * Unity console in the editor. canWriteLog tests a log type against the g_LogType bit mask. The
 * writeLine variants format a timestamped line, and AppendLog lazily opens one shared appending
 * writer and flushes after each write.
 */
using System;
using UnityEngine;
using System.IO;
using GameBase.EngineImport;

namespace GameBase
{
	public class TextLog
	{
		private const string LogFileName = "GameLog.log";

		private static StreamWriter gStreamWriter;
		private static bool gStreamWriterOpened;

		/// <summary>
		/// -1 sets every bit, so every type except ltUnknow passes canWriteLog.
		/// </summary>
		public static int 		g_LogType = -1;

		public TextLog()
		{
		}

		public static bool canWriteLog(TLogType lt)
		{
			// A type passes only when all its bits are set; with g_LogType 6, a type valued 2
			// passes and one valued 1 does not.
			return lt != TLogType.ltUnknow && (g_LogType & (int)lt) == (int)lt;
		}

		private static void AppendLog(string txt)
		{
			// gStreamWriterOpened stops any retry after a failed open, so later text is silently
			// dropped.
			if (gStreamWriter == null && !gStreamWriterOpened)
			{
				// On web write operation is not supported, do not initialize stream writer twice in that case
				gStreamWriterOpened = true;
				try
				{
                    gStreamWriter = new StreamWriter(UnityImport.getValidFileName(LogFileName), true, SysImport.getDefaultEncoding());
				}
				catch
				{}
			}

			if (gStreamWriter != null && !string.IsNullOrEmpty(txt))
			{
				try
				{
					gStreamWriter.Write(txt);
					// Flushing after each write keeps the file current even if Close is never
					// called.
					gStreamWriter.Flush();
				}
				catch
				{}
			}
		}

		public static void Close()
		{
			if (gStreamWriter != null)
			{
				try
				{
					gStreamWriter.Close();
				}
				catch
				{}

				// gStreamWriterOpened stays true, so AppendLog will not reopen the file after
				// Close.
				gStreamWriter = null;
			}
		}

		public static void writeLineWithParams(TLogType lt, string format, params object[] args)
		{
			if (!string.IsNullOrEmpty(format) && canWriteLog(lt))
			{
				string txt = string.Format(format, args);
				TextLog.writeLine( lt, txt);
			}
		}

		public static void writeLine(TLogType lt, string txt)
		{
			if (!string.IsNullOrEmpty(txt) && canWriteLog(lt))
			{
				if (UnityEngine.Application.isEditor)
				{
					Debug.Log(txt);
				}

                txt = string.Format("{0}    {1}:   {2}\r\n", lt, System.DateTime.Now.ToString(), txt);
				AppendLog(txt);
			}
		}
		
		public static void sszWriteLine(GameBase.TLogType lt, string txt, long recvTicks)
		{			
			if (!string.IsNullOrEmpty(txt) && canWriteLog(lt))
			{
				txt = string.Format("{0}\t{1}\t{2}\r\n", lt, System.DateTime.Now.ToString(), txt);
				if (Application.isEditor)
				{
					Debug.Log(txt);
				}
				AppendLog(txt);
			}
		}
		
		public static void writeLine(GameBase.TLogType lt, string txt, long recvTicks)
		{			
			if (!string.IsNullOrEmpty(txt) && canWriteLog(lt))
			{

				long recvTimeSeconds	= SysImport.ticksRoundToSeconds(recvTicks);
				
				long procTimeSeconds	= SysImport.ticksRoundToSeconds(System.DateTime.Now.Ticks);
				
				txt = string.Format("{0}    {1} recv:{2} proc:{3}  msg: {4}\r\n" , lt, 
					System.DateTime.Now.ToString()
	                ,recvTimeSeconds, procTimeSeconds, txt);

				
				if (Application.isEditor)
				{
					Debug.Log(txt);
				}
				
				AppendLog(txt);
			}
		}
		
        
		
	}
}
