/*
 * Query helpers for the data layer, reached through one static instance. Each lookup opens its own
 * DBSession, runs one query filtered to Active rows and closes the session in a finally block, so
 * no session outlives a call. Two further helpers format strings: one joins a list with commas,
 * and one builds a timestamped name for deleted records.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Common;
using LocksmithCore;
using NHibernate;

using System.Xml.XPath;

namespace DataObjects
{
    public class DataObjectsHelper:BaseDataObjects
    {
        /// <summary>
        /// A property path used as a filter column: the ServerDBRef of the object's ServerRef.
        /// </summary>
        const string DB_COLUMN_SERVER_REF = "ServerRef.ServerDBRef";

        /// <summary>
        /// Created once by the static initializer when the class is first used.
        /// </summary>
        private static readonly DataObjectsHelper instance = new DataObjectsHelper();

        #region Static Methods
        public static DataObjectsHelper Instance
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// Joins with commas and no spaces: a, b, c gives "a,b,c". An empty list gives an empty
        /// string, and a null list throws.
        /// </summary>
        public static String BuildStringFromListOfStrings(IList<string> input)
        {
            StringBuilder sb = new StringBuilder();
            int cnt = 0;
            foreach (String s in input)
            {
                if (cnt > 0)
                {
                    sb.Append(",");
                }
                sb.Append(s);
                cnt++;
            }
            return sb.ToString();
        }

        #endregion Static Methods

        public ServerConfig GetServerConfig()
        {
            DBSession session = null;
            ServerConfig serverConfig;

            try
            {
                session = new DBSession();
                // Returns null and logs an error when no active server config exists, so callers
                // must handle null.
                serverConfig = (ServerConfig)session.Get(typeof(ServerConfig), "State", State.Active, false);
                if (serverConfig == null)
                {
                    string strErrMsg = "Error- did not find a Server Config";
                    LocksmithLog.ServiceLogger.Error(strErrMsg);
                }

                return serverConfig;
            }
            finally
            {
                if (session != null)
                    session.CloseSession();
            }
        }

        /// <summary>
        /// Appends the current local time formatted as M/d/yy hh:mm tt, shortening the name so the
        /// result stays under maxLength. With a 16-character suffix and maxLength 40, a
        /// 20-character name gives 36 characters unchanged, while a 30-character name is cut to 30
        /// - (30+16+1-40) = 23 characters, giving 39. A total exactly equal to maxLength is also
        /// cut, to one below it.
        /// </summary>
        public String CreateDeletedName(String currentName, int maxLength)
        {
            String strPostFix = DateTime.Now.ToString("M/d/yy hh:mm tt");
            int postx = strPostFix.Length;
            int len = currentName.Length;

            if (postx + len < maxLength)
            {
                return currentName + strPostFix;
            }

            String prefix = currentName.Substring(0, (len - ((len + postx + 1) - maxLength)));
            return prefix + strPostFix;
        }

        public IList GetDeviceAssessmentLogsForAssessment(Guid assessmentGuid)
        {
            DBSession session = null;
            IList list;

            try
            {
                session = new DBSession();
                // Keeps only Active logs whose AssessmentAndPolicyUniqueID matches the given Guid.
                list = session.GetList(typeof(DeviceAssessmentLog), "State", State.Active, "AssessmentAndPolicyUniqueID", assessmentGuid);
                return list;
            }
            finally
            {
                if (session != null)
                    session.CloseSession();
            }
        }

        public IList GetRecommendationsForAssessment(Guid assessmentGuid)
        {
            DBSession session = null;
            IList list;

            try
            {
                session = new DBSession();
                list = session.GetList(typeof(Recommendation), "State", State.Active, "AssessmentAndPolicyUniqueID", assessmentGuid);
                return list;
            }
            finally
            {
                if (session != null)
                    session.CloseSession();
            }
        }

        public IList GetActiveObjectsWithServerRef(Type type, ServerReference serverRef)
        {
            DBSession session = null;
            IList list;

            try
            {
                session = new DBSession();
                // The type argument picks the mapped class to query; serverRef's ServerDBRef is
                // matched against the ServerRef.ServerDBRef path.
                list = session.GetList(type, "State", State.Active, DB_COLUMN_SERVER_REF, serverRef.ServerDBRef);
                return list;
            }
            finally
            {
                if (session != null)
                    session.CloseSession();
            }
        }

        /// <summary>
        /// server receives the Active Server whose ID matches the value object, or null, and the
        /// return value only says whether one was found. The session is closed before the method
        /// returns.
        /// </summary>
        public bool GetServerMatch(out Server server, BusinessObjects.ServerVO serverVO)
        {
            DBSession session = null;

            try
            {
                session = new DBSession();
                server = (Server)session.Get(typeof(Server), "ID", serverVO.ID,"State",State.Active);
                if (server == null)
                    return false;
                return true;
            }
            finally
            {
                if (session != null)
                    session.CloseSession();
            }
        }



    }
}
