/*
 * Wraps one NHibernate session and transaction behind query, count, save and delete helpers for
 * the service's entities, and also serves as the interceptor passed in when that session is
 * opened. Most helpers follow the same sequence: reconnect the session if one exists, open it
 * lazily through GetSession, run a Criteria, HQL or SQL query, turn an empty result into an empty
 * ArrayList, null or zero, and disconnect in finally. Write operations wrap their work in
 * BeginTransaction and CommitTransaction. Most failure paths roll back through ReleaseTransaction,
 * close the session and pass the exception to CheckAndMaybeThrowDBConnectionOrFullException, which
 * may replace it with a database-full or connection exception before the original is logged and
 * rethrown. _session and _tx are the shared state, and CloseSession clears both so the next call
 * starts a fresh session.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using NHibernate;
using NHibernate.Mapping;
using NHibernate.Criterion;
using NHibernate.Cfg;
using Common;
using LocksmithCore;
using NHibernate.Type;
using NHibernate.Transform;

namespace DataObjects
{
    // Summary:
    //     Instance of this interceptor can be passes to the ISessionFactory when it during opening a new ISession.
    //     Or the user can specify a particular ISession in the call to OpenSession
    public class DBSession : EmptyInterceptor
    {
        private const string DB_COLUMN_TASK_TYPE = "TaskType";

        /// <summary>
        /// Both Save overloads match this text as a substring of the inner database message to
        /// recognise a unique-key violation and report it as ExceptionDuplicateName.
        /// </summary>
        private const string DB_ERROR_UNIQUE_KEY_CONSTAINT = "UNIQUE KEY constraint";
        // detailed duplicate message that the unique key string does not trap
        private const string DB_ERROR_DUPLICATE_ENTRY = "Duplicate entry";
        /// <summary>
        /// This text counts only together with DB_ERROR_DUPLICATE_ENTRY, so a duplicate-entry
        /// message needs both texts before it becomes a duplicate-name error. Contains is a
        /// substring test, so a message with for key 20 also matches.
        /// </summary>
        private const string DB_ERROR_FOR_KEY = "for key 2";

        // unable to make this a constant, but it should be
        public DateTime MinDate()
        {
            DateTime dt = DateTime.MinValue;
            // Adds 1900 years to DateTime.MinValue, which is year 1, so the result falls in year
            // 1901 with the same month, day and time. DateTime has no const form, so the value is
            // rebuilt on every call.
            return dt.AddYears(1900);
        }

        /// <summary>
        /// GetSession opens this lazily, and CloseSession or a failed GetSession sets it back to
        /// null. The reconnect and disconnect helpers check it for null, so a null here means the
        /// next query opens a new session.
        /// </summary>
        private ISession _session = null;
        /// <summary>
        /// BeginTransaction creates this only when it is null. CommitTransaction,
        /// ReleaseTransaction and CloseSession each reset it to null, so the next BeginTransaction
        /// after any of them starts a new transaction.
        /// </summary>
        private ITransaction _tx = null;

        private DSSessionVariables dsSessionVariables;
        public DBSession()
        {
            // This cached singleton reference is used only so
            // GetListOfScheduledTasksWaitingToBeProcessed can call ResetInstance on failure.
            // GetSession reads DSSessionVariables.Instance afresh and does not use this field.
            dsSessionVariables = DSSessionVariables.Instance;
        }
        /// <summary>
        /// NHibernate calls these overrides because GetSession passes this object as the
        /// interceptor to OpenSession. Each override only defers to EmptyInterceptor, whose false
        /// result tells NHibernate the entity state array was not changed.
        /// </summary>
        public override bool OnLoad(object entity,
                                object id,
                                object[] state,
                                string[] propertyNames,
                                IType[] types)
        {
            return base.OnLoad(entity, id, state, propertyNames, types);
        }

        /// <summary>
        /// Runs before a new entity is inserted. Returning the base result leaves the insert state
        /// untouched.
        /// </summary>
        public override bool OnSave(object entity,
                                object id,
                                object[] state,
                                string[] propertyNames,
                                IType[] types)
        {
            return base.OnSave(entity, id, state, propertyNames, types);

        }

        /// <summary>
        /// Runs during flush for entities whose properties changed, with the current and previous
        /// state passed side by side. Nothing is altered here.
        /// </summary>
        public override bool OnFlushDirty(object entity,
                                      object id,
                                      object[] currentState,
                                      object[] previousState,
                                      string[] propertyNames,
                                      IType[] types)
        {
            return base.OnFlushDirty(entity, id, currentState, previousState, propertyNames, types);
        }


        static object dbSessionLock = new Object();

        /// <summary>
        /// Finds active scheduled tasks whose device filter points at id. The id is read as a group
        /// id when modeIsGroup is true and as a policy id otherwise. The query runs on a second
        /// DBSession, dbs, whose session is closed in finally, while reconnect, disconnect and the
        /// catch cleanup act on this instance. No match returns a new empty ArrayList, never null.
        /// </summary>
        public IList GetTasksWithGroupIDOrPolicyID(Guid id, bool modeIsGroup)
        {
            DBSession dbs = null;

            try
            {
                dbs = new DBSession();
                ReconnectDBConnection();
                ICriteria basicCriteria = dbs.GetSession().CreateCriteria(typeof(ScheduledTask));
                basicCriteria.Add(Restrictions.Eq("State", State.active));
                if (modeIsGroup)
                {
                    // The alias joins each task to its QueryFilterDevice so the restriction below
                    // can reach the filter's GroupID.
                    basicCriteria.CreateAlias("QueryFilterDevice", "filter");
                    basicCriteria.Add(Restrictions.Eq("filter.GroupID", id));
                }
                else
                {
                    Common.LocksmithLog.ServiceLogger.Debug("DBSession.GetTasksWithGroupIDOrPolicyID policy ID ");
                    basicCriteria.CreateAlias("QueryFilterDevice", "filter");
                    // Policy mode goes one level further, through the filter's PolicyRef to its
                    // PolicyDBRef.
                    basicCriteria.Add(Restrictions.Eq("filter.PolicyRef.PolicyDBRef", id));
                }

                // The join can return the same task on several rows. This transformer keeps each
                // root ScheduledTask once.
                basicCriteria.SetResultTransformer(new NHibernate.Transform.DistinctRootEntityResultTransformer());
                IList rsList = basicCriteria.List();
                if (rsList == null || rsList.Count < 1)
                {
                    Common.LocksmithLog.ServiceLogger.Debug("DBSession.GetTasksWithGroupIDOrPolicyID returning 0 matches ");
                    return new ArrayList();
                }
                return rsList;
            }
            catch (Exception ex)
            {
                ReleaseTransaction();
                CloseSession();
                // This call runs before the log line. If the message shows a full database or a
                // failed connection, a translated exception is thrown here and the generic log and
                // rethrow below are skipped.
                CheckAndMaybeThrowDBConnectionOrFullException(ex, true);
                string msg = "DBSession GetTasksWithGroupIDOrPolicyID error - for id: " + id.ToString()
                    + " Reason: " + ex.ToString();
                Common.LocksmithLog.DataLogger.Error(msg);
                throw;
            }
            finally
            {
                DisconnectDBConnection();
                if (dbs != null)
                    dbs.CloseSession();
            }
        }


        /// <summary>
        /// Returns the first active assessment log that matches the device, the policy and the
        /// server together, or null. No ordering is applied, so when several rows match, which one
        /// comes first depends on the database.
        /// </summary>
        public Object GetDeviceAssessmentLog(PolicyReference policyRef_in, DeviceReference deviceRef_in, ServerReference serverRef_in)
        {
            try
            {
                ReconnectDBConnection();
                ICriteria basicCriteria = GetSession().CreateCriteria(typeof(DeviceAssessmentLog));
                basicCriteria.Add(Restrictions.Eq("State", State.active));
                basicCriteria.Add(Restrictions.Eq("DeviceRef.DeviceDBRef", deviceRef_in.DeviceDBRef));
                basicCriteria.Add(Restrictions.Eq("PolicyRef.PolicyDBRef", policyRef_in.PolicyDBRef));
                basicCriteria.Add(Restrictions.Eq("ServerRef.ServerDBRef", serverRef_in.ServerDBRef));

                IList rsList = basicCriteria.List();
                if (rsList == null || rsList.Count < 1)
                {
                    return null;
                }
                return rsList[0];
            }
            catch (Exception ex)
            {
                ReleaseTransaction();
                CloseSession();
                CheckAndMaybeThrowDBConnectionOrFullException(ex, true);
                // The message reads fields of the incoming references, so the log shows the device
                // address and the policy name next to their ids.
                string msg = "DBSession GetDeviceAssessmentLog error - for device id: "
                    + deviceRef_in.DeviceDBRef.ToString()
                    + " " + deviceRef_in.DeviceRefIPAddress
                    + "  policy id: " + policyRef_in.PolicyDBRef.ToString()
                    + " " + policyRef_in.PolicyName + "  Reason: " + ex.ToString();
                Common.LocksmithLog.DataLogger.Error(msg);
                throw;
            }
            finally
            {
                DisconnectDBConnection();
            }
        }

        /// <summary>
        /// Looks up active devices through an active connection that matches one field of
        /// connection_in, chosen by mode. An unknown mode is only logged: deviceList stays null and
        /// an empty ArrayList is returned instead of an exception. Like
        /// GetTasksWithGroupIDOrPolicyID, the query runs through a separate DBSession that is
        /// closed in finally.
        /// </summary>
        public IList GetDeviceListViaConnection(Connection connection_in, DeviceQueryMode mode)
        {
            IList deviceList = null;
            DBSession dbs = null;

            try
            {
                dbs = new DBSession();
                ReconnectDBConnection();

                // The device ID is not known for incoming calls, so the device is looked up by MAC, IP or host name
                if (mode == DeviceQueryMode.connMacAddress)
                {
                    ICriteria deviceListCriteria = dbs.GetSession().CreateCriteria(typeof(Device));
                    deviceListCriteria.Add(Restrictions.Eq("State", State.active));
                    // Joins Device to its Connections. Both the device and the matched connection
                    // must be active.
                    deviceListCriteria.CreateAlias("Connections", "connection");
                    deviceListCriteria.Add(Restrictions.Eq("connection.MacAddress", connection_in.MacAddress));
                    deviceListCriteria.Add(Restrictions.Eq("connection.State", State.active));
                    // Without this transformer, a device with several matching connections would
                    // appear once per connection row.
                    deviceListCriteria.SetResultTransformer(new NHibernate.Transform.DistinctRootEntityResultTransformer());
                    deviceList = deviceListCriteria.List();
                }
                else if (mode == DeviceQueryMode.connIPAddressNoMac)
                {
                    ICriteria deviceListCriteria = dbs.GetSession().CreateCriteria(typeof(Device));
                    deviceListCriteria.Add(Restrictions.Eq("State", State.active));
                    deviceListCriteria.CreateAlias("Connections", "connection");
                    // This mode adds a match on an empty MacAddress, so only connections stored
                    // without MAC text are compared by IP address. The connIPAddress branch below
                    // has no such condition.
                    deviceListCriteria.Add(Restrictions.Eq("connection.MacAddress", String.Empty));
                    deviceListCriteria.Add(Restrictions.Eq("connection.IPAddress", connection_in.IPAddress));
                    deviceListCriteria.Add(Restrictions.Eq("connection.State", State.active));
                    deviceListCriteria.SetResultTransformer(new NHibernate.Transform.DistinctRootEntityResultTransformer());
                    deviceList = deviceListCriteria.List();
                }
                else if (mode == DeviceQueryMode.connIPAddress)
                {
                    ICriteria deviceListCriteria = dbs.GetSession().CreateCriteria(typeof(Device));
                    deviceListCriteria.Add(Restrictions.Eq("State", State.active));
                    deviceListCriteria.CreateAlias("Connections", "connection");
                    deviceListCriteria.Add(Restrictions.Eq("connection.IPAddress", connection_in.IPAddress));
                    deviceListCriteria.Add(Restrictions.Eq("connection.State", State.active));
                    deviceListCriteria.SetResultTransformer(new NHibernate.Transform.DistinctRootEntityResultTransformer());
                    deviceList = deviceListCriteria.List();
                }
                else if (mode == DeviceQueryMode.connHostName)
                {
                    ICriteria deviceListCriteria = dbs.GetSession().CreateCriteria(typeof(Device));
                    deviceListCriteria.Add(Restrictions.Eq("State", State.active));
                    deviceListCriteria.CreateAlias("Connections", "connection");
                    deviceListCriteria.Add(Restrictions.Eq("connection.HostName", connection_in.HostName));
                    deviceListCriteria.Add(Restrictions.Eq("connection.State", State.active));
                    deviceListCriteria.SetResultTransformer(new NHibernate.Transform.DistinctRootEntityResultTransformer());
                    deviceList = deviceListCriteria.List();
                }
                else
                {
                    // After this log line the method falls through to the empty-list return.
                    Common.LocksmithLog.DataLogger.Error("DBSession GetDeviceListViaConnection error Invalid mode: " + mode.ToString());
                }
                if (deviceList == null || deviceList.Count < 1)
                {
                    return new ArrayList();
                }
                return deviceList;
            }
            catch (Exception ex)
            {
                ReleaseTransaction();
                CloseSession();
                CheckAndMaybeThrowDBConnectionOrFullException(ex, true);
                string msg = "DBSession GetDeviceListViaConnection error - for connection: "
                    + connection_in.ConnectionInfoString()
                    + " Reason: " + ex.ToString();
                Common.LocksmithLog.DataLogger.Error(msg);
                throw;
            }
            finally
            {
                DisconnectDBConnection();
                if (dbs != null)
                    dbs.CloseSession();
            }
        }

        /// <summary>
        /// This overload matches active logs by device id and by the AssessmentAndPolicyUniqueID
        /// value, and returns the first match or null. ipAddress is used only in the error message.
        /// </summary>
        public Object GetDeviceAssessmentLog(Guid deviceID, Guid uniqueAssessmentID, string ipAddress)
        {
            try
            {
                ReconnectDBConnection();
                ICriteria basicCriteria = GetSession().CreateCriteria(typeof(DeviceAssessmentLog));
                basicCriteria.Add(Restrictions.Eq("State", State.active));
                basicCriteria.Add(Restrictions.Eq("DeviceRef.DeviceDBRef", deviceID));
                basicCriteria.Add(Restrictions.Eq("AssessmentAndPolicyUniqueID", uniqueAssessmentID));

                IList rsList = basicCriteria.List();
                if (rsList == null || rsList.Count < 1)
                {
                    return null;
                }
                return rsList[0];
            }
            catch (Exception ex)
            {
                ReleaseTransaction();
                CloseSession();
                CheckAndMaybeThrowDBConnectionOrFullException(ex, true);
                string msg = "DBSession GetDeviceAssessmentLog (2) error - for device id: "
                    + deviceID.ToString()
                    + " " + ipAddress
                    + "  assessment id: " + uniqueAssessmentID.ToString() + "  Reason: " + ex.ToString();
                Common.LocksmithLog.DataLogger.Error(msg);
                throw;
            }
            finally
            {
                DisconnectDBConnection();
            }
        }

        /// <summary>
        /// Returns the first active assessment log recorded for the policy, or null. Any matching
        /// device or server may be the one returned.
        /// </summary>
        public Object GetDeviceAssessmentLogForPolicy(Guid policyID)
        {
            try
            {
                ReconnectDBConnection();
                ICriteria basicCriteria = GetSession().CreateCriteria(typeof(DeviceAssessmentLog));
                basicCriteria.Add(Restrictions.Eq("State", State.active));
                basicCriteria.Add(Restrictions.Eq("PolicyRef.PolicyDBRef", policyID));

                IList rsList = basicCriteria.List();
                if (rsList == null || rsList.Count < 1)
                {
                    return null;
                }
                return rsList[0];
            }
            catch (Exception ex)
            {
                ReleaseTransaction();
                CloseSession();
                CheckAndMaybeThrowDBConnectionOrFullException(ex, true);
                string msg = "DBSession GetDeviceAssessmentLog error - for policy id: "
                    + policyID.ToString()
                    + " Reason: " + ex.ToString();
                Common.LocksmithLog.DataLogger.Error(msg);
                throw;
            }
            finally
            {
                DisconnectDBConnection();
            }
        }


        /// <summary>
        /// Decides whether a new task for taskJob would repeat work already queued. With
        /// checkTarget true, it returns true as soon as any active task of this job, in a listed
        /// status, targets the same group or device, with no time window. With checkTarget false,
        /// it loads those tasks without a target filter and returns true only if one last ran
        /// inside the past windowInMinutes. Queries go through dbsCall, which is closed in finally.
        /// </summary>
        public bool HasDuplicateTask(TaskJob taskJob, bool checkTarget, bool isGroup, string target, int windowInMinutes)
        {
            DBSession dbsCall = null;

            try
            {
                IList taskList;
                // we will accept these statuses because if one of them meet our requirement,
                // we know this new task will cause double work
                ArrayList statusList = new ArrayList(3);
                // Status is compared as an int here, so each enum member is cast before it goes
                // into the IN list.
                statusList.Add((int)TaskStatus.Unstarted);
                statusList.Add((int)TaskStatus.Cancelled);
                statusList.Add((int)TaskStatus.Error);

                dbsCall = new DBSession();
                if (checkTarget)
                {
                    try
                    {
                        ReconnectDBConnection();
                        ICriteria basicCriteria = dbsCall.GetSession().CreateCriteria(typeof(ScheduledTask));
                        basicCriteria.Add(Restrictions.Eq("State", State.active));
                        basicCriteria.Add(Restrictions.Eq("TaskJob", taskJob));
                        basicCriteria.Add(Restrictions.In("Status", statusList));
                        if (isGroup)
                        {
                            basicCriteria.CreateAlias("QueryFilterDevice", "filter");
                            // target is parsed as a Guid. Text that is not a valid Guid throws
                            // FormatException, which the inner catch logs and rethrows after
                            // rollback and cleanup.
                            basicCriteria.Add(Restrictions.Eq("filter.GroupID", new Guid(target)));
                            basicCriteria.SetResultTransformer(new NHibernate.Transform.DistinctRootEntityResultTransformer());
                        }
                        else
                        {
                            basicCriteria.CreateAlias("QueryFilterDevice", "filter");
                            // Device mode joins twice, first from task to filter and then from the
                            // filter to its DeviceIDs collection, and matches an element whose
                            // Guid equals target.
                            basicCriteria.CreateAlias("filter.DeviceIDs", "deviceIDs");

                            basicCriteria.Add(Restrictions.Eq("deviceIDs.Guid", new Guid(target)));
                            basicCriteria.SetResultTransformer(new NHibernate.Transform.DistinctRootEntityResultTransformer());
                        }

                        taskList = basicCriteria.List();
                        if (taskList == null || taskList.Count < 1)
                        {
                            return false;
                        }

                        // Any match counts as a duplicate here. The windowInMinutes check further
                        // down is never reached when checkTarget is true.
                        return true;
                    }
                    catch (Exception ex)
                    {
                        ReleaseTransaction();
                        CloseSession();
                        CheckAndMaybeThrowDBConnectionOrFullException(ex, true);
                        string msg;
                        if (isGroup)
                        {
                            msg = "DBSession HasDuplicateTask error - for group: " + target + " Reason: " + ex.ToString();
                        }
                        else
                        {
                            msg = "DBSession HasDuplicateTask error - for device: " + target + " Reason: " + ex.ToString();
                        }
                        Common.LocksmithLog.DataLogger.Error(msg);
                        throw;
                    }
                    finally
                    {
                        DisconnectDBConnection();
                    }
                }

                // GetListIn runs on dbsCall, so it reconnects, disconnects and cleans up dbsCall's
                // own session rather than this instance's.
                taskList = dbsCall.GetListIn(typeof(ScheduledTask),
                                          "State", State.active,
                                          "TaskJob", taskJob,
                                          "Status", statusList);

                if (taskList == null || taskList.Count == 0)
                {
                    return false;
                }

                // At this point, `taskList` contains potential tasks;
                // if a task ran within the window, the new one is a duplicate

                DateTime compareDate = DateTime.Now.AddMinutes(windowInMinutes * -1);
                // compareDate is now minus the window. With windowInMinutes 30 at 10:00,
                // compareDate is 09:30, so a task whose LastRunDate is 09:45 returns true and one
                // at 09:15 does not. With a window of 0, only a LastRunDate later than now counts.
                foreach (ScheduledTask task in taskList)
                {
                    if (task.LastRunDate.CompareTo(compareDate) > 0)
                    {
                        return true;
                    }
                }
                return false;
            }
            catch (ExceptionDatabaseConnection e)
            {
                // Only the translated connection exception is caught here, to log it on the
                // service log. That includes one raised by the inner catch's
                // CheckAndMaybeThrowDBConnectionOrFullException call. Every other exception passes
                // straight out after finally.
                LocksmithLog.ServiceLogger.Error("DBSession.HasDuplicateTask - DB connection error: " + e.ToString());
                throw;
            }
            finally
            {
                // dbsCall is closed on every exit, including the early returns from the
                // checkTarget branch.
                if (dbsCall != null)
                    dbsCall.CloseSession();
            }
        }  // end HasDuplicateTask method

        #region ------------Methods-------------

        /// <summary>
        /// Get Record from database according to type, property name and value
        /// </summary>
        /// <param name="type">ref type</param>
        /// <param name="propertyName">ref property name</param>
        /// <param name="propertyValue">ref property value</param>
        /// <param name="uselike">use the qualifier "Like" on the search/three value version</param>
        /// <returns>Object</returns>
        public Object Get(Type type, string propertyName, object propertyValue, bool uselike = false)
        {
            // The public form always passes disconnectSession true, so a lookup by one property
            // ends with the session both disconnected and closed.
            return Get(type, propertyName, propertyValue, true, uselike);
        }

        /// <summary>
        /// Shared body for the single-property Get. disconnectSession decides whether finally
        /// disconnects and closes the session, and it applies to success and failure alike.
        /// </summary>
        private Object Get(Type type, string propertyName, object propertyValue, bool disconnectSession, bool uselike)
        {
            try
            {
                ReconnectDBConnection();
                ICriteria basicCriteria = GetSession().CreateCriteria(type);
                if (uselike)
                {
                    // Restrictions.Like takes propertyValue as the whole pattern, so any wildcards
                    // must already be in the value. Without them the LIKE test compares the full
                    // text.
                    basicCriteria.Add(Restrictions.Like(propertyName, propertyValue));
                }
                else
                {
                    basicCriteria.Add(Restrictions.Eq(propertyName, propertyValue));
                }
                IList rsList = basicCriteria.List();
                if (rsList == null || rsList.Count < 1)
                {
                    return null;
                }
                // When several rows match, only the first is returned, in whatever order the
                // database produced them.
                return rsList[0];
            }
            catch (Exception ex)
            {
                ReleaseTransaction();
                CloseSession();
                CheckAndMaybeThrowDBConnectionOrFullException(ex, true);
                string msg = "DB Get error, type & property parms: " + type.ToString() + " " + propertyName + " " + propertyValue + "  Reason: " + ex.ToString();
                Common.LocksmithLog.DataLogger.Error(msg);
                throw;
            }
            finally
            {
                if (disconnectSession)
                {
                    DisconnectDBConnection();
                    CloseSession();
                }
            }

        }

        /// <summary>
        /// Get Records parm1 AND parm2 but not parm 3
        /// </summary>
        /// <param name="type">ref type</param>
        /// <param name="propertyName1">ref propertyName1</param>
        /// <param name="propertyValue1">ref propertyValue1</param>
        /// <param name="propertyName2">ref propertyName2</param>
        /// <param name="propertyValue2">ref propertyValue2</param>
        /// <param name="propertyName3">ref propertyName3</param>
        /// <param name="propertyValue3">ref propertyValue3</param>
        /// <returns>IList</returns>
        public IList GetListMatchParm1AndParm2NotParm3(Type type, string propertyName1, object propertyValue1, string propertyName2, object propertyValue2,
            string propertyName3, object propertyValue3)
        {
            try
            {
                ReconnectDBConnection();
                ICriteria basicCriteria = GetSession().CreateCriteria(type);
                basicCriteria.Add(Restrictions.Eq(propertyName1, propertyValue1));
                basicCriteria.Add(Restrictions.Eq(propertyName2, propertyValue2));
                // Rows where propertyName3 is NULL are also left out, because NOT (column = value)
                // is not true in SQL when the column is NULL.
                basicCriteria.Add(Restrictions.Not(Restrictions.Eq(propertyName3, propertyValue3)));

                IList rsList = basicCriteria.List();
                if (rsList == null || rsList.Count < 1)
                {
                    // An empty result comes back as a new ArrayList, so callers can iterate
                    // without a null check.
                    return new ArrayList();
                }
                return rsList;
            }
            catch (Exception ex)
            {
                ReleaseTransaction();
                CloseSession();
                CheckAndMaybeThrowDBConnectionOrFullException(ex, true);
                string msg = "DB GetListMatchParm1NotParm2 error, type & property parms: " + type.ToString()
                    + "1:  " + propertyName1 + " " + propertyValue1 + "2: " + propertyName2 + " " + propertyValue2 + "  Reason: " + ex.ToString();
                Common.LocksmithLog.DataLogger.Error(msg);
                throw;
            }
            finally
            {
                DisconnectDBConnection();
            }
        }

        /// <summary>
        /// Get List of records from database according to type and property name value pair
        /// </summary>
        /// <param name="type">ref type</param>
        /// <param name="propertyName1">ref propertyName1</param>
        /// <param name="propertyValue1">ref propertyValue1</param>
        /// <param name="propertyName2">ref propertyName2</param>
        /// <param name="propertyValue2">ref propertyValue2</param>
        /// <returns>IList</returns>
        public IList GetList(Type type, string propertyName1, object propertyValue1, string propertyName2, object propertyValue2)
        {
            try
            {
                ReconnectDBConnection();
                ICriteria basicCriteria = GetSession().CreateCriteria(type);
                basicCriteria.Add(Restrictions.Eq(propertyName1, propertyValue1));
                basicCriteria.Add(Restrictions.Eq(propertyName2, propertyValue2));

                IList rsList = basicCriteria.List();
                if (rsList == null || rsList.Count < 1)
                {
                    return new ArrayList();
                }
                return rsList;
            }
            catch (Exception ex)
            {
                ReleaseTransaction();
                CloseSession();
                CheckAndMaybeThrowDBConnectionOrFullException(ex, true);
                string msg = "DB GetList error (2), type & property parms: " + type.ToString() + "1:  " + propertyName1 + " " + propertyValue1
                    + "2: " + propertyName2 + " " + propertyValue2 + "  Reason: " + ex.ToString();
                Common.LocksmithLog.DataLogger.Error(msg);
                throw;
            }
            finally
            {
                DisconnectDBConnection();
            }
        }

        /// <summary>
        /// Get a list of objects matching every name/value pair in the filters; an empty list when filters is null
        /// </summary>
        /// <param name="type"></param>
        /// <param name="filters"></param>
        /// <returns></returns>
        public IList GetList(Type type, Dictionary<string, object> filters)
        {
            // A null dictionary returns an empty list before any connection work. An empty
            // dictionary adds no restriction and returns every row of the type.
            if (filters == null)
            {
                return new ArrayList();
            }
            try
            {
                ReconnectDBConnection();
                ICriteria citeria = GetSession().CreateCriteria(type);
                foreach (var item in filters)
                {
                    // Each entry becomes an equality restriction, and all of them are combined
                    // with AND.
                    citeria.Add(Restrictions.Eq(item.Key, item.Value));
                }
                IList rsList = citeria.List();
                if (rsList == null || rsList.Count < 1)
                {
                    return new ArrayList();
                }
                return rsList;
            }
            catch (Exception ex)
            {
                ReleaseTransaction();
                CloseSession();
                CheckAndMaybeThrowDBConnectionOrFullException(ex, true);
                string msg = "DB GetList error , type & property parms: " + type.ToString() + " ";
                // The error message lists every filter key and value, so the failing combination
                // can be read from the log.
                foreach (var item in filters)
                {
                    msg += item.Key + " " + item.Value + " ";
                }
                msg += "  Reason: " + ex.ToString();
                Common.LocksmithLog.DataLogger.Error(msg);
                throw;
            }
            finally
            {
                // Unlike the fixed-pair GetList overloads, this one also closes the session. The
                // returned entities are then no longer attached to it, and the next call opens a
                // new session.
                DisconnectDBConnection();
                CloseSession();
            }
        }

        /// <summary>
        /// Get Ordered List of records from database according to type and property name value pair
        /// </summary>
        /// <param name="type">ref type</param>
        /// <param name="propertyName1">ref propertyName1</param>
        /// <param name="propertyValue1">ref propertyValue1</param>
        /// <param name="propertyName2">ref propertyName2</param>
        /// <param name="propertyValue2">ref propertyValue2</param>
        /// <param name="propertyName3">ref propertyName3</param>
        /// <param name="propertyValue3">ref propertyValue3</param>
        /// <returns>IList</returns>
        public IList GetOrderedList(Type type, string propertyName1, object propertyValue1, string propertyName2, object propertyValue2,
            string propertyName3, object propertyValue3, string orderByName, bool assending)
        {
            try
            {
                ReconnectDBConnection();
                // An assending value of true sorts orderByName ascending and false sorts it
                // descending. The order is applied after all three equality restrictions.
                Order order = new Order(orderByName, assending);
                ICriteria basicCriteria = GetSession().CreateCriteria(type);
                basicCriteria.Add(Restrictions.Eq(propertyName1, propertyValue1));
                basicCriteria.Add(Restrictions.Eq(propertyName2, propertyValue2));
                basicCriteria.Add(Restrictions.Eq(propertyName3, propertyValue3));
                basicCriteria.AddOrder(order);

                IList rsList = basicCriteria.List();
                if (rsList == null || rsList.Count < 1)
                {
                    return new ArrayList();
                }
                return rsList;
            }
            catch (Exception ex)
            {
                ReleaseTransaction();
                CloseSession();
                CheckAndMaybeThrowDBConnectionOrFullException(ex, true);
                string msg = "DB GetOrderedList (3) error, type & property parms: " + type.ToString() + "1:  " + propertyName1 + " " + propertyValue1
                    + "2: " + propertyName2 + " " + propertyValue2 + "3: " + propertyName3 + " " + propertyValue3 + "  Reason: " + ex.ToString();
                Common.LocksmithLog.DataLogger.Error(msg);
                throw;
            }
            finally
            {
                DisconnectDBConnection();
            }
        }

        /// <summary>
        /// Get List of records from database according to type and property name value pair
        /// </summary>
        /// <param name="type">ref type</param>
        /// <param name="propertyName1">ref propertyName1</param>
        /// <param name="propertyValue1">ref propertyValue1</param>
        /// <returns>IList</returns>
        public IList GetList(Type type, string propertyName1, object propertyValue1)
        {
            try
            {
                ReconnectDBConnection();
                ICriteria basicCriteria = GetSession().CreateCriteria(type);
                basicCriteria.Add(Restrictions.Eq(propertyName1, propertyValue1));

                IList rsList = basicCriteria.List();
                if (rsList == null || rsList.Count < 1)
                {
                    return new ArrayList();
                }
                return rsList;
            }
            catch (Exception ex)
            {
                ReleaseTransaction();
                CloseSession();
                CheckAndMaybeThrowDBConnectionOrFullException(ex, true);
                string msg = "DB GetList error, type & property parms: " + type.ToString() + "1:  " + propertyName1 + " " + propertyValue1 + "  Reason: " + ex.ToString();
                Common.LocksmithLog.DataLogger.Error(msg);
                throw;
            }
            finally
            {
                DisconnectDBConnection();
            }
        }

        /// <summary>
        /// Get List of records from database according to type and in property name value pair
        /// </summary>
        /// <param name="type">ref type</param>
        /// <param name="propertyName1">ref propertyName1</param>
        /// <param name="propertyValue1">ref propertyValue1</param>
        /// <param name="propertyName2">ref propertyName2</param>
        /// <param name="inList">ref inList</param>
        /// <returns>IList</returns>
        public IList GetListIn(Type type, string propertyName1, object propertyValue1, string propertyName2, ArrayList inList)
        {
            try
            {
                ReconnectDBConnection();
                ICriteria basicCriteria = GetSession().CreateCriteria(type);
                basicCriteria.Add(Restrictions.Eq(propertyName1, propertyValue1));
                // propertyName2 matches any element of inList, and element types have to fit the
                // mapped property. HasDuplicateTask therefore passes ints for Status.
                basicCriteria.Add(Restrictions.In(propertyName2, inList));

                IList rsList = basicCriteria.List();
                if (rsList == null || rsList.Count < 1)
                {
                    return new ArrayList();
                }
                return rsList;
            }
            catch (Exception ex)
            {
                ReleaseTransaction();
                CloseSession();
                CheckAndMaybeThrowDBConnectionOrFullException(ex, true);
                string msg = "DB GetListIn error, type & property parms: " + type.ToString() + "1:  " + propertyName1 + " "
                    + propertyValue1 + "  Reason: " + ex.ToString();
                Common.LocksmithLog.DataLogger.Error(msg);
                throw;
            }
            finally
            {
                DisconnectDBConnection();
            }
        }

        /// <summary>
        /// Get List of records from database according to type and in property name value pair
        /// </summary>
        /// <param name="type">ref type</param>
        /// <param name="propertyName1">ref propertyName1</param>
        /// <param name="propertyValue1">ref propertyValue1</param>
        /// <param name="propertyName2">ref propertyName2</param>
        /// <param name="propertyValue2">ref propertyValue2</param>
        /// <param name="propertyName3">ref propertyName3</param>
        /// <param name="inList">ref inList</param>
        /// <returns>IList</returns>
        public IList GetListIn(Type type, string propertyName1, object propertyValue1, string propertyName2, object propertyValue2, string propertyName3, ArrayList inList)
        {
            try
            {
                ReconnectDBConnection();
                ICriteria basicCriteria = GetSession().CreateCriteria(type);
                basicCriteria.Add(Restrictions.Eq(propertyName1, propertyValue1));
                basicCriteria.Add(Restrictions.Eq(propertyName2, propertyValue2));
                // The first two properties must match exactly, while the third may take any value
                // listed in inList.
                basicCriteria.Add(Restrictions.In(propertyName3, inList));

                IList rsList = basicCriteria.List();
                if (rsList == null || rsList.Count < 1)
                {
                    return new ArrayList();
                }
                return rsList;
            }
            catch (Exception ex)
            {
                ReleaseTransaction();
                CloseSession();
                CheckAndMaybeThrowDBConnectionOrFullException(ex, true);
                string msg = "DB GetListIn (2) error, type & property parms: " + type.ToString() + "1:  " + propertyName1 + " "
                    + propertyValue1 + propertyName2 + " " + propertyValue2 + "  Reason: " + ex.ToString();
                Common.LocksmithLog.DataLogger.Error(msg);
                throw;
            }
            finally
            {
                DisconnectDBConnection();
            }
        }

        /// <summary>
        /// Finds active, unstarted tasks whose NextRunDate is at or before dateTime_in, with the
        /// earliest due date first. A caller walking the list therefore handles the most overdue
        /// task first.
        /// </summary>
        public IList GetListOfScheduledTasksWaitingToBeProcessed(DateTime dateTime_in)
        {
            try
            {
                ReconnectDBConnection();
                ICriteria basicCriteria = GetSession().CreateCriteria(typeof(ScheduledTask));
                basicCriteria.Add(Restrictions.Eq("State", State.active));
                // Status is compared with the enum value itself here, unlike the int lists used by
                // the status IN queries.
                basicCriteria.Add(Restrictions.Eq("Status", TaskStatus.Unstarted));
                basicCriteria.Add(Restrictions.Le("NextRunDate", dateTime_in));
                basicCriteria.AddOrder(Order.Asc("NextRunDate"));

                IList rsList = basicCriteria.List();
                if (rsList == null || rsList.Count < 1)
                {
                    return new ArrayList();
                }
            
                return rsList;
            }
            catch (Exception ex)
            {
                ReleaseTransaction();
                CloseSession();
                // doLogging is false, so a full-database or connection failure is translated
                // without its own error log line. In those two cases the throw leaves before
                // ResetInstance below is reached.
                CheckAndMaybeThrowDBConnectionOrFullException(ex, false);
                
                string msg = "DB GetListOfScheduledTasksWaitingToBeProcessed error: " + ex.ToString();

                Common.LocksmithLog.DataLogger.Error(msg);
                // For any other failure, the shared DSSessionVariables instance is reset through
                // ResetInstance before the rethrow.
                dsSessionVariables.ResetInstance();
                throw;
            }
            finally
            {
                DisconnectDBConnection();
            }
        }

        /// <summary>
        /// Returns a parent's active child tasks that are not finished, that is unstarted,
        /// cancelled, in error or still building their own children. An empty list means there are
        /// no active children, or every one is in some other status.
        /// </summary>
        public IList GetListOfChildernTasksNotDone(Guid parentID)
        {
            try
            {
                ReconnectDBConnection();
                // tasks still creating their children also count as not done
                ArrayList statusList = new ArrayList(4);
                statusList.Add((int)TaskStatus.CreatingTaskChildren);
                statusList.Add((int)TaskStatus.Unstarted);
                statusList.Add((int)TaskStatus.Cancelled);
                statusList.Add((int)TaskStatus.Error);
                ICriteria basicCriteria = GetSession().CreateCriteria(typeof(ScheduledTask));
                basicCriteria.Add(Restrictions.Eq("State", State.active));
                basicCriteria.Add(Restrictions.Eq("ParentID", parentID));
                basicCriteria.Add(Restrictions.In("Status", statusList));

                IList rsList = basicCriteria.List();
                if (rsList == null || rsList.Count < 1)
                {
                    return new ArrayList();
                }
                return rsList;
            }
            catch (Exception ex)
            {
                ReleaseTransaction();
                CloseSession();
                CheckAndMaybeThrowDBConnectionOrFullException(ex, true);
                string msg = "DB GetListOfChildernTasksNotDone error: " + ex.ToString();
                Common.LocksmithLog.DataLogger.Error(msg);
                throw;
            }
            finally
            {
                DisconnectDBConnection();
            }
        }

        /// <summary>
        /// Get List of records from database according to type and property name value pair
        /// </summary>
        /// <param name="type">ref type</param>
        /// <param name="propertyName1">ref propertyName1</param>
        /// <param name="propertyValue1">ref propertyValue1</param>
        /// <param name="propertyName2">ref propertyName2</param>
        /// <param name="propertyValue2">ref propertyValue2</param>
        /// <returns>IList</returns>
        public IList GetListWithAnOR(Type type, string propertyName1, object propertyValue1, string propertyName2, object propertyValue2)
        {
            try
            {
                ReconnectDBConnection();
                ICriteria basicCriteria = GetSession().CreateCriteria(type);
                // Unlike the other multi-pair helpers, this matches a row when either pair is
                // equal. A row that matches both pairs is still returned once.
                basicCriteria.Add(Restrictions.Or(Restrictions.Eq(propertyName1, propertyValue1), Restrictions.Eq(propertyName2, propertyValue2)));

                IList rsList = basicCriteria.List();
                if (rsList == null || rsList.Count < 1)
                {
                    return new ArrayList();
                }
                return rsList;
            }
            catch (Exception ex)
            {
                ReleaseTransaction();
                CloseSession();
                CheckAndMaybeThrowDBConnectionOrFullException(ex, true);
                string msg = "DB GetListWithOR error (2), type & property parms: "
                    + type.ToString() + " " + propertyName1 + " " + propertyValue1 + " " + propertyName2 + " " + propertyValue2 + "  Reason: " + ex.ToString();
                Common.LocksmithLog.DataLogger.Error(msg);
                throw;
            }
            finally
            {
                DisconnectDBConnection();
            }
        }

        /// <summary>
        /// Get Record from database according to type and properties name/value pairs
        /// </summary>
        /// <param name="type">ref type</param>
        /// <param name="propertyName1">ref propertyName1</param>
        /// <param name="propertyValue1">ref propertyValue1</param>
        /// <param name="propertyName2">ref propertyName2</param>
        /// <param name="propertyValue2">ref propertyValue2</param>
        /// <returns>Object</returns>
        public Object Get(Type type, string propertyName1, object propertyValue1, string propertyName2, object propertyValue2)
        {
            // Returns the first row that matches both pairs, or null. In finally the session is
            // only disconnected, not closed.
            try
            {
                ReconnectDBConnection();
                ICriteria basicCriteria = GetSession().CreateCriteria(type);
                basicCriteria.Add(Restrictions.Eq(propertyName1, propertyValue1));
                basicCriteria.Add(Restrictions.Eq(propertyName2, propertyValue2));

                IList rsList = basicCriteria.List();
                if (rsList == null || rsList.Count < 1)
                {
                    return null;
                }
                return rsList[0];
            }
            catch (Exception ex)
            {
                ReleaseTransaction();
                CloseSession();
                CheckAndMaybeThrowDBConnectionOrFullException(ex, true);
                string msg = "DB Get error (2), type & property parms: " + type.ToString() + " " + propertyName1 + " " + propertyValue1 + " "
                    + propertyName2 + " " + propertyValue2 + "  Reason: " + ex.ToString();
                Common.LocksmithLog.DataLogger.Error(msg);
                throw;
            }
            finally
            {
                DisconnectDBConnection();
            }
        }

        /// <summary>
        /// Get Record from database according to type and properties name/value pairs
        /// </summary>
        /// <param name="type">ref type</param>
        /// <param name="propertyName1">ref propertyName1</param>
        /// <param name="propertyValue1">ref propertyValue1</param>
        /// <param name="propertyName2">ref propertyName2</param>
        /// <param name="propertyValue2">ref propertyValue2</param>
        /// <param name="propertyName3">ref propertyName3</param>
        /// <param name="propertyValue3">ref propertyValue3</param>
        /// <returns>Object</returns>
        public Object Get(Type type, string propertyName1, object propertyValue1, string propertyName2, object propertyValue2,
            string propertyName3, object propertyValue3)
        {
            // The three-pair form behaves the same way: the first row of an unordered result, or
            // null, with the session kept open.
            try
            {
                ReconnectDBConnection();
                ICriteria basicCriteria = GetSession().CreateCriteria(type);
                basicCriteria.Add(Restrictions.Eq(propertyName1, propertyValue1));
                basicCriteria.Add(Restrictions.Eq(propertyName2, propertyValue2));
                basicCriteria.Add(Restrictions.Eq(propertyName3, propertyValue3));

                IList rsList = basicCriteria.List();
                if (rsList == null || rsList.Count < 1)
                {
                    return null;
                }
                return rsList[0];
            }
            catch (Exception ex)
            {
                ReleaseTransaction();
                CloseSession();
                CheckAndMaybeThrowDBConnectionOrFullException(ex, true);
                string msg = "DB Get error (3), type & property parms: " + type.ToString() + " " + propertyName1 + " " + propertyValue1 + " "
                    + propertyName2 + " " + propertyValue2 + " " + propertyName3 + " " + propertyValue3 + "  Reason: " + ex.ToString();
                Common.LocksmithLog.DataLogger.Error(msg);
                throw;
            }
            finally
            {

                DisconnectDBConnection();
            }
        }

        /// <summary>
        /// Get Record from database according to type and name/value pairs in dictionary
        /// </summary>
        /// <param name="type">ref type</param>
        /// <param name="filters">ref filters</param>
        /// <returns>Object</returns>
        public Object Get(Type type, Dictionary<string, object> filters)
        {
            try
            {
                // The null check sits inside try, so even this early null return runs finally,
                // which disconnects and closes the session.
                if (filters == null)
                {
                    return null;
                }
                ReconnectDBConnection();
                ICriteria basicCriteria = GetSession().CreateCriteria(type);
                foreach (var item in filters)
                {
                    basicCriteria.Add(Restrictions.Eq(item.Key, item.Value));
                }
                IList rs = basicCriteria.List();
                if (rs == null || rs.Count < 1)
                {
                    return null;
                }
                // With an empty dictionary there is no restriction, so this is simply the first
                // row of the whole type.
                return rs[0];
            }
            catch (Exception ex)
            {
                ReleaseTransaction();
                CloseSession();
                CheckAndMaybeThrowDBConnectionOrFullException(ex, true);
                string msg = "DB Get error , type & property parms: " + type.ToString() + " ";
                foreach (var item in filters)
                {
                    msg += item.Key + " " + item.Value + " ";
                }
                msg += "  Reason: " + ex.ToString();
                Common.LocksmithLog.DataLogger.Error(msg);
                throw;
            }
            finally
            {
                DisconnectDBConnection();
                CloseSession();
            }
        }

        /// <summary>
        /// Message handler calls this
        /// </summary>
        /// <param name="tableName">ref tableName</param>
        /// <returns></returns>
        public int GetActiveCount(string tableName)
        {
            //the integer to hold the value of the count returned from the query call
            int records_count = 0;

            try
            {
                // The session is opened up front, before ReconnectDBConnection, unlike most
                // helpers, which first reach GetSession after reconnecting.
                if (_session == null)
                {
                    _session = GetSession();
                }
                ReconnectDBConnection();
                // The count runs inside a transaction that is committed below. On any failure, the
                // catch rolls it back through ReleaseTransaction.
                this.BeginTransaction();
                // tableName is concatenated into native SQL, so its characters are checked first.
                // A rejected name throws ArgumentException inside the try, which goes through the
                // same rollback, close and log path before it is rethrown.
                if (!IsSafeTableName(tableName))
                {
                    throw new ArgumentException("Invalid table name: " + tableName);
                }
                // For a table named Device, this builds select count(*) from Device o where
                // o.State = followed by the integer value of State.active. It filters on the
                // table's State column directly, not on a mapped property.
                string safeGuard = "select count(*) from " + tableName + " o where o.State =" + Convert.ToInt32(State.active).ToString();
                var sqlQuery = GetSession().CreateSQLQuery(safeGuard);

                // The first result is unboxed straight to int, which requires the provider to
                // return the count as a 32-bit integer. A boxed 64-bit value would throw
                // InvalidCastException.
                records_count = (int)sqlQuery.List()[0];
                this.CommitTransaction();
                return records_count;
            }
            catch (Exception ex)
            {
                ReleaseTransaction();
                CloseSession();
                CheckAndMaybeThrowDBConnectionOrFullException(ex, true);
                // Only ex.Message is logged here, where the other helpers log the full exception
                // text.
                string msg = "DB GetActiveCount error  " + tableName.ToString() + "  Reason: " + ex.Message;
                Common.LocksmithLog.DataLogger.Error(msg);
                throw;
            }
            finally
            {
                DisconnectDBConnection();
            }
        }

        /// <summary>
        /// Get count of records from database according to type and property name value pair
        /// </summary>
        /// <param name="type">ref type</param>
        /// <param name="propertyName">ref propertyName</param>
        /// <param name="propertyValue">ref propertyValue</param>
        /// <param name="propertyName2">ref propertyName2</param>
        /// <param name="propertyValue2">ref propertyValue2</param>
        /// <returns>int</returns>
        public int GetCount(Type type, string propertyName, object propertyValue, string propertyName2, object propertyValue2)
        {
            try
            {
                ReconnectDBConnection();
                ICriteria basicCriteria = GetSession().CreateCriteria(type);
                basicCriteria.Add(Restrictions.Eq(propertyName, propertyValue));
                basicCriteria.Add(Restrictions.Eq(propertyName2, propertyValue2));

                // The count is the size of the fully loaded list of matching entities, not a SQL
                // COUNT, so every match is loaded in order to be counted.
                IList rsList = basicCriteria.List();
                if (rsList == null || rsList.Count < 1)
                {
                    return 0;
                }
                return rsList.Count;
            }
            catch (Exception ex)
            {
                ReleaseTransaction();
                CloseSession();
                CheckAndMaybeThrowDBConnectionOrFullException(ex, true);
                string msg = "DB GetCount error (2), property type & parms: " + type.ToString() + " " + propertyName + " " + propertyValue
                    + " " + propertyName2 + " " + propertyValue2 + "  Reason: " + ex.ToString();
                Common.LocksmithLog.DataLogger.Error(msg);
                throw;
            }
            finally
            {
                DisconnectDBConnection();
            }
        }

        /// <summary>
        /// Get count of records from database according to type and property name value pairs
        /// </summary>
        /// <param name="type">ref type</param>
        /// <param name="propertyName">ref propertyName</param>
        /// <param name="propertyValue">ref propertyValue</param>
        /// <param name="propertyName2">ref propertyName2</param>
        /// <param name="propertyValue2">ref propertyValue2</param>
        /// <param name="propertyName3">ref propertyName3</param>
        /// <param name="propertyValue3">ref propertyValue3</param>
        /// <returns></returns>
        public int GetCount(Type type, string propertyName, object propertyValue, string propertyName2, object propertyValue2, string propertyName3, object propertyValue3)
        {
            try
            {
                ReconnectDBConnection();
                ICriteria basicCriteria = GetSession().CreateCriteria(type);
                basicCriteria.Add(Restrictions.Eq(propertyName, propertyValue));
                basicCriteria.Add(Restrictions.Eq(propertyName2, propertyValue2));
                basicCriteria.Add(Restrictions.Eq(propertyName3, propertyValue3));

                // This is the same loaded-list count as the two-pair overload, with a third
                // equality added.
                IList rsList = basicCriteria.List();
                if (rsList == null || rsList.Count < 1)
                {
                    return 0;
                }
                return rsList.Count;
            }
            catch (Exception ex)
            {
                ReleaseTransaction();
                CloseSession();
                CheckAndMaybeThrowDBConnectionOrFullException(ex, true);
                string msg = "DB GetCount error (3), property type & parms: " + type.ToString() + " " + propertyName + " " + propertyValue
                    + " " + propertyName2 + " " + propertyValue2 + propertyName3 + " " + propertyValue3 + "  Reason: " + ex.ToString();
                Common.LocksmithLog.DataLogger.Error(msg);
                throw;
            }
            finally
            {
                DisconnectDBConnection();
            }
        }

        /// <summary>
        /// Get count of records from database according to type with no filter
        /// </summary>
        /// <param name="type">ref type</param>
        /// <returns>int</returns>
        public int GetCountOf(Type type)
        {
            try
            {
                ReconnectDBConnection();
                ICriteria basicCriteria = GetSession().CreateCriteria(type);

                // With no restriction, every row of the type is loaded in order to count it.
                IList rsList = basicCriteria.List();
                if (rsList == null || rsList.Count < 1)
                {
                    return 0;
                }
                return rsList.Count;
            }
            catch (Exception ex)
            {
                ReleaseTransaction();
                CloseSession();
                CheckAndMaybeThrowDBConnectionOrFullException(ex, true);
                string msg = "DB GetCountOf: Database object error type: " + type.ToString() + ".  Reason: " + ex.ToString();
                // Errors here go to the service log rather than the data log used by the other
                // count helpers.
                Common.LocksmithLog.ServiceLogger.Error(msg);
                throw;
            }
            finally
            {
                DisconnectDBConnection();
            }
        }

        /// <summary>
        /// Close Sesseion
        /// </summary>
        public void CloseSession()
        {
            try
            {
                // Errors from Close are logged and swallowed, so the many cleanup paths that call
                // this never throw from it.
                if (_session != null)
                {
                    _session.Close();
                }
            }
            catch (Exception ex)
            {
                string msg = "DB CloseSession error.  Reason: " + ex.ToString();
                Common.LocksmithLog.ServiceLogger.Error(msg);
            }
            finally
            {
                // Both fields are cleared even when Close failed. The next GetSession then opens a
                // new session, and BeginTransaction starts a new transaction instead of reusing a
                // stale one.
                this._session = null;
                this._tx = null;
            }
        }

        /// <summary>
        /// GetSession, if there in no current session, open one.
        /// </summary>
        /// <returns></returns>
        public ISession GetSession()
        {
            try
            {
                // Passing this instance as the interceptor routes NHibernate's OnLoad, OnSave and
                // OnFlushDirty calls back to the overrides at the top of the class.
                if (_session == null)
                {
                    // open a session through the the session factory associated with this app
                    _session = DSSessionVariables.Instance.SessionFactory.OpenSession(this);
                }
            }
            catch (Exception ex)
            {
                // On failure the transaction reference is dropped and _session is nulled, so a
                // later call tries to open a session again.
                ReleaseTransaction();
                _session = null;
                string msg = "DB GetSession error.  Reason: " + ex.ToString();
                Common.LocksmithLog.ServiceLogger.Error(msg);
                throw;
            }
            return this._session;
        }

        /// <summary>
        /// BeginTransaction
        /// </summary>
        public void BeginTransaction()
        {
            try
            {
                // An existing transaction is reused, so repeated BeginTransaction calls share one
                // transaction and the first CommitTransaction commits it for all of them.
                if (_tx == null)
                {
                    // get an existing session or open a new one
                    this._tx = GetSession().BeginTransaction();
                }
            }
            catch (Exception ex)
            {
                // A failed begin rolls back and clears _tx before the rethrow, and the session is
                // left open.
                ReleaseTransaction();
                string msg = "DB BeginTransaction error.  Reason: " + ex.ToString();
                Common.LocksmithLog.ServiceLogger.Error(msg);
                throw;
            }
        }

        /// <summary>
        /// ReleaseTransaction
        /// </summary>
        public void ReleaseTransaction()
        {
            try
            {
                // Only a transaction that is neither committed nor rolled back is rolled back.
                // Calling this after a commit, or twice in a row, therefore does nothing beyond
                // clearing _tx.
                if (_tx != null && !(_tx.WasCommitted || _tx.WasRolledBack))
                {
                    _tx.Rollback();
                }
            }
            catch (Exception ex)
            {
                // Rollback failures are logged and swallowed. Callers invoke this from catch and
                // finally blocks, where a throw here would replace the exception already being
                // handled.
                string msg = "DB ReleaseTransaction error.  Reason: " + ex.ToString();
                Common.LocksmithLog.ServiceLogger.Error(msg);
            }
            finally
            {
                this._tx = null;
            }
        }

        /// <summary>
        /// CommitTransaction
        /// </summary>
        public void CommitTransaction()
        {
            try
            {
                // Pending changes are flushed on commit, so errors from queued writes can surface
                // here rather than at SaveOrUpdate or Delete.
                if (_tx != null && !(_tx.WasCommitted || _tx.WasRolledBack))
                {
                    _tx.Commit();
                }
            }
            catch (Exception ex)
            {
                // A failed commit goes through RollbackTransaction, which also closes the session,
                // before the exception is rethrown to the caller's handlers. The failure is logged
                // here only at Debug level.
                RollbackTransaction();
                string msg = "DB CommitTransaction error.  Reason: " + ex.ToString();
                Common.LocksmithLog.ServiceLogger.Debug(msg);
                throw;
            }
            finally
            {
                this._tx = null;
            }
        }

        /// <summary>
        /// Rolls back like ReleaseTransaction, but then also closes the session, so afterwards both
        /// _tx and _session are null.
        /// </summary>
        public void RollbackTransaction()
        {
            try
            {
                if (_tx != null && !(_tx.WasCommitted || _tx.WasRolledBack))
                {
                    _tx.Rollback();
                }
            }
            catch (Exception ex)
            {
                string msg = "DB RollbackTransaction error.  Reason: " + ex.ToString();
                Common.LocksmithLog.ServiceLogger.Error(msg);
            }
            finally
            {
                ReleaseTransaction();
                CloseSession();
            }
        }

        private void DisconnectDBConnection()
        {
            // Releases the ADO.NET connection while keeping the session and its first-level cache.
            // The call is skipped when there is no session or it is already closed or
            // disconnected.
            if (_session != null && _session.IsOpen && _session.IsConnected)
            {
                _session.Disconnect();
            }

        }

        private void ReconnectDBConnection()
        {
            try
            {
                // Only an existing, disconnected session is reconnected. With _session null this
                // does nothing, and the following GetSession call opens a fresh session that is
                // already connected.
                if (_session != null
                    && !_session.IsConnected)
                {
                    _session.Reconnect();
                }
            }
            catch (Exception ex)
            {
                // Reconnect failures are logged and rethrown. Every caller reaches this inside its
                // try block, so its catch cleanup still runs.
                Common.LocksmithLog.ServiceLogger.Error("Unexpected error ReconnectDBConnection: " + ex.ToString());
                throw;
            }
        }

        /// <summary>
        /// Read object from database according to type and ID
        /// </summary>
        /// <param name="type">ref type</param>
        /// <param name="id">ref ID</param>
        /// <returns>Object</returns>
        public object ReadByID(Type type, Guid id)
        {
            object obj = null;

            try
            {
                if (_session == null)
                {
                    _session = GetSession();
                }
                ReconnectDBConnection();
                // ISession.Load can hand back an uninitialised proxy without querying. A missing
                // row may therefore raise ObjectNotFoundException only when the object is first
                // used, after this method has returned and outside the catch below.
                obj = _session.Load(type, id);
            }
            catch (NHibernate.ObjectNotFoundException objNotFoundEx)
            {
                // A not-found error is wrapped in ExceptionNotFound with the session left open.
                // Only the transaction is cleared in finally.
                string msg = "DB ReadByID: Database object not found, type, ID = " + type.ToString() + " " + id.ToString() + ".  Reason: " + objNotFoundEx.ToString();
                LocksmithLog.DataLogger.Error(msg);
                throw new LocksmithCore.ExceptionNotFound(msg, objNotFoundEx);
            }
            catch (Exception ex)
            {
                ReleaseTransaction();
                CloseSession();
                CheckAndMaybeThrowDBConnectionOrFullException(ex, true);
                string msg = "DB ReadByID: Database error type, ID = " + type.ToString() + " " + id.ToString() + ".  Reason: " + ex.ToString();
                Common.LocksmithLog.ServiceLogger.Error(msg);
                throw;
            }
            finally
            {
                // finally keeps the session open but disconnected, so the returned object stays
                // attached to it.
                ReleaseTransaction();
                DisconnectDBConnection();
            }
            return obj;
        }

        /// <summary>
        /// Save object to database according to type and ID
        /// </summary>
        /// <param name="o">ref object</param>
        public void Save(Object o)
        {
            try
            {
                if (_session == null)
                {
                    _session = GetSession();
                }
                ReconnectDBConnection();
                // SaveOrUpdate inserts or updates depending on whether NHibernate treats the
                // object as new, all inside the transaction committed on the next line.
                BeginTransaction();
                _session.SaveOrUpdate(o);
                CommitTransaction();
            }
            catch (NHibernate.StaleStateException staleEx)
            {
                // A stale-state error means an update or delete matched an unexpected number of
                // rows. It is rethrown as ExceptionDatabaseStaleData and logged only at Debug
                // level.
                string msg = "DB Stale data error.  Reason: " + staleEx.ToString();
                Common.LocksmithLog.DataLogger.Debug(msg);
                throw new LocksmithCore.ExceptionDatabaseStaleData(msg, staleEx);
            }
            catch (NHibernate.ADOException ADOEx)
            {
                string msg = "DB ADO Exception on Save:  Reason: " + ADOEx.ToString();
                Common.LocksmithLog.DataLogger.Warn(msg);
                // A full-database or connection failure leaves here as its translated exception.
                // Anything else goes on to the duplicate-name check.
                CheckAndMaybeThrowDBConnectionOrFullException(ADOEx, true);

                // Only these four exact runtime types get the duplicate check. GetType equality
                // does not match subclasses, so an object whose type derives from TaskBase is
                // rethrown unchanged.
                if (o.GetType() == typeof(PolicyDB) || o.GetType() == typeof(Role) || o.GetType() == typeof(QueryFilterDevice) || o.GetType() == typeof(TaskBase))
                {
                    // The database's own text sits on the inner exception, so the match uses that
                    // message rather than the ADOException's message.
                    string dbError = ADOEx.InnerException.Message.ToString();
                    // A unique-key message alone is enough, while a duplicate-entry message also
                    // needs the for-key text. For example, an inner message containing Duplicate
                    // entry and for key 2 becomes ExceptionDuplicateName, while Duplicate entry
                    // with other key text is rethrown as is.
                    if (dbError.Contains(DB_ERROR_UNIQUE_KEY_CONSTAINT)
                        || (dbError.Contains(DB_ERROR_DUPLICATE_ENTRY) && dbError.Contains(DB_ERROR_FOR_KEY)))
                    {
                        msg = "DB - Duplicate (Name) error.  Reason: " + ADOEx.ToString();
                        LocksmithLog.ServiceLogger.Warn(msg);
                        throw new LocksmithCore.ExceptionDuplicateName(msg, ADOEx);
                    }
                    else
                        throw;
                }
                else
                    throw;
            }
            catch (Exception ex)
            {
                // Exceptions thrown from the two catch blocks above do not enter this one. It
                // handles only failures that are neither stale-state nor ADO exceptions.
                string msg = "DB Save error for object type: " + o.GetType().ToString() + "  Reason: " + ex.ToString();
                Common.LocksmithLog.ServiceLogger.Error(msg);
                ReleaseTransaction();
                CloseSession();
                CheckAndMaybeThrowDBConnectionOrFullException(ex, true);
                throw;
            }
            finally
            {
                // Every Save ends with the transaction cleared and the session closed. The saved
                // object is then no longer attached to a session, and the next call opens a new
                // one.
                ReleaseTransaction();
                CloseSession();
                DisconnectDBConnection();
            }
        }

        /// <summary>
        /// Save list object to database according to type and ID
        /// </summary>
        /// <param name="o">ref object</param>
        public void Save(List<Object> oList, int batchSize)
        {
            // o records the item being saved, so the catch blocks can name its type and apply the
            // duplicate-name rule. It stays null for an empty list.
            Object o = null;
            try
            {
                if (_session == null)
                {
                    _session = GetSession();
                }
                ReconnectDBConnection();
                BeginTransaction();
                // SetBatchSize sets how many statements NHibernate groups into each database round
                // trip for this session's writes.
                _session.SetBatchSize(batchSize);
                foreach (var item in oList)
                {
                    // in case an exception occurs during the loop
                    o = item;
                    _session.SaveOrUpdate(item);
                }
                
                // All items are committed together in one transaction, so a failed commit keeps
                // none of them. If the commit fails, o holds the last item, and the error is
                // classified by that item's type.
                CommitTransaction();
            }
            catch (NHibernate.StaleStateException staleEx)
            {
                string msg = "DB Stale data error.  Reason: " + staleEx.ToString();
                Common.LocksmithLog.DataLogger.Debug(msg);
                throw new LocksmithCore.ExceptionDatabaseStaleData(msg, staleEx);
            }
            catch (NHibernate.ADOException ADOEx)
            {
                string msg = "DB ADO Exception on Save:  Reason: " + ADOEx.ToString();
                Common.LocksmithLog.DataLogger.Warn(msg);
                CheckAndMaybeThrowDBConnectionOrFullException(ADOEx, true);
             
                // With an empty list o is null, so any ADO error is rethrown without the duplicate
                // check.
                if (o != null)
                {
                    if (o.GetType() == typeof(PolicyDB) || o.GetType() == typeof(Role) || o.GetType() == typeof(QueryFilterDevice) || o.GetType() == typeof(TaskBase))
                    {
                        string dbError = ADOEx.InnerException.Message.ToString();
                        if (dbError.Contains(DB_ERROR_UNIQUE_KEY_CONSTAINT)
                            || (dbError.Contains(DB_ERROR_DUPLICATE_ENTRY) && dbError.Contains(DB_ERROR_FOR_KEY)))
                        {
                            msg = "DB - Duplicate (Name) error.  Reason: " + ADOEx.ToString();
                            LocksmithLog.ServiceLogger.Warn(msg);
                            throw new LocksmithCore.ExceptionDuplicateName(msg, ADOEx);
                        }
                        else
                            throw;
                    }
                    else
                        throw;
                }
                else
                    throw;
            }
            catch (Exception ex)
            {
                string msg = "DB Save error for object type: " + (o is null ? "Object is null" : o.GetType().ToString()) + "  Reason: " + ex.ToString();
                Common.LocksmithLog.ServiceLogger.Error(msg);
                ReleaseTransaction();
                CloseSession();
                CheckAndMaybeThrowDBConnectionOrFullException(ex, true);
                throw;
            }
            finally
            {
                // As with the single-object Save, the session is closed on every exit.
                ReleaseTransaction();
                CloseSession();
                DisconnectDBConnection();
            }
        }

        /// <summary>
        /// Evict an object so it's fresh the next time is loaded.
        /// </summary>
        public void DoEvict(Object o)
        {
            // Without a session there is nothing cached to evict, so the call does nothing.
            if (_session != null)
            {
                _session.Evict(o);
            }
        }

        /// <summary>
        /// Delete object from database according to type and ID
        /// </summary>
        /// <param name="o">ref object</param>
        public void Delete(Object o)
        {
            try
            {
                if (_session == null)
                {
                    _session = GetSession();
                }
                ReconnectDBConnection();
                BeginTransaction();
                // The delete is committed at once in its own transaction. On failure the catch
                // rolls back and closes the session, while success leaves the session open but
                // disconnected.
                _session.Delete(o);
                CommitTransaction();
            }
            catch (Exception ex)
            {
                ReleaseTransaction();
                CloseSession();
                CheckAndMaybeThrowDBConnectionOrFullException(ex, true);
                string msg = "DB Delete error.  Reason: " + ex.ToString();
                Common.LocksmithLog.ServiceLogger.Error(msg);
                throw;
            }
            finally
            {
                ReleaseTransaction();
                DisconnectDBConnection();
            }
        }

        /// <summary>
        /// Deletes objects of the entity named by objectName through HQL. It removes all of them
        /// when column and dataValue are both empty, otherwise those whose column equals dataValue,
        /// or differs from it when deleteMatching is false. objectName and column are formatted
        /// into the query text, while dataValue is bound as a string parameter, so column must name
        /// a string property.
        /// </summary>
        public void DeleteAll(string objectName, string column = "", string dataValue = "", bool deleteMatching = true)
        {
            try
            {
                if (_session == null)
                {
                    _session = GetSession();
                }
                ReconnectDBConnection();
                BeginTransaction();
                // The unfiltered branch needs both defaults. Passing only one of them still leads
                // to a filtered branch.
                if (column == "" && dataValue == "")
                {
                    _session.Delete(string.Format("from {0} p", objectName));
                }
                else if (deleteMatching)
                {
                    // For example, objectName Connection, column HostName and dataValue abc give
                    // from Connection where HostName = ?, with abc bound as the parameter.
                    _session.Delete(string.Format("from {0} where {1} = ?", objectName, column), dataValue, NHibernateUtil.String);
                }
                else
                {
                    // In SQL, a row whose column is NULL matches neither = nor !=, so this branch
                    // leaves such rows in place.
                    _session.Delete(string.Format("from {0} where {1} != ?", objectName, column), dataValue, NHibernateUtil.String);
                }
                CommitTransaction();
            }
            catch (Exception ex)
            {
                ReleaseTransaction();
                CloseSession();
                CheckAndMaybeThrowDBConnectionOrFullException(ex, true);
                string msg = "DB Delete error.  Reason: " + ex.ToString();
                Common.LocksmithLog.ServiceLogger.Error(msg);
                throw;
            }
            finally
            {
                ReleaseTransaction();
                DisconnectDBConnection();
            }
        }

        #endregion ------------Methods-------------



        #region ------------Private Methods-------------

        /// <summary>
        /// Accepts only names made of letters, digits, underscore, dot and square brackets. A
        /// schema-qualified name like dbo.[Device] passes, while anything with a space, semicolon,
        /// quote or dash fails. char.IsLetterOrDigit also accepts non-ASCII letters and digits, and
        /// a null or empty name returns false.
        /// </summary>
        private static bool IsSafeTableName(string tableName)
        {
            if (string.IsNullOrEmpty(tableName))
            {
                return false;
            }
            foreach (char ch in tableName)
            {
                if (!char.IsLetterOrDigit(ch) && ch != '_' && ch != '.' && ch != '[' && ch != ']')
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Common database error evaluation and handling
        /// </summary>
        /// <param name="e">NHibernate exception (in case of Tunneled/packaged exceptions ADOExceptions handled elsewhere)</param>
        /// <param name="doLogging">bool doLogging</param>
        private void CheckAndMaybeThrowDBConnectionOrFullException(Exception e, bool doLogging)
        {
            // Every call is logged at Debug, whether or not it is translated. When neither test
            // below matches, the method returns without throwing, and the caller goes on to log
            // and rethrow the original exception.
            Common.LocksmithLog.ServiceLogger.Debug("CheckAndMaybeThrowDBConnectionOrFullException: " + e.ToString());

            #region  FULL DATABASE

            // Only the direct inner exception is read. A message nested deeper is not examined.
            string innerMessage = string.Empty;
            if (e.InnerException != null)
            {
                innerMessage = e.InnerException.Message.ToString();
            }
            string message = e.Message.ToString();
            // Matching is a case-sensitive substring test on both the outer and the inner message.
            // For example, an inner message containing filegroup is full becomes
            // ExceptionDatabaseFull, with the original exception kept as its inner exception.
            if (message.Contains("Could not allocate space")
                || message.Contains("filegroup is full")
                || message.Contains("insufficient disk space")
                || innerMessage.Contains("insufficient disk space")
                || innerMessage.Contains("Could not allocate space")
                || innerMessage.Contains("filegroup is full"))
            {
                if (doLogging)
                {
                    Common.LocksmithLog.ServiceLogger.Error("DB Full error: " + e.Message.ToString());
                }
                throw new LocksmithCore.ExceptionDatabaseFull(e.Message.ToString(), e);
            }
            #endregion


            #region  DATABASE CONNECTION
            else if (message.Contains("error occurred while establishing a connection")
                || message.Contains("Cannot open database")
                    || innerMessage.Contains("error occurred while establishing a connection")
                    || innerMessage.Contains("Cannot open database"))
            {
                // A message containing Cannot open database, outer or inner, becomes
                // ExceptionDatabaseConnection. The full-database test runs first, so a message
                // that matches both kinds is reported as full.
                if (doLogging)
                {
                    Common.LocksmithLog.ServiceLogger.Error("DB connection error: " + e.Message.ToString());
                }
                throw new LocksmithCore.ExceptionDatabaseConnection("DB connection error: " + e.Message.ToString(), e);
            }
            #endregion
        }

        #endregion ------------Private Methods-------------
    }
}
