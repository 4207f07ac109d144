/*
 * Provides one process-wide logger that appends time-stamped lines to a log file in the
 * application's base directory.
 */
using System;
using System.IO;
using System.Threading;

namespace DeviceService{
	public class Logger
	{
		public void logMessage(String msg)
		{
			if(sw != null){
				// One writer at a time, so lines from threads sharing the logger do not mix.
				lock(sw){
					String nowTime = DateTime.Now.ToString("HH:mm:ss.fff");
					sw.WriteLine(nowTime + " " + msg);
					// Flushing after each line puts it in the file right away.
					sw.Flush();
				}
			}
		}

		private static Mutex _mut = new Mutex();

		private static Logger _instance = null;

		public static Logger GetInstance()
		{
			// The outer test skips the mutex once the instance exists, and the inner test stops
			// two waiting threads from both creating it.
			if(_instance == null)
			{
				_mut.WaitOne();
				try{
					if(_instance == null)
					{
						_instance = new Logger();
						_instance.logMessage("Logger Initilized");
					}
				}
				finally{
					_mut.ReleaseMutex();
				}
			}
			return _instance;
		}

		private StreamWriter sw;

		private Logger()
		{
			sw = null;
			sw = new StreamWriter(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DeviceDataTransferDLL.log"), true);
		}
	}
}
