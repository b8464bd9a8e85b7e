/*
 * Implements a lock shared between processes: an instance holds it only after it exclusively
 * creates a marker file in the application-data folder, and releases it by deleting that file.
 * WaitOne polls for the file, and Dispose and the finalizer both go through ReleaseMutex.
 */
using System;
using System.IO;
using System.Threading;
using System.Runtime;

namespace TimerStructs
{
public class ProcessMutex:IDisposable
{
	private string tempFileName = null;
	private bool createSuccess = false ;
	private string GetAppDataPath()
	{
		return System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
	}
	public ProcessMutex(string mutexName)
	{			
		if( mutexName == null || mutexName.Length == 0 ) mutexName = "_ProcessMutex_";
		tempFileName = Path.Combine( GetAppDataPath() , mutexName + ".tmp" ) ;
	}
	public bool WaitOne( int misec )
	{
		// The holder gets true at once; calls are not counted, so one release frees the lock.
		if( createSuccess == true ) return true ;
		// Gives 250 ms → 2 tries with one 100 ms sleep between, while anything up to 100 gives a
		// single try.
		int loopcount = ( misec <= 100 ) ? 1 : misec / 100 ;
		int i = 0 ;
		for ( ; ; )
		{
			// Another process can make the file between this check and the create;
			// FileMode.CreateNew then fails, so only one of them holds the lock.
			if( File.Exists( tempFileName ) == false )
			{
				try
				{
					using ( FileStream f = new FileStream( tempFileName , System.IO.FileMode.CreateNew ) )
					{
					}
					createSuccess = true ;
					return true ;
				}
				catch
				{
				}
			}
			// A zero timeout skips the count, so polling continues until creation succeeds.
			if( misec !=0 )
			{
				if( ++i >= loopcount ) return false ;
			}

			Thread.Sleep( 100 );
		}
	}
	public void WaitOne()
	{
		WaitOne( 0 );
	}
	public void ReleaseMutex()
	{
		if ( createSuccess == false ) return ;
		// Up to 10 tries, 300 ms apart; if all fail, createSuccess stays true.
		for ( int i = 0 ; i < 10 ; ++i )
		{
			try
			{
				if ( File.Exists( tempFileName ) == true )	File.Delete( tempFileName );
				createSuccess = false ;
			}
			catch
			{
				SettingFile.WriteLog( string.Format("{0} {1} {2}", 
					DateTime.Now.ToShortDateString(), 
					DateTime.Now.ToShortTimeString(),
					"Mutex not Realse!")  );
				Thread.Sleep(300);
				continue;
			}
			break;
		}

	}

	public void Dispose()
	{
		ReleaseMutex() ;
	}
	~ProcessMutex()
	{
		Dispose() ;
	}

}
}
