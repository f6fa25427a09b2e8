/*
 * Holds a persisted node identity record: a database ID, a row version, a lifecycle state, a Guid
 * and an IsFound flag. It can be built from a business value object or copied from another
 * instance, and identity comparisons use the ID alone.
 */
using System;
using System.Net.Mail;
using Common;
using LocksmithCore;
using NHibernate;

namespace DataObjects
{
    public class DBNodeIdenity:BaseDataObjects
    {
        #region constructors

        public DBNodeIdenity()
        {
        }

        /// <summary>
        /// ID stays Guid.Empty and only the Guid is set; IsFound starts false.
        /// </summary>
        public DBNodeIdenity(Guid guidIn)
        {
            guid = guidIn;
            isFound = false;
        }
        public DBNodeIdenity(Guid guidIn, bool found)
        {
            guid = guidIn;
            isFound = found;
        }

        public DBNodeIdenity(BusinessObjects.DBNodeIdenityVO o)
        {
            CopyFromVO(o, true);
        }

        public DBNodeIdenity(DBNodeIdenity o)
        {
            CopyFrom(o, true);
        }

        /// <summary>
        /// With copyVersionFlag false this object's DBVersion is kept, so copying onto a freshly
        /// loaded row does not overwrite the version read from the database.
        /// </summary>
        public virtual void CopyFrom(DBNodeIdenity o, bool copyVersionFlag)
        {
            id = o.ID;
            if (copyVersionFlag)
            {
                dbVersion = o.DBVersion;
            }
            state = o.State;
            guid = o.Guid;
            isFound = o.IsFound;
        }

        public virtual void CopyFromVO(BusinessObjects.DBNodeIdenityVO o, bool copyVersionFlag)
        {
            id = o.ID;
            if (copyVersionFlag)
            {
                dbVersion = o.DBVersion;
            }
            state = o.State;
            guid = o.Guid;
            isFound = o.IsFound;
        }

        #endregion constructors

        #region methods

        /// <summary>
        /// Equality and the hash use ID only, so two new objects, both still Guid.Empty, compare
        /// equal. A subclass instance never equals a base instance, because the runtime types must
        /// match.
        /// </summary>
        public override bool Equals(object o)
        {
            if (o == null || GetType() != o.GetType())
            {
                return false;
            }
            if (!(ID.Equals(((DBNodeIdenity)o).ID)))
            {
                return false;
            }
            return true;
        }

        public override int GetHashCode()
        {
            return ID.GetHashCode();
        }

        #endregion methods

        #region properties

        /// <summary>
        /// Members are virtual so NHibernate can create lazy-loading proxies of this class.
        /// </summary>
        public virtual Guid ID
        {
            get { return id; }
            set { id = value; }
        }

        public virtual long DBVersion
        {
            get { return dbVersion; }
            set { dbVersion = value; }
        }

        public virtual State State
        {
            get { return state; }
            set { state = value; }
        }

        public virtual bool IsFound
        {
            get{ return isFound;}
            set{ isFound = value;}
        }

        public virtual Guid Guid
        {
            get { return guid; }
            set { guid = value; }
        }

        #endregion properties

        private long dbVersion;
        private Guid id = Guid.Empty;
        /// <summary>
        /// New objects start as Active.
        /// </summary>
        private State state = State.Active;
        private Guid guid = Guid.Empty;
        private bool isFound;
    }
}
