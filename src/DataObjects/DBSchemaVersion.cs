/*
 * Holds the one row of the schema-version table and reads or writes it in two ways. The static
 * methods open their own SqlConnection from a connection string and run plain SQL against the
 * table under the given owner. The instance Save goes through the BaseDataObjects persistence path
 * instead. Reads take the first row and throw ExceptionDatabaseObjectNotFound when the table is
 * empty. Writes report success only when exactly one row is affected. After a stale-data error,
 * Save reloads the stored row and reapplies only the caller's schema version.
 */
using System;
using System.Diagnostics;
using System.Data.SqlClient;
using System.Data;
using NHibernate;
using Common;
using LocksmithCore;
using log4net;
using NHibernate.Criterion;

namespace DataObjects
{
	public class DBSchemaVersion : BaseDataObjects
	{
		#region Database fields

		private System.Guid id;
		private long dbVersion;
		/// <summary>
		/// Zero means no version has been recorded; IsVersionSet relies on this, and the
		/// parameterless constructor leaves it at zero.
		/// </summary>
		private int schemaVersion;
		#endregion

		public DBSchemaVersion ()
		{
		}

		public DBSchemaVersion (DBSchemaVersion o)
		{
			// Both flags are true, so the new object takes id, dbVersion and schemaVersion from
			// the source.
			CopyFrom (o, true, true);
		}

		public DBSchemaVersion (int versionIn)
		{
			// Only the schema version is set; id stays Guid.Empty and dbVersion 0 until assigned.
			this.schemaVersion = versionIn;
		}

		public DBSchemaVersion (Guid idIn, long dbVersionIn, int schemaVersionIn)
		{
			this.id = idIn;
			this.dbVersion = dbVersionIn;
			this.schemaVersion = schemaVersionIn;
		}


		/// <summary>
		/// Get the DBSchemaVersion row from the database.
		/// </summary>
		public static DBSchemaVersion GetDBSchemaVersion (String connectionString, string dbOwner)
		{
			// The columns are selected in the order the reader indexes them below: 0 as Guid, 1 as
			// Int64, 2 as Int32.
			String sql = "Select Id, dbVersion, schemaVersion from " + dbOwner + ".DBSchemaVersionTable";

			using (SqlConnection connection = new SqlConnection (connectionString)) {
				using (SqlCommand command = new SqlCommand (sql, connection)) {
					try {
						connection.Open ();

						using (SqlDataReader dataReader = command.ExecuteReader ()) {
							while (dataReader.Read ()) {
								// Returns on the first row and ignores any further rows, so the
								// table is treated as holding a single record.
								return new DBSchemaVersion (dataReader.GetGuid (0), dataReader.GetInt64 (1), dataReader.GetInt32 (2));
							}
						}
							
						// Reached only when the reader had no rows; the catch below rethrows it,
						// so callers see this exception type.
						throw new ExceptionDatabaseObjectNotFound ("DB Schema Version record not found");
						
					} catch (Exception e) {
						throw e;
					} finally {
						// Runs on both the return and the throw paths; the using blocks also
						// dispose the connection afterwards.
						if (connection.State != System.Data.ConnectionState.Closed) {
							connection.Close ();
						}
					}
				}
			}
		}

		/// <summary>
		/// Get the DBSchemaVersion Primary key.
		/// </summary>
		public static Guid GetDBSchemaVersionID (String connectionString, string dbOwner)
		{
			String sql = "Select Id, dbVersion, schemaVersion from " + dbOwner + ".DBSchemaVersionTable";

			using (SqlConnection connection = new SqlConnection (connectionString)) {
				using (SqlCommand command = new SqlCommand (sql, connection)) {
					try {
						connection.Open ();

						using (SqlDataReader dataReader = command.ExecuteReader ()) {
							while (dataReader.Read ()) {
								// Same query as GetDBSchemaVersion, but only the Id of the first
								// row is returned.
								return dataReader.GetGuid (0);
							}
						}

						throw new ExceptionDatabaseObjectNotFound ("DB Schema Version record not found");

					} catch (Exception e) {
						throw e;
					} finally {
						if (connection.State != System.Data.ConnectionState.Closed) {
							connection.Close ();
						}
					}
				}
			}
		}

		public static bool SetInitialDBSchemaVersion (String connectionString, string dbOwner, int versionNumber, Guid id)
		{
			// dbVersion is written as the literal 1, so a freshly inserted row starts at 1
			// whatever version the caller holds.
			String sql = "Insert into " + dbOwner + ".DBSchemaVersionTable ( ID, dbVersion, schemaVersion ) values ( @id, 1, @schemaVersion )";

			int numberRowsUpdated = 0;
			bool success = true;
			using (SqlConnection connection = new SqlConnection (connectionString)) {
				using (SqlCommand command = new SqlCommand (sql, connection)) {
					command.Parameters.AddWithValue ("@id", id);
					command.Parameters.AddWithValue ("@schemaVersion", versionNumber);
					try {
						connection.Open ();
						numberRowsUpdated = command.ExecuteNonQuery ();

						// ExecuteNonQuery returns the affected row count; anything other than 1
						// becomes a false return rather than an exception, while database errors
						// still propagate.
						if (numberRowsUpdated != 1) {
							success = false;
						}


						return success;
					} catch (Exception e) {
						throw e;
					} finally {
						if (connection.State != System.Data.ConnectionState.Closed) {
							connection.Close ();
						}
					}
				}
			}
		}


		public static bool UpdateDBSchemaVersion (String connectionString, string dbOwner, int versionNumber, Guid id)
		{
			// Only schemaVersion changes; dbVersion is left as stored.
			String sql = "Update " + dbOwner + ".DBSchemaVersionTable Set schemaVersion = @schemaVersion where id = @id";

			int numberRowsUpdated = 0;
			bool success = true;
			using (SqlConnection connection = new SqlConnection (connectionString)) {
				using (SqlCommand command = new SqlCommand (sql, connection)) {
					command.Parameters.AddWithValue ("@schemaVersion", versionNumber);
					command.Parameters.AddWithValue ("@id", id);
					try {
						connection.Open ();
						numberRowsUpdated = command.ExecuteNonQuery ();

						// Zero rows, for example when no row has this id, also yields false.
						if (numberRowsUpdated != 1) {
							success = false;
						}


						return success;
					} catch (Exception e) {
						throw e;
					} finally {
						if (connection.State != System.Data.ConnectionState.Closed) {
							connection.Close ();
						}
					}
				}
			}
		}

		/**
		 * Copy the all the values from another DBSchemaVersion object in to this DBSchemaVersion.
		 */
		public virtual void CopyFrom (DBSchemaVersion o, bool copyVersionFlag, bool copyIDFlag)
		{
			// The flags let the stale-data retry in Save keep the reloaded row's id and dbVersion
			// while taking the caller's schemaVersion, which is always copied.
			if (copyIDFlag) {
				this.id = o.ID;
			}
			if (copyVersionFlag) {
				this.dbVersion = o.DBVersion;
			}
			this.schemaVersion = o.SchemaVersion;
		}

		public bool IsVersionSet ()
		{
			return (schemaVersion != 0);
		}

		public override int GetHashCode ()
		{
			// Hashing uses ID alone, so objects with the same id hash alike even when their
			// versions differ.
			return ID.GetHashCode ();
		}

		/// <summary>
		/// Requires the exact same runtime type and the same ID; two unsaved objects both holding
		/// Guid.Empty compare equal.
		/// </summary>
		public override bool Equals (System.Object o)
		{
			if (o == null || this.GetType () != o.GetType ()) {
				return false;
			}

			if (!this.ID.Equals (((DBSchemaVersion)o).ID)) {
				return false;
			}

			return true;
		}

		public override void Save ()
		{
			
			LocksmithLog.ServiceLogger.Debug ("DBSchemaVersion save: " + SchemaVersion);
			// Starts the retry counter at 0.
			Save (this, 0);

		}

		public virtual object Save (DBSchemaVersion o, int cnt)
		{
			
			try {
				base.Save (o);

				if (cnt > 0) {
					String s = "*** Successful recovered from Database Stale Data error - saving DBSchemaVersion: " + o.SchemaVersion;
					LocksmithLog.ServiceLogger.Debug (s);
				}

				return o;
			} catch (ExceptionDatabaseConnection) {
				throw;
			} catch (ExceptionDatabaseFull) {
				throw;
			} catch (ExceptionDatabaseStaleData e) {
				// The data table has been updated since we tried to save our changes.
				// Log a warning.  Get the updated data and save our changes.
				o.DB = new DBSession ();
				// cnt counts retries already made: calls with 0 and 1 retry, a call with 2 gives
				// up, so one Save makes at most three attempts.
				if (cnt < (2)) {
					String s = "Warning - Database Stale Data error saving DBSchemaVersion object :" + o.ID.ToString () + ": to database (Retry# " + cnt.ToString () + ") Reason: " + e.Message;
					LocksmithLog.ServiceLogger.Warn (s);

					// Reloads the stored row, copies only the schema version onto it, and saves
					// and returns that reloaded object instead of the caller's.
					DBSchemaVersion dbl = (DBSchemaVersion)Get (o.ID, typeof(DBSchemaVersion));
					dbl.CopyFrom (o, false, false);
					return Save (dbl, cnt = cnt + 1);
				} else {

					String s = "Error saving DBSchemaVersion object :" + o.ID.ToString () + ": to database - Exception Database Stale Data.  Reason: " + e.Message;
					LocksmithLog.ServiceLogger.Error (s);
					// The error also goes to the Windows event log before the stale-data exception
					// is rethrown.
					EventLog.WriteEntry ("IXVEVO JetAdvantage Security Manager", s, EventLogEntryType.Error);
					throw;
				}
			}
		}

		#region Public Properties
		public virtual System.Guid ID {
			get { return id; }
			set { id = value; }
		}

		public virtual long DBVersion {
			get { return dbVersion; }
			set { dbVersion = value; }
		}

		public virtual int SchemaVersion {
			get { return schemaVersion; }
			set { schemaVersion = value; }
		}
		#endregion
	}
}
