using System;
using BusinessObjects;
using Common;
using NHibernate;
using NHibernate.Collection;
using LocksmithCore;

namespace DataObjects
{
	/// <summary>
	/// Persisted value for one item. Equals and GetHashCode use only the ID, so two instances with
	/// the same ID are equal even when their label values differ.
	/// </summary>
	public class AssessmentValue : BaseDataObjects
	{

        private System.Guid id = Guid.Empty;
        // This is used to verify that data being updated is not stale
        private Int64 dbVersion;

        /// <summary>
        /// New instances start in Create. The stale-data retry skips the save when the stored copy
        /// is in Delete or Deleted.
        /// </summary>
        private State state = State.Create;

        private ItemId itemId = new ItemId();
        /// <summary>
        /// Starts with unknown contents and type, so LabelValueXML has something to serialize even
        /// on a bare instance.
        /// </summary>
        private LabelValue labelValue = new LabelValue(ValueContentsType.unknown, ValueTypeType.unknown);

        public AssessmentValue()
        {
            
        }

        public AssessmentValue(ItemId itemId, LabelValue value)
        {
            this.itemId = itemId;
            labelValue = value;
        }

        public AssessmentValue(AssessmentValue o)
        {
            // Copies the version too, so the copy saves over the same row under the same version
            // check.
            CopyFrom(o, true);
        }

        /// <summary>
        /// With copyVersionFlag false this object keeps its own DBVersion. The stale-data retry
        /// relies on that: a freshly read copy keeps the current database version and takes every
        /// other field from o.
        /// </summary>
        public virtual void CopyFrom(AssessmentValue o, bool copyVersionFlag)
        {
             ID = o.id;
             if (copyVersionFlag)
             {
                 DBVersion = o.dbVersion;
             }
             State = o.state;
             ItemId = o.ItemId;
             LabelValue = o.labelValue;
        }

        public override int GetHashCode()
        {
            // The hash follows the ID, so changing the ID of an instance already in a hash-based
            // collection loses it there.
            return id.GetHashCode();
        }

        public override bool Equals(object o)
        {
            if (o == null || GetType() != o.GetType())
            {
                return false;
            }

            if (!id.Equals(((AssessmentValue)o).ID))
            {
                return false;
            }
            
            return true;
        }

        public override void Save()
        {
            // The retry count starts at 0.
            Save(this, 0);
        }

        /// <summary> Used to Save the Object.
        /// This will handle any instances of the database having Stale Data during a save.
        /// Typically this happens due to another client deleting the entry between reads/writes.
        /// </summary>
        public virtual void Save(AssessmentValue o, int cnt)
        {
            try
            {
                // Saves through this instance's session, whatever o is. On any error other than
                // connection or database-full, base.Save has already closed and cleared that
                // session before rethrowing.
                base.Save(o);

                if (cnt > 0)
                {
                    string err = "*** Successful recovered from Database Stale Data error - saving AssessmentValue: " + o.ID.ToString();
                    LocksmithLog.ServiceLogger.Debug(err);
                }
            }
            catch (ExceptionDatabaseConnection)
            {
                throw;
            }
            catch (ExceptionDatabaseFull)
            {
                throw;
            }
            catch (ExceptionDatabaseStaleData e)
            {
                // The active db session is stale so reset and attempt to recover
                o.DB = new DBSession();

                // Calls with cnt 0 and 1 retry, so there are at most three attempts in total. A
                // stale failure on the third attempt is logged and rethrown.
                if (cnt < 2)
                {
                    string err1 = "Warning - Database Stale Data error saving AssessmentValue object :" + o.ID.ToString() + ": to database (Retry# " + cnt + ") Reason: " + e.Message;
                    LocksmithLog.ServiceLogger.Warn(err1);
                    AssessmentValue a;

                    // Get opens and closes its own session. A missing row means the object was
                    // deleted elsewhere, so the save is dropped without error.
                    try
                    {
                        // Read a fresh copy from the database
                        a = (AssessmentValue)AssessmentValue.Get(o.ID, typeof(AssessmentValue));
                    }
                    catch (ExceptionNotFound)
                    {
                        //this is fine - We may have deleted this object so just don't save and move on.
                        return;
                    }

                    //we need to check the object state if this has been deleted then skip the save
                    if (a.State != State.Delete && a.State != State.Deleted)
                    {
                        //this will overwite all data in the database so only call when it stales!!
                        a.CopyFrom(o, false);
                        // The fresh copy a carries the current DBVersion. ++cnt counts this retry
                        // toward the limit.
                        Save(a, ++cnt);

                    }
                    else
                    {
                        // Nothing is saved and no exception is raised when the stored copy is
                        // marked deleted.
                        LocksmithLog.ServiceLogger.Warn("*** Trying to save a AssessmentValue that was deleted by someone else skipping save: " + o.ItemId);
                    }

                }
                else
                {
                    //We've tried to save a bunch of times so give up - this is a catch all to prevent saving in loop.
                    string err = "Error saving AssessmentValue object :" + o.ID.ToString() + ": to database - Exception Database Stale Data.  Reason: " + e.Message;
                    LocksmithLog.ServiceLogger.Error(err);

                    // Log to the Event log to insure that we have at least one record of this event!
                    System.Diagnostics.EventLog.WriteEntry("IXVEVO JetAdvantage Security Manager", err, System.Diagnostics.EventLogEntryType.Error);
                    // The original stale-data exception reaches the caller only after both log
                    // entries.
                    throw;
                }

            }
        }

        ///<summary>Gets or sets the ID</summary>
        public virtual System.Guid ID
        {
            get { return id; }
            set { id = value; }
        }


        /// <summary>Gets or sets the DBVersion</summary>
        public virtual Int64 DBVersion
        {
            get { return dbVersion; }
            set { dbVersion = value; }
        }

        /// <summary>Gets or sets the State</summary>
        public virtual State State
        {
            get { return state; }
            set { state = value; }
        }

        /// <summary>Gets or sets the ItemId</summary>
        public virtual ItemId ItemId
        {
            get { return itemId; }
            set { itemId = value; }
        }


        /// <summary>Gets or sets the LabelValue</summary>
        public virtual LabelValue LabelValue
        {
            get { return labelValue; }
            set { labelValue = value; }
        }

        /// <summary>
        /// This is the stored form of LabelValue. The getter builds XML, rejects anything over
        /// 1,000,000 characters by throwing, and then encrypts with the static pass phrase and
        /// salt. The setter decrypts, parses and replaces the field.
        /// </summary>
        public virtual String LabelValueXML
        {
            get 
            {
                String inData = Common.CommonObjectParser.CreateLabelValueXmlString(labelValue);
                // The limit applies to the plain XML before encryption, so the stored text can be
                // longer.
                inData = base.TruncateStringForPassWord(1000000, inData, true, "AssessmentValue - LabelValue");
                return Encrypt(inData, DataKeys.StaticPassPhrase, DataKeys.StaticSaltValue, "AssessmentValue - LabelValueXML", true);
            }
            set 
            {
                labelValue = Common.CommonObjectParser.ParseLabelValue( Decrypt(value, DataKeys.StaticPassPhrase, DataKeys.StaticSaltValue, "AssessmentValue - LabelValueXML", true) );
            }
        }

        
		}
}
