/*
 * SortFilter is a stored sort entry that names a table and field and an ascending or descending
 * order, saved through BaseDataObjects. It can be built empty, from a field name and a boolean
 * order flag, copied from another SortFilter or filled from a SortFilterVO. In every case the
 * field name passes through an 80-character truncating setter. Save() handles stale data by
 * reloading the stored row, reapplying this object's values without its version and saving again,
 * at most twice, before logging and rethrowing.
 */
using System;
using Common;
using LocksmithCore;

namespace DataObjects
{
    /// <summary>
    /// SortFilter
    /// </summary>
    /// <remarks>
    /// This object is used for the sort for each report.
    /// </remarks>
    public class SortFilter : BaseDataObjects
    {
        /// <summary>
        /// Starts as Guid.Empty, and Equals compares only this, so all new unsaved filters are
        /// equal to one another.
        /// </summary>
        private System.Guid id = System.Guid.Empty;
        private long dbVersion;

        #region Properties

        //Defaults for Member variables
        private State state = State.New;

        private string tableAndFieldName;
        /// <summary>
        /// Defaults to ascending, which the parameterless constructor keeps unless Type is set
        /// later.
        /// </summary>
        private LSSortOrder type = LSSortOrder.Ascending;


        //Public Properties
        public virtual System.Guid ID
        {
            get
            {
                return id;
            }
            set
            {
                this.id = value;
            }
        }

        public virtual long DBVersion
        {
            get
            {
                return dbVersion;
            }
            set
            {
                dbVersion = value;
            }
        }

        public virtual State State
        {
            get
            {
                return state;
            }
            set
            {
                state = value;
            }
        }

        public virtual string TableAndFieldName
        {
            get
            {
                return tableAndFieldName;
            }
            set
            {
                // Truncates to 80 through TruncateString, so a long table-and-field string set
                // here or by any constructor or copy may be cut.
                tableAndFieldName = TruncateString(80, value, true, "SortFilter - TableAndFieldName");
            }
        }
        
        public virtual LSSortOrder Type
        {
            get
            {
                return type;
            }
            set
            {
                this.type = value;
            }
        }

        #endregion Properties        

        public SortFilter()
        {

        }

        /// <summary>
        /// Copy Constructor for SortFilter
        /// </summary>
        /// <param name="o"></param> 
        public SortFilter(SortFilter o)
        {
            CopyFrom(o, true);
        }

        public virtual void CopyFrom(SortFilter o, bool copyVersionFlag)
        {
            this.id = o.ID;
            // False keeps this object's DBVersion, which the stale-data retry needs in order to
            // save against the freshly loaded version.
            if (copyVersionFlag)
            {
                this.dbVersion = o.DBVersion;
            }
            this.State = o.State;
            this.TableAndFieldName = o.TableAndFieldName;
            // Reads o's field directly rather than its virtual property; the two give the same
            // value unless a subclass overrides Type.
            this.Type = o.type;
        }

        /// <summary>
        /// Copy Constructor for Sort Filter
        /// </summary>
        public SortFilter(BusinessObjects.SortFilterVO o)
        {
            // Copies the VO inline, always including DBVersion, with the field name again passing
            // through truncation.
            this.id = o.ID;
            this.dbVersion = o.DBVersion;
            this.State = o.State;
            this.TableAndFieldName = o.TableAndFieldName;
            this.Type = o.Type;
        }

        /// <summary>
        /// This constructor can be used to set the data for a SortFilter.
        /// </summary>
        /// <param name="tableAndfieldName_in"></param>
        /// <param name="assessingOrder"></param>
        public SortFilter(string tableAndfieldName_in, bool assessingOrder)
        {
            // ID stays Guid.Empty here, so a filter built this way equals any other unsaved filter
            // until an ID is assigned.
            this.TableAndFieldName = tableAndfieldName_in;

            // Example: SortFilter(name, true) sorts ascending and SortFilter(name, false) sorts
            // descending.
            if (assessingOrder)
            {
                this.Type = LSSortOrder.Ascending;
            }
            else
            {
                this.Type = LSSortOrder.Descending;
            }
        }

        public override bool Equals(object o)
        {

            // Requires the exact runtime type, so a subclass never equals a SortFilter with the
            // same ID.
            if ((o == null) || (this.GetType() != o.GetType()))
            {
                return false;
            }

            SortFilter sortFilter = (SortFilter)o;

            if (!this.ID.Equals(sortFilter.ID))
            {
                return false;
            }

            return true;
        }


        public override int GetHashCode()
        {
            int result = this.ID.GetHashCode();
            return result;
        }

        override public void Save()
        {
            Save(this, 0);
        }

        /// <summary>
        /// cnt counts retries so far and starts at 0; stale errors at cnt 0 and 1 each lead to a
        /// retry, and a third at cnt 2 is rethrown.
        /// </summary>
        public virtual void Save(SortFilter o, int cnt)
        {
            try
            {
                base.Save(o);
                if (cnt > 0)
                {
                    string message = "*** Successful recovered from Database Stale Data error - saving SortFilter: " + o.ID.ToString();
                    LocksmithLog.ServiceLogger.Debug(message);
                }
            }
            catch (ExceptionDatabaseConnection)
            {
                // because this is a System.Exception, we don't want to catch it.
                throw;
            }
            catch (ExceptionDatabaseFull)
            {
                // because this is a System.Exception, we don't want to catch it.
                throw;
            }
            catch (ExceptionDatabaseStaleData e)
            {
                // A new session is attached before the reload and retry, so the session that
                // failed is not reused.
                o.DB = new DBSession();
                if (cnt < 2)
                {
                    string message = "Warning - Database Stale Data error saving SortFilter object :" + o.ID.ToString() + ": to database (Retry# " + cnt + ") Reason: " + e.Message;
                    LocksmithLog.ServiceLogger.Warn(message);
                    // Fetches the current stored row so the retry carries the latest DBVersion; it
                    // is this reloaded object that gets saved.
                    SortFilter db = (SortFilter)BaseDataObjects.Get(o.ID, typeof(SortFilter));
                    //if object was already deleted, don't save
                    if (db.State == Common.State.Deleted || db.State == Common.State.Delete)
                    {
                        // Leave as is
                    }
                    else
                    {
                        // Copies o's values without its version, so the reloaded row keeps the
                        // version the database now expects.
                        db.CopyFrom(o, false);
                        this.Save(db, ++cnt);
                    }
                }
                else
                {
                    string message = "Error saving SortFilter object :" + o.ID.ToString() + ": to database - Exception Database Stale Data.  Reason: " + e.Message;
                    LocksmithLog.ServiceLogger.Error(message);
                    // After the third failed attempt the message goes to both the service log and
                    // the Windows event log under the Device Guard Console source, and then the
                    // original exception is rethrown.
                    System.Diagnostics.EventLog.WriteEntry("Device Guard Console", message, System.Diagnostics.EventLogEntryType.Error);
                    throw;
                }
            }
        }


    }

}
