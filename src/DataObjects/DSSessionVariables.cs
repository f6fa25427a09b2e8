/*
 * Keeps one process-wide NHibernate session factory built from the application's NHibernate
 * configuration. It is created lazily, under a lock, on the first access to Instance. A failed
 * build is retried once after a ten-second pause. If that also fails, the error is logged and
 * mapped by message text to ExceptionDatabaseFull or ExceptionDatabaseConnection. instance is then
 * cleared so the next access tries again.
 */
using System;
using System.Threading;
using System.Diagnostics;
using log4net;
using NHibernate;
using NHibernate.Criterion;
using NHibernate.Cfg;
using Common;
using LocksmithCore;

namespace DataObjects
{
	public class DSSessionVariables
	{
		/// <summary>
		/// Milliseconds, so the retry waits 10 seconds.
		/// </summary>
		private const int WAIT_TIME_DB_INIT_AFTER_REBOOT = 10000;

		private static volatile DSSessionVariables instance;
		private static object syncRoot = new Object ();

		/// <summary>
		/// An ISessionFactory is an immutable, thread-safe object, intended to be shared by all application threads.
		/// </summary>
		private static ISessionFactory SESSION_FACTORY; 	//static across all threads of this process.  

		private static Configuration cfg;

		private DSSessionVariables ()
		{
		}

		public static DSSessionVariables Instance {
			get {

				// Every read of Instance takes this lock, not only the first one.
				lock (syncRoot) {

					if (instance == null) {
						
						LocksmithLog.ServiceLogger.Debug ("Setup DSSessionVariables() - hibernate session");
						try {

							// instance is assigned before the factory is built, which is why each
							// final failure branch below sets it back to null rather than leaving
							// an instance with no factory.
							instance = new DSSessionVariables ();


							cfg = new Configuration ();
							SESSION_FACTORY = cfg.Configure ().BuildSessionFactory ();

							LocksmithLog.ServiceLogger.Info ("Successfully started DSSessionVariables() - hibernate session");

						} catch (Exception e) {

							LocksmithLog.ServiceLogger.Warn ("DBSession() - error setting hibernate session - waiting and then retry: " + e.Message);
							try {
								//Wait for the Probe schema to be initialized
								Thread.Sleep (WAIT_TIME_DB_INIT_AFTER_REBOOT);

								cfg = new Configuration ();
								SESSION_FACTORY = cfg.Configure ().BuildSessionFactory ();

								LocksmithLog.DataLogger.Debug ("DBSession() - successfull after retry hibernate session setup");
								
							} catch (Exception e2) {
								
								// Runs the DataConstants app-config initialization before the
								// error is reported; the object is not used afterwards here.
								DataConstants o = new DataConstants (); //self initializes
								o.InitializeFromAppConfig ();

								String s = "DB initialization/rebuild error.  Reason: " + e2.Message;
								LocksmithLog.ServiceLogger.Error (s);
								EventLog.WriteEntry ("IXVEVO JetAdvantage Security Manager", s, EventLogEntryType.Error);

								if (e2.InnerException != null) {
									String s2 = "DB initialization/rebuild error.  Inner Exception: " + e2.InnerException.Message;

									EventLog.WriteEntry ("IXVEVO JetAdvantage Security Manager", s2, EventLogEntryType.Error);
								}
								String detailError = e2.Message.ToString ();
								// Classifies the error by substrings of its message; any other
								// text falls through to a plain rethrow.
								if ( detailError.Contains ("Could not allocate space") ||
								     detailError.Contains ("filegroup is full") ||
								     detailError.Contains ("insufficient disk space")) {
									LocksmithLog.ServiceLogger.Error ("DB Full error: " + e2.Message);
									instance = null;
									throw new ExceptionDatabaseFull (e2.Message, e2);
								} else if (detailError.Contains ("error occurred while establishing a connection") ||
								     
									detailError.Contains ("Cannot open database")) {
									LocksmithLog.ServiceLogger.Error ("DB connection error: " + e2.Message);
									instance = null;
									throw new ExceptionDatabaseConnection ("DB connection error: " + e2.Message, e2); 

								} else {
									//don't know the problem nothing can be done here to fix it.
									instance = null;
									throw;
								}
							}
						}
					}
					return instance;
				}
			}
		}

		public void ResetInstance ()
		{
			LocksmithLog.ServiceLogger.Debug ("DSSessionVariables() - ResetInstance to null");
			// Clears only the singleton reference; the static factory and configuration stay until
			// the next Instance access rebuilds them.
			instance = null;
		}

		public ISessionFactory SessionFactory {
			// The backing field is static, so setting this through any instance replaces the
			// factory for the whole process.
			get { return SESSION_FACTORY; }
			set { SESSION_FACTORY = value; }
		}

		public Configuration CFG {
			get { return cfg; }
			set { cfg = value; }
		}
	}
}
