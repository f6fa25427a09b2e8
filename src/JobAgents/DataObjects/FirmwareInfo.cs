/*
 * Holds the stored records for firmware images, permissions, permission sets, scheduled reports
 * and tokens, each derived from BaseDataObjects and written through its base Save. Each class
 * follows one pattern: defaulted fields behind properties, copy methods that clone from another
 * instance or a value object, equality on ID alone, and a Save that retries on stale-data errors.
 * The single-object Saves retry by reloading the stored row by ID, laying the in-memory values
 * over it and saving again, with at most three attempts in all. Connection and database-full
 * errors are passed on without retry. FirmwareInfo also turns its text date code into a DateTime,
 * and it ranks two images first by date code and then by version string, which subclasses can
 * override.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

#region Using Directives
//--------------------------------------------------------------
using System.Diagnostics;
using Common;
using LocksmithCore;
using BusinessObjects;

#endregion

namespace DataObjects
{
    /// <summary>
    /// Base for firmware image records. Derived types supply the image type through the protected
    /// constructor and can override CompareVersions, while saving, copying and date handling live
    /// here.
    /// </summary>
    public abstract class FirmwareInfo : BaseDataObjects
    {
        #region GETTER SETTERS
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

        public virtual string Name
        {
            get { return name; }
            set { name = value; }
        }

        public virtual string Location
        {
            get { return location; }
            set { location = value; }
        }

        public virtual long Size
        {
            get { return size; }
            set { size = value; }
        }

        public virtual string Version
        {
            get { return version; }
            set { version = value; }
        }

        public virtual string DateCode
        {
            get { return dateCode; }
            set { dateCode = value; }
        }

        /// <summary>
        /// Converts the stored text date code to a DateTime and falls back to 1 Jan 1900 when the
        /// code cannot be read, so callers get a date rather than a parsing exception.
        /// </summary>
        public virtual DateTime DateCodeasDate
        {
            get
            {
                //Importing the date code from the input source
                //Date code will be of the format yyyyMMdd. Example: 20161108
                DateTime dateCode = new DateTime(1900, 1, 1);
                // 1900-01-01 is the value used for an unreadable code. CompareVersions skips its
                // date step when the test date equals it.
                int yy = 1900;
                int mm = 1;
                int dd = 1;
                try
                {
                    string vDateCode = this.DateCode;
                    try
                    {
                        // The exact formats are tried in order with en-US rules, and surrounding
                        // whitespace is allowed. "20161108" and "11/08/16" both give 8 Nov 2016,
                        // and "2016/11/08" matches the second pattern.
                        string[] formats = { "yyyyMMdd", "yyyy/MM/dd", "MM/dd/yy", "M/dd/yy" };
                        dateCode = DateTime.ParseExact(vDateCode, formats, new CultureInfo("en-US", false), DateTimeStyles.AllowWhiteSpaces);
                    }
                    catch (FormatException)
                    {
                        // Only a FormatException reaches this fallback, which parses with the
                        // current culture's rules; if that also fails, the 1900 date is used. A
                        // null DateCode makes ParseExact throw ArgumentNullException instead,
                        // which the outer handler catches.
                        if (!DateTime.TryParse(vDateCode, out dateCode))
                        {
                            dateCode = new DateTime(yy, mm, dd);
                        }
                    }

                }
                catch (Exception e)
                {
                    // Any other exception also yields the 1900 date and is logged as an error
                    // rather than passed on.
                    dateCode = new DateTime(yy, mm, dd);
                    Common.LocksmithLog.ServiceLogger.Error("Firmware Info DateCodeasDate : Date Code Parse Error :" + e.Message);
                }
                return dateCode;
            }

        }

        public virtual string SupportedModels
        {
            get { return supportedModels; }
            set { supportedModels = value; }
        }

        public virtual FirmwareType ImageType
        {
            get { return imageType; }
            set { imageType = value; }
        }

        public virtual string SupportedLanguages
        {
            get { return supportedLanguages; }
            set { supportedLanguages = value; }
        }

        public string Compatibility { get => compatibility; set => compatibility = value; }
        public string Description { get => description; set => description = value; }
        public bool Downloaded { get => downloaded; set => downloaded = value; }
        #endregion

        #region MEMBER VARIABLES
        private Guid id = Guid.Empty;
        private string name = string.Empty;
        private string location = string.Empty;
        private string version = string.Empty;
        private string dateCode = string.Empty;
        private string supportedModels = string.Empty;
        private FirmwareType imageType;
        private long dbVersion;

        private long size;

        private bool downloaded;

        /// <summary>
        /// Unlike the other text fields, these three have no initializer, so an object made with
        /// the parameterless constructor has them null until they are set; the protected
        /// constructor sets them to empty strings.
        /// </summary>
        private string compatibility;
        private string description;
        private string supportedLanguages;

        #endregion

        #region CONSTRUCTORS

        public FirmwareInfo() { }

        /// <summary>
        /// Sets the core identity of a new image: the firmware ID goes into Name, while ID and
        /// DBVersion stay at their defaults until assigned.
        /// </summary>
        protected FirmwareInfo(FirmwareType imageType, string firmwareID, string version, DateTime dateCode, string supportedModels)
        {
            this.imageType = imageType;
            this.Name = firmwareID;
            this.version = version;
            // Stores the date as yyyyMMdd text, so 8 Nov 2016 becomes "20161108", which is the
            // first pattern DateCodeasDate accepts.
            this.dateCode = dateCode.ToString("yyyyMMdd");
            this.supportedModels = supportedModels;
            InitializeOptionalFields();
        }

        /// <summary>
        /// Duplicates every stored field, including ID and DBVersion, so the copy carries the same
        /// identity and version as the source.
        /// </summary>
        public FirmwareInfo(FirmwareInfo o)
        {
            CopyFrom(o);
        }

        #endregion

        #region IMPLEMENTATION

        #region Persistence Methods

        /// <summary>
        /// Saves this object through the single-object retry path with the attempt counter at 0.
        /// </summary>
        public override void Save()
        {
            Save(this, 0);
        }
        /// <summary>
        /// Passes the list and batchSize on to the retrying list save, starting the counter at 0.
        /// </summary>
        public override void Save(List<object> oList, int batchSize)
        {
            Save(oList, batchSize, 0);
        }

        /// <summary>
        /// On a stale-data error this repeats the same call on the same list with cnt raised by
        /// one, so at most three attempts (cnt 0, 1, 2) are made before the error is logged and
        /// rethrown. Unlike the single-object path, the list is not reloaded and gets no new
        /// session between attempts.
        /// </summary>
        public virtual void Save(List<object> oList, int batchSize, int cnt)
        {

            try
            {
                base.Save(oList, batchSize);

                // A cnt above 0 means an earlier attempt hit stale data, so reaching this point is
                // logged as a recovery.
                if (cnt > 0)
                {
                    string trace = "*** Successful recovered from Database Stale Data error - saving FirmwareInfo: List ";
                    LocksmithLog.ServiceLogger.Debug(trace);
                }
            }
            catch (ExceptionDatabaseConnection)
            {
                // Connection and database-full errors are rethrown unchanged with no retry; only
                // stale-data errors are retried.
                throw;
            }
            catch (ExceptionDatabaseFull)
            {
                throw;
            }
            catch (ExceptionDatabaseStaleData ex)
            {
                // A cnt of 0 or 1 retries; at 2 the third failure is final.
                if (cnt < 2)
                {
                    string trace = "Warning - Database Stale Data error saving FirmwareInfo object List: to database (Retry# " + cnt + ") Reason: " + ex.Message;
                    LocksmithLog.ServiceLogger.Warn(trace);

                    Save(oList, batchSize, ++cnt);
                }
                else
                {
                    // With no retries left, the failure is written to the service log and to the
                    // Windows event log as an error, and then the original exception is rethrown.
                    string trace = "Error saving FirmwareInfo object List:: to database - Exception Database Stale Data.  Reason: " + ex.Message;
                    LocksmithLog.ServiceLogger.Error(trace);
                    EventLog.WriteEntry("IXVEVO JetAdvantage Security Manager", trace, EventLogEntryType.Error);
                    throw;
                }

            }

        }


        /// <summary>
        /// Saves one image. On stale data it reloads the stored row by ID, lays this object's
        /// values over it and saves the reloaded object, with up to three attempts in total.
        /// </summary>
        public virtual void Save(FirmwareInfo o, int cnt)
        {
            try
            {
                base.Save(o);

                if (cnt > 0)
                {
                    string trace = "*** Successful recovered from Database Stale Data error - saving FirmwareInfo: " + o.ID;
                    LocksmithLog.ServiceLogger.Debug(trace);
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
            catch (ExceptionDatabaseStaleData ex)
            {
                // Replaces the object's database session with a new one on every stale-data error,
                // before deciding whether to retry.
                o.DB = new DBSession();

                if (cnt < 2)
                {
                    string trace = "Warning - Database Stale Data error saving FirmwareInfo object :" + o.ID + ": to database (Retry# " + cnt + ") Reason: " + ex.Message;
                    LocksmithLog.ServiceLogger.Warn(trace);

                    // Reloads the current stored copy, whose DBVersion is the one the database now
                    // holds.
                    FirmwareInfo oNew = (FirmwareInfo)Get(o.ID, typeof(FirmwareInfo));

                    // Order matters: CopyFrom also copies DBVersion, so the fresh version is
                    // written into o first; otherwise copying o onto oNew would put the stale
                    // version back. Example: o holds version 4 and the stored row is at 5; o
                    // becomes 5, and then oNew receives all of o's fields with version 5.
                    o.DBVersion = oNew.DBVersion;
                    oNew.CopyFrom(o);

                    // The retry saves oNew, not o, with the counter raised by one.
                    Save(oNew, ++cnt); // Recursively let it try TWO MORE TIMES...              

                }
                else
                {
                    string trace = "Error saving FirmwareInfo object :" + o.ID + ": to database - Exception Database Stale Data.  Reason: " + ex.Message;
                    LocksmithLog.ServiceLogger.Error(trace);
                    EventLog.WriteEntry("IXVEVO JetAdvantage Security Manager", trace, EventLogEntryType.Error);
                    throw;
                }

            }

        }



        #endregion

        /// <summary>
        /// Compares this device image's version and date code with a test device image
        /// </summary>
        /// <param name="testVersion">The version to test</param>
        /// <param name="testDateCode">The date code to test</param>
        /// <returns>-1 if the test version is newer than this, returns 0 if the version and date codes match, and returns 1 if the test version is older than this</returns>
        public virtual int CompareVersions(string testVersion, DateTime testDateCode)
        {
            // Ranks this image against a test version and date. The date codes decide first, and
            // the version strings are compared only when the dates match or when the test date is
            // the 1900-01-01 value, which skips the date step. A negative result means the test
            // image is newer.
            DateTime dateCode = new DateTime(1900, 1, 1);
            int result = 0;


            // Only the date parts are compared, so time of day is ignored.
            if (testDateCode.Date != dateCode)
            {
                DateTime vDateCode = new DateTime(1900, 1, 1);

                try
                {
                    //Importing the date code from the input source
                    //Date code will be of the format yyyyMMdd. Example: 20161108
                    string[] formats = { "yyyyMMdd", "yyyy/MM/dd", "MM/dd/yy", "M/dd/yy" };
                    // Uses the same formats as DateCodeasDate, but without the outer catch or the
                    // 1900 fallback.
                    vDateCode = DateTime.ParseExact(this.DateCode, formats, new CultureInfo("en-US", false), DateTimeStyles.AllowWhiteSpaces);
                }
                catch (FormatException)
                {
                    // If both parses fail, TryParse leaves DateTime.MinValue, which is earlier
                    // than any real test date, so this image ranks as older (-1).
                    DateTime.TryParse(this.DateCode, out vDateCode);

                }


                // Example: this code "20161108" against a test date of 1 Dec 2016 gives -1,
                // meaning the test image is newer. Equal dates give 0 and fall through to the
                // version strings.
                result = vDateCode.Date.CompareTo(testDateCode.Date);
            }

            if (result == 0)
            {
                result = CompareVersionStrings(testVersion);
            }

            return result;
        }

        /// <summary>
        /// Compare the version of this firmware with the version of a test firmware
        /// </summary>
        /// <param name="testImage">The image to test</param>
        /// <returns>-1 if the test version is newer than this, returns 0 if the version codes match, and returns 1 if the test version is older than this</returns>
        public virtual int CompareVersions(FirmwareInfo testImage)
        {
            // A missing test image counts as older, so this image ranks as newer (1).
            if (testImage == null)
            {
                return 1;
            }
            // The test image's date goes through DateCodeasDate, so an unreadable code there
            // becomes the 1900 value and only the versions are compared.
            return CompareVersions(testImage.Version, testImage.DateCodeasDate);
        }
        #endregion

        #region HELPER METHODS

        /// <summary>
        /// Copies all thirteen stored fields, including ID and DBVersion. The copy constructor and
        /// the stale-data retry in Save both rely on it.
        /// </summary>
        private void CopyFrom(FirmwareInfo o)
        {
            this.id = o.ID;
            this.dbVersion = o.DBVersion;
            this.name = o.Name;
            this.location = o.Location;
            this.size = o.Size;
            this.version = o.Version;
            this.dateCode = o.DateCode;
            this.supportedModels = o.SupportedModels;
            this.imageType = o.ImageType;
            this.supportedLanguages = o.SupportedLanguages;
            this.compatibility = o.Compatibility;
            this.description = o.Description;
            this.downloaded = o.Downloaded;
        }
        /// <summary>
        /// Gives the three optional strings empty values, so newly built images do not carry nulls
        /// in them.
        /// </summary>
        private void InitializeOptionalFields()
        {
            compatibility = string.Empty;
            description = string.Empty;
            supportedLanguages = string.Empty;
        }

        /// <summary>
        /// Compares the version identifier of this image with a test version.
        /// </summary>
        /// <param name="testVersion">
        /// The version of the firmware image to compare.
        /// </param>
        /// <returns>
        /// -1 if this saved version is older than the test version, 1 if this version is newer than the
        /// test version, and 0 if the versions are the same
        /// </returns>
        private int CompareVersionStrings(String testVersion)
        {
            // Returns 0 when the test version is null or empty, so a missing test version counts
            // as a match.
            int result = 0;

            if (!String.IsNullOrEmpty(testVersion))
            {
                // For System firmware versions, discard the decimal point and leading zeroes.
                if (ImageType == FirmwareType.System)
                {
                    // If the test version has a decimal, the dataBase version does not...
                    if (testVersion.IndexOf('.') > 0 && (Version.IndexOf('.') == -1))
                    {
                        //Split the test version around the decimal and join the parts
                        string[] parts = testVersion.Split('.');
                        // This applies only to System images whose stored version has no dot: a
                        // dotted test version is joined, so "02.305" becomes "02305". A dot at
                        // index 0 is left alone because the check needs an index above 0.
                        testVersion = string.Join("", parts);
                    }

                    // Leading zeros are stripped only when the test string is still longer than
                    // the stored one. "02305" against a stored "2305" becomes "2305" and compares
                    // equal; against a stored "02305" nothing is trimmed.
                    if (testVersion.Length > Version.Length)
                    {
                        testVersion = testVersion.TrimStart('0');


                    }

                }

                // Compares the stored version with the test version, ignoring case and using
                // culture rules, and is negative when the stored one sorts first. The comparison
                // goes character by character, so "9" sorts after "10".
                result = System.String.Compare(Version, testVersion, true);
            }

            return result;
        }

        #endregion
    }

    /// <summary>
    /// A stored permission entry identified by ID, with a lifecycle State and a PermissionsType.
    /// Equality and hashing use the ID alone.
    /// </summary>
    public class Permissions : BaseDataObjects
    {

        #region MEMBER VARIABLES

        private Guid id = Guid.Empty;
        private long dbVersion;
        /// <summary>
        /// New objects start in State.New.
        /// </summary>
        private State state = State.New;
        private PermissionsType permissionType;
        #endregion

        #region GETTER SETTERS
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
        public virtual PermissionsType PermissionType
        {
            get { return permissionType; }
            set { permissionType = value; }
        }
        #endregion

        #region CONSTRUCTORS
        public Permissions() { }

        public Permissions(PermissionsType type) { this.permissionType = type; }

        public Permissions(Permissions o)
        {
            CopyFrom(o, true);
        }
        #endregion

        #region IMPLEMENTATION

        #region COPY TO / COPY FROM
        /// <summary>
        /// Copies ID, State and type, and copies DBVersion only when copyVersionFlag is true. The
        /// stale-data retry passes false so the reloaded object keeps the version the database
        /// holds.
        /// </summary>
        public virtual void CopyFrom(Permissions o, bool copyVersionFlag)
        {
            this.id = o.ID;
            if (copyVersionFlag)
            {
                this.dbVersion = o.DBVersion;
            }
            this.state = o.State;
            this.permissionType = o.PermissionType;
        }

        /// <summary>
        /// Same as CopyFrom, but reads from the value-object form.
        /// </summary>
        public virtual void CopyFromVO(PermissionsVO o, bool copyVersionFlag)
        {
            this.id = o.ID;
            if (copyVersionFlag)
            {
                this.dbVersion = o.DBVersion;
            }
            this.state = o.State;
            this.permissionType = o.PermissionType;
        }
        public Permissions(PermissionsVO o)
        {
            CopyFromVO(o, true);
        }
        #endregion

        #region EQUALITY METHODS
        /// <summary>
        /// Overrides Object.GetHashCode
        /// </summary>
        /// <returns>The hash code for this object</returns>
        public override int GetHashCode()
        {
            // Hashes on ID only, matching Equals; every object whose ID is still Guid.Empty shares
            // one hash.
            return this.ID.GetHashCode();
        }

        /// <summary>
        /// Overrides Object.Equals
        /// </summary>
        /// <param name="o">The other object to compare this object with</param>
        /// <returns>True if the objects are equal</returns>
        public override bool Equals(Object o)
        {
            // Requires the exact same runtime type, so a subclass instance never equals a base
            // instance even with the same ID. After that, equality is the ID alone, so two unsaved
            // objects with Guid.Empty IDs are equal.
            if (o == null || this.GetType() != o.GetType()) { return false; }
            if (!this.ID.Equals(((Permissions)o).ID)) { return false; }

            return true;
        }
        #endregion

        #region Persistence Methods

        public override void Save()
        {
            Save(this, 0);
        }

        /// <summary>
        /// Uses the same three-attempt retry as FirmwareInfo.Save, with one difference: a reloaded
        /// row in State.Deleted or State.Completed is not overwritten, and the method then returns
        /// without saving or throwing.
        /// </summary>
        public virtual void Save(Permissions o, int cnt)
        {
            try
            {
                base.Save(o);

                if (cnt > 0)
                {
                    string trace = "*** Successful recovered from Database Stale Data error - saving Permission: " + o.ID;
                    LocksmithLog.ServiceLogger.Debug(trace);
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
            catch (ExceptionDatabaseStaleData ex)
            {
                // The session is replaced on every stale-data error, including the final one that
                // is rethrown.
                o.DB = new DBSession();

                if (cnt < 2)
                {
                    string trace = "Warning - Database Stale Data error saving Permission object :" + o.ID + ": to database (Retry# " + cnt + ") Reason: " + ex.Message;
                    LocksmithLog.ServiceLogger.Warn(trace);

                    // Reloads by ID. CopyFrom with the flag false then lays this object's ID,
                    // State and type over the reloaded row while keeping its fresh DBVersion.
                    Permissions oNew = (Permissions)Get(o.ID, typeof(Permissions));
                    if (oNew.State != State.Deleted && oNew.State != State.Completed)
                    {
                        oNew.CopyFrom(o, false);

                        Save(oNew, ++cnt); // Recursively let it try TWO MORE TIMES...          
                    }
                }
                else
                {
                    string trace = "Error saving Permission object :" + o.ID + ": to database - Exception Database Stale Data.  Reason: " + ex.Message;
                    LocksmithLog.ServiceLogger.Error(trace);
                    EventLog.WriteEntry("IXVEVO JetAdvantage Security Manager", trace, EventLogEntryType.Error);
                    throw;
                }

            }
        }

        #endregion

        #endregion
    }

    /// <summary>
    /// A stored set of Permissions with its own ID, version and State. Its copy methods rebuild the
    /// contained list as new Permissions objects.
    /// </summary>
    public class PermissionsSet : BaseDataObjects
    {
        #region MEMBER VARIABLES

        private Guid id;
        private long dbVersion;
        /// <summary>
        /// Starts as an empty list; the property setter replaces it with the caller's list rather
        /// than copying it.
        /// </summary>
        private IList<Permissions> rolePermissions = new List<Permissions>();
        private State state = State.New;

        #endregion

        #region GETTER SETTERS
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

        public virtual IList<Permissions> Permissions
        {
            get { return rolePermissions; }
            set { rolePermissions = value; }
        }

        #endregion

        #region CONSTRUCTORS
        public PermissionsSet()
        { }

        public PermissionsSet(PermissionsSet o)
        {
            CopyFrom(o, true);
        }



        #endregion

        #region IMPLEMENTATION

        #region COPY TO / COPY FROM
        /// <summary>
        /// Clears this set's list and refills it with new Permissions copied from each entry of o,
        /// passing copyVersionFlag to each, so the two sets share no entry objects.
        /// </summary>
        public virtual void CopyFrom(PermissionsSet o, bool copyVersionFlag)
        {
            this.id = o.ID;
            if (copyVersionFlag)
            {
                this.dbVersion = o.DBVersion;
            }
            this.state = o.State;
            this.rolePermissions.Clear();
            foreach (Permissions aRolePermissions in o.Permissions)
            {
                Permissions aRP = new Permissions();
                aRP.CopyFrom(aRolePermissions, copyVersionFlag);
                rolePermissions.Add(aRP);
            }
        }

        public PermissionsSet(PermissionsSetVO o)
        {
            CopyFromVO(o);
        }
        /// <summary>
        /// Unlike CopyFrom, this always takes DBVersion from the value object. Each entry is built
        /// through the Permissions(PermissionsVO) constructor, which also copies that entry's
        /// version.
        /// </summary>
        public virtual void CopyFromVO(PermissionsSetVO oVO)
        {
            this.id = oVO.ID;
            this.dbVersion = oVO.DBVersion;
            this.state = oVO.State;



            this.rolePermissions.Clear();
            foreach (PermissionsVO perm in oVO.PermissionVO)
            {
                this.rolePermissions.Add(new Permissions(perm));
            }
        }
        #endregion

        #region EQUALITY METHODS
        /// <summary>
        /// Overrides Object.GetHashCode
        /// </summary>
        /// <returns>The hash code for this object</returns>
        public override int GetHashCode()
        {
            // Hashes on ID only, matching Equals.
            return this.ID.GetHashCode();
        }

        /// <summary>
        /// Overrides Object.Equals
        /// </summary>
        /// <param name="o">The other object to compare this object with</param>
        /// <returns>True if the objects are equal</returns>
        public override bool Equals(Object o)
        {
            if (o == null || this.GetType() != o.GetType()) { return false; }
            if (!this.ID.Equals(((PermissionsSet)o).ID)) { return false; }

            return true;
        }
        #endregion

        #region Persistence Methods

        public override void Save()
        {
            Save(this, 0);
        }

        /// <summary>
        /// Uses the retry scheme of Permissions.Save: up to three attempts, and a reloaded set that
        /// is Deleted or Completed is left as stored while the call returns quietly.
        /// </summary>
        public virtual void Save(PermissionsSet o, int cnt)
        {
            try
            {
                base.Save(o);

                if (cnt > 0)
                {
                    string trace = "*** Successful recovered from Database Stale Data error - saving PermissionSet: " + o.ID;
                    LocksmithLog.ServiceLogger.Debug(trace);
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
            catch (ExceptionDatabaseStaleData ex)
            {
                o.DB = new DBSession();

                if (cnt < 2)
                {
                    string trace = "Warning - Database Stale Data error saving PermissionSet object :" + o.ID + ": to database (Retry# " + cnt + ") Reason: " + ex.Message;
                    LocksmithLog.ServiceLogger.Warn(trace);

                    PermissionsSet oNew = (PermissionsSet)Get(o.ID, typeof(PermissionsSet));
                    if (oNew.State != State.Deleted && oNew.State != State.Completed)
                    {
                        // The flag false keeps oNew's reloaded DBVersion for the set itself, and
                        // the same flag is passed to each copied entry.
                        oNew.CopyFrom(o, false);

                        Save(oNew, ++cnt); // Recursively let it try TWO MORE TIMES...          
                    }
                }
                else
                {
                    string trace = "Error saving PermissionSet object :" + o.ID + ": to database - Exception Database Stale Data.  Reason: " + ex.Message;
                    LocksmithLog.ServiceLogger.Error(trace);
                    EventLog.WriteEntry("IXVEVO JetAdvantage Security Manager", trace, EventLogEntryType.Error);
                    throw;
                }

            }
        }

        #endregion

        #endregion
    }

    /// <summary>
    /// A stored report schedule: output formats, recipients, file options and the report sections
    /// to include, identified by ID with equality on ID alone.
    /// </summary>
    public class ScheduledReports : BaseDataObjects
    {

        #region MEMBER VARIABLES


        private Guid id = Guid.Empty;
        private long dbVersion;
        private string name = string.Empty;
        private Guid groupId = Guid.Empty;
        private bool isPDF;
        private bool isCSV;
        private string emailAddresses = string.Empty;
        /// <summary>
        /// FileLocation starts as "InFile" and CreatedDate as DateTime.MaxValue until they are set.
        /// </summary>
        private string fileLocation = "InFile";
        private bool overWriteFileName;
        private DateTime createdDate = DateTime.MaxValue;
        private string scheduledBy = string.Empty;
        private bool executiveSummary;
        private bool devicesAssessed;
        private bool devicesNotAssessed;
        private bool policyItemsAssessed;
        private bool recommendation;
        private bool remediation;

        /// <summary>
        /// Locale starts as en-US. CopyFrom copies it but CopyFromVO does not, so an object built
        /// from a value object keeps this default.
        /// </summary>
        private string locale = "en-US";
        #endregion

        #region GETTER SETTERS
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

        public virtual string Name
        {
            get { return name; }
            set { name = value; }
        }

        public virtual Guid GroupID
        {
            get { return groupId; }
            set { groupId = value; }
        }

        public virtual bool IsPDF
        {
            get { return isPDF; }
            set { isPDF = value; }
        }

        public virtual bool IsCSV
        {
            get { return isCSV; }
            set { isCSV = value; }
        }

        public virtual string EmailAddresses
        {
            get { return emailAddresses; }
            set { emailAddresses = value; }
        }

        public string FileLocation
        {
            get => fileLocation;
            set => fileLocation = value;
        }

        public virtual bool OverWriteFileName
        {
            get { return overWriteFileName; }
            set { overWriteFileName = value; }
        }

        public virtual DateTime CreatedDate
        {
            get { return createdDate; }
            set { createdDate = value; }
        }

        public virtual string ScheduledBy
        {
            get { return scheduledBy; }
            set { scheduledBy = value; }
        }

        public virtual bool ExecutiveSummary
        {
            get { return executiveSummary; }
            set { executiveSummary = value; }
        }

        public virtual bool DevicesAssessed
        {
            get { return devicesAssessed; }
            set { devicesAssessed = value; }
        }

        public virtual bool DevicesNotAssessed
        {
            get { return devicesNotAssessed; }
            set { devicesNotAssessed = value; }
        }

        public virtual bool PolicyItemsAssessed
        {
            get { return policyItemsAssessed; }
            set { policyItemsAssessed = value; }
        }

        public virtual bool Recommendation
        {
            get { return recommendation; }
            set { recommendation = value; }
        }

        public virtual bool Remediation
        {
            get { return remediation; }
            set { remediation = value; }
        }

        public string Locale { get => locale; set => locale = value; }
        #endregion

        #region CONSTRUCTORS
        public ScheduledReports() { }

        public ScheduledReports(ScheduledReports o)
        {
            CopyFrom(o, true);
        }

        public ScheduledReports(ScheduledReportsVO o)
        {
            CopyFromVO(o, true);
        }

        #endregion

        #region IMPLEMENTATION

        #region COPY TO / COPY FROM
        /// <summary>
        /// Copies every field, and copies DBVersion only when copyVersionFlag is true, so the
        /// stale-data retry keeps the reloaded version.
        /// </summary>
        public virtual void CopyFrom(ScheduledReports o, bool copyVersionFlag)
        {
            this.id = o.ID;
            if (copyVersionFlag)
            {
                this.dbVersion = o.DBVersion;
            }
            this.name = o.Name;
            this.groupId = o.GroupID;
            this.isPDF = o.IsPDF;
            this.isCSV = o.IsCSV;
            this.emailAddresses = o.EmailAddresses;
            this.fileLocation = o.FileLocation;
            this.overWriteFileName = o.OverWriteFileName;
            this.createdDate = o.CreatedDate;
            this.scheduledBy = o.ScheduledBy;
            this.executiveSummary = o.ExecutiveSummary;
            this.devicesAssessed = o.DevicesAssessed;
            this.devicesNotAssessed = o.DevicesNotAssessed;
            this.policyItemsAssessed = o.PolicyItemsAssessed;
            this.recommendation = o.Recommendation;
            this.remediation = o.Remediation;
            this.locale = o.Locale;
        }

        public virtual void CopyFromVO(ScheduledReportsVO o, bool copyVersionFlag)
        {
            // A null value object leaves this object unchanged.
            if (o != null)
            {
                this.id = o.ID;
                if (copyVersionFlag)
                {
                    this.dbVersion = o.DBVersion;
                }
                this.name = o.Name;
                this.groupId = o.GroupID;
                this.isPDF = o.IsPDF;
                this.isCSV = o.IsCSV;
                // The addresses are stored as one comma-separated string joined from the value
                // object's EmailAddresses.
                this.emailAddresses = string.Join(",", o.EmailAddresses); ;
                this.fileLocation = o.FileLocation;
                this.overWriteFileName = o.OverWriteFileName;
                this.createdDate = o.CreatedDate;
                this.scheduledBy = o.ScheduledBy;
                this.executiveSummary = o.ExecutiveSummary;
                this.devicesAssessed = o.DevicesAssessed;
                this.devicesNotAssessed = o.DevicesNotAssessed;
                this.policyItemsAssessed = o.PolicyItemsAssessed;
                this.recommendation = o.Recommendation;
                this.remediation = o.Remediation;
            }
        }
        #endregion

        #region EQUALITY METHODS


        /// <summary>
        /// Overrides Object.GetHashCode
        /// </summary>
        /// <returns>The hash code for this object</returns>
        public override int GetHashCode()
        {
            // Hashes on ID only, matching Equals.
            return id.GetHashCode();
        }

        /// <summary>
        /// Overrides Object.Equals
        /// </summary>
        /// <param name="o">The other object to compare this object with</param>
        /// <returns>True if the objects are equal</returns>
        public override bool Equals(Object o)
        {
            if (o == null || this.GetType() != o.GetType()) { return false; }
            if (!this.ID.Equals(((ScheduledReports)o).ID)) { return false; }

            return true;
        }

        #endregion

        #region Persistence Methods

        public override void Save()
        {
            Save(this, 0);
        }

        /// <summary>
        /// Uses the same three-attempt stale-data retry. The reloaded row is overwritten whatever
        /// its State, and CopyFrom with false keeps its fresh DBVersion.
        /// </summary>
        public virtual void Save(ScheduledReports o, int cnt)
        {
            try
            {
                base.Save(o);

                if (cnt > 0)
                {
                    string trace = "*** Successful recovered from Database Stale Data error - saving ScheduledReports: " + o.ID;
                    LocksmithLog.ServiceLogger.Debug(trace);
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
            catch (ExceptionDatabaseStaleData ex)
            {
                o.DB = new DBSession();

                if (cnt < 2)
                {
                    string trace = "Warning - Database Stale Data error saving ScheduledReports object :" + o.ID + ": to database (Retry# " + cnt + ") Reason: " + ex.Message;
                    LocksmithLog.ServiceLogger.Warn(trace);

                    ScheduledReports oNew = (ScheduledReports)Get(o.ID, typeof(ScheduledReports));
                    oNew.CopyFrom(o, false);

                    Save(oNew, ++cnt); // Recursively let it try TWO MORE TIMES...              

                }
                else
                {
                    string trace = "Error saving ScheduledReports object :" + o.ID + ": to database - Exception Database Stale Data.  Reason: " + ex.Message;
                    LocksmithLog.ServiceLogger.Error(trace);
                    EventLog.WriteEntry("IXVEVO JetAdvantage Security Manager", trace, EventLogEntryType.Error);
                    throw;
                }

            }
        }
        #endregion

        #endregion
    }

    /// <summary>
    /// A stored token record holding the token text, its type and usage type, a State, and its
    /// created and expiry times, saved with the same stale-data retry.
    /// </summary>
    public class TokenDetails : BaseDataObjects
    {

        #region MEMBER VARIABLES
        private Guid id = Guid.Empty;
        private long dbVersion;
        private State state = State.New;
        private TokenType tokenType;
        private string token = string.Empty;
        private TokenUsageType tokenUsageType;
        /// <summary>
        /// Both times start at the local clock time when the object is made, and the parameterless
        /// constructor sets them again.
        /// </summary>
        private DateTime createdTime = DateTime.Now;
        private DateTime expiryTime = DateTime.Now;
        #endregion

        #region GETTER SETTERS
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

        public virtual TokenType TokenType
        {
            get { return tokenType; }
            set { tokenType = value; }
        }

        public virtual string Token
        {
            get { return token; }
            set { token = value; }
        }

        public virtual TokenUsageType TokenUsageType
        {
            get { return tokenUsageType; }
            set { tokenUsageType = value; }
        }

        public virtual DateTime CreatedTime
        {
            get { return createdTime; }
            set { createdTime = value; }
        }

        public virtual DateTime ExpiryTime
        {
            get { return expiryTime; }
            set { expiryTime = value; }
        }

        #endregion

        #region CONSTRUCTORS
        public TokenDetails()
        {
            createdTime = DateTime.Now;
            expiryTime = DateTime.Now;
        }

        /// <summary>
        /// The field initializers run first, and then CopyFrom overwrites every field, including ID
        /// and DBVersion.
        /// </summary>
        public TokenDetails(TokenDetails o)
        {
            CopyFrom(o);
        }
        #endregion

        #region IMPLEMENTATION

        #region Persistence Methods

        public override void Save()
        {
            Save(this, 0);
        }

        /// <summary>
        /// Retries as FirmwareInfo.Save(o, cnt) does: it reloads by ID, moves the fresh DBVersion
        /// into o before the full CopyFrom so that version survives, and then saves the reloaded
        /// object, with up to three attempts.
        /// </summary>
        public virtual void Save(TokenDetails o, int cnt)
        {
            try
            {
                base.Save(o);

                if (cnt > 0)
                {
                    string trace = "*** Successful recovered from Database Stale Data error - saving HPSMTokenDetails: " + o.ID;
                    LocksmithLog.ServiceLogger.Debug(trace);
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
            catch (ExceptionDatabaseStaleData ex)
            {
                o.DB = new DBSession();

                if (cnt < 2)
                {
                    string trace = "Warning - Database Stale Data error saving HPSMTokenDetails object :" + o.ID + ": to database (Retry# " + cnt + ") Reason: " + ex.Message;
                    LocksmithLog.ServiceLogger.Warn(trace);

                    TokenDetails oNew = (TokenDetails)Get(o.ID, typeof(TokenDetails));

                    o.DBVersion = oNew.DBVersion;
                    oNew.CopyFrom(o);

                    Save(oNew, ++cnt); // Recursively let it try TWO MORE TIMES...              

                }
                else
                {
                    string trace = "Error saving HPSMTokenDetails object :" + o.ID + ": to database - Exception Database Stale Data.  Reason: " + ex.Message;
                    LocksmithLog.ServiceLogger.Error(trace);
                    EventLog.WriteEntry("IXVEVO JetAdvantage Security Manager", trace, EventLogEntryType.Error);
                    throw;
                }

            }
        }
        #endregion

        #region HELPER METHODS

        /// <summary>
        /// Copies all eight fields, including DBVersion, which is why the retry sets o.DBVersion
        /// from the reloaded row before calling it.
        /// </summary>
        private void CopyFrom(TokenDetails o)
        {
            this.id = o.ID;
            this.dbVersion = o.DBVersion;
            this.createdTime = o.CreatedTime;
            this.state = o.State;
            this.tokenType = o.TokenType;
            this.token = o.Token;
            this.tokenUsageType = o.TokenUsageType;
            this.expiryTime = o.ExpiryTime;
        }

        #endregion

        #endregion
    }
}
