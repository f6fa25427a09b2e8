/*
 * Base class for objects persisted through DBSession. Each instance keeps one session that its
 * Save and Delete overloads reuse, creating it if the field is null. Connection and database-full
 * errors are rethrown with the session left open. Any other failure closes the session, sets the
 * field to null and rethrows, so the next call starts a new session. The static Get methods open a
 * session per call and close it in finally. The class also offers string length guards, address
 * checks, and pass-through encryption helpers that supply DataKeys values to
 * LocksmithCore.DataProtection.
 */
using System;
using System.Collections.Generic;
using NHibernate;


#region Comments

#endregion //end Comments

namespace DataObjects
{
    #region DataObjects

    public class BaseDataObjects
    {
        /// <summary>
        /// Shared by every instance-level Save and Delete overload; a null value here means the
        /// next such call creates a new session.
        /// </summary>
        private DBSession db = new DBSession();
        /// <summary>
        /// Twelve hex digits with no separators, so a colon- or dash-separated address fails the
        /// length check.
        /// </summary>
        const int MAC_ADDRESS_LENGTH = 12;

        public BaseDataObjects()
        {
        }

        /// <summary>
        /// Subclasses assign a new session here to drop one that raised a stale-data error, as
        /// AssessmentValue.Save and Connection.Save do before retrying.
        /// </summary>
        public virtual DBSession DB
        {
            get { return db; }
            set { db = value; }
        }

        #region Get and Save

        /// <summary>
        /// Opens a session only for this read and closes it in finally, after the return value has
        /// been evaluated, so the caller receives an object whose session is already closed.
        /// </summary>
        public static object Get(Guid id, System.Type type)
        {
            DBSession db = null;

            try
            {
                db = new DBSession();
                return db.ReadByID(type, id);
            }
            catch (LocksmithCore.ExceptionDatabaseConnection)
            {
                // Connection failures propagate without being logged here.
                throw;
            }
            catch (LocksmithCore.ExceptionNotFound e)
            {
                // Not-found is logged twice, at debug level with type and message and at error
                // level with the ID only, then rethrown so callers such as AssessmentValue.Save
                // can catch ExceptionNotFound.
                string err = "Error getting object from database, not found ID = " + id + " " + type.ToString() + ".  Reason: " + e.Message;
                Common.LocksmithLog.ServiceLogger.Debug(err);

                string err1 = "Error getting object from database, not found ID = " + id;
                Common.LocksmithLog.ServiceLogger.Error(err1);
                
                throw;
            }
            catch (Exception e)
            {
                // e.ToString() includes the exception type and stack trace, unlike the not-found
                // branch, which logs only e.Message.
                string err = "Error getting object from database, not found ID = " + id + " " + type.ToString() + ".  Reason: " + e.ToString();
                Common.LocksmithLog.ServiceLogger.Debug(err);

                string err1 = "Error getting object from database, not found ID = " + id;
                Common.LocksmithLog.ServiceLogger.Error(err1);
                
                throw;
            }
            finally
            {
                if (db != null)
                {
                    db.CloseSession();
                }
            }
        }


        /// <summary>
        /// Looks up by two property/value pairs, with the same open-read-close session lifecycle as
        /// the ID lookup.
        /// </summary>
        public static object Get(Type type, string propertyName1, object propertyValue1, string propertyName2, object propertyValue2)
        {
            DBSession db = null;
            try
            {
                db = new DBSession();
                return db.Get(type, propertyName1, propertyValue1, propertyName2, propertyValue2);
            }
            catch (LocksmithCore.ExceptionDatabaseConnection)
            {
                throw;
            }
            catch (Exception e)
            {
                string err = "Error Get 2 properities (Static) from database: Reason: " + e.ToString();
                Common.LocksmithLog.ServiceLogger.Error(err);
                throw;
            }
            finally
            {
                if (db != null)
                {
                    db.CloseSession();
                }
            }
        }

        /// <summary>
        /// Persists this object through the instance session.
        /// </summary>
        public virtual void Save()
        {
            try
            {
                if (db == null)
                {
                    db = new DBSession();
                }
                db.Save(this);
            }
            catch (LocksmithCore.ExceptionDatabaseConnection)
            {
                throw;
            }
            catch (LocksmithCore.ExceptionDatabaseFull)
            {
                throw;
            }
            catch (Exception e)
            {
                // Stale-data and other unexpected errors arrive here; closing and clearing the
                // session makes the following call use a new one.
                if (db != null)
                {
                    db.CloseSession();
                    db = null;
                }
                string err = "Error saving object to database.  Reason: " + e.ToString();
                Common.LocksmithLog.ServiceLogger.Debug(err);
                throw;
            }
        }
      
        /// <summary>
        /// Saves o through this instance's session, not o's own, which lets a subclass save a
        /// freshly read copy using the caller's session.
        /// </summary>
        public virtual void Save(object o)
        {
            try
            {
                if (db == null)
                {
                    db = new DBSession();
                }
                db.Save(o);
            }
            catch (LocksmithCore.ExceptionDatabaseConnection)
            {
                throw;
            }
            catch (LocksmithCore.ExceptionDatabaseFull)
            {
                throw;
            }
            catch (Exception e)
            {
                if (db != null)
                {
                    db.CloseSession();
                    db = null;
                }
                string err = "Error saving object to database.  Reason: " + e.ToString();
                Common.LocksmithLog.ServiceLogger.Debug(err);
                throw;
            }
        }

        /// <summary>
        /// Hands the whole list and batch size to DBSession.Save; failures follow the same
        /// close-and-clear rule as the single-object saves.
        /// </summary>
        public virtual void Save(List<object> oList, int batchSize)
        {
            try
            {
                if (db == null)
                {
                    db = new DBSession();
                }
                db.Save(oList, batchSize);
            }
            catch (LocksmithCore.ExceptionDatabaseConnection)
            {
                throw;
            }
            catch (LocksmithCore.ExceptionDatabaseFull)
            {
                throw;
            }
            catch (Exception e)
            {
                if (db != null)
                {
                    db.CloseSession();
                    db = null;
                }
                string err = "Error saving object to database.  Reason: " + e.ToString();
                Common.LocksmithLog.ServiceLogger.Debug(err);
                throw;
            }
        }

        #endregion

        #region Delete

        /// <summary>
        /// Deletes this object; unlike Save, only connection errors skip the session reset, so a
        /// database-full error also closes and clears the session.
        /// </summary>
        public virtual void Delete()
        {
            try
            {
                if (db == null)
                {
                    db = new DBSession();
                }
                db.Delete(this);
            }
            catch (LocksmithCore.ExceptionDatabaseConnection)
            {
                throw;
            }
            catch (Exception e)
            {
                if (db != null)
                {
                    db.CloseSession();
                    db = null;
                }
                string err = "Error deleting object from database.  Reason: " + e.ToString();
                Common.LocksmithLog.ServiceLogger.Error(err);
                throw;
            }
        }

        /// <summary>
        /// The empty defaults for column and dataValue and the deleteMatching flag are passed
        /// unchanged to DBSession.DeleteAll.
        /// </summary>
        public virtual void DeleteAll(string objectName, string column = "", string dataValue = "",bool deleteMatching=true)
        {
            try
            {
                if (db == null)
                {
                    db = new DBSession();
                }
                db.DeleteAll(objectName,column,dataValue,deleteMatching);
            }
            catch (LocksmithCore.ExceptionDatabaseConnection)
            {
                throw;
            }
            catch (Exception e)
            {
                if (db != null)
                {
                    db.CloseSession();
                    db = null;
                }
                string err = "Error deleting object from database.  Reason: " + e.ToString();
                Common.LocksmithLog.ServiceLogger.Error(err);
                throw;
            }
        }
        #endregion

        /// <summary>
        /// Closes the session but leaves the field set, so later Save or Delete calls do not create
        /// a new session on their own.
        /// </summary>
        public virtual void ClearDBSession()
        {
            if (db != null)
            {
                db.CloseSession();
            }
        }
        
        /// <summary>
        /// A string of length equal to maxSize is returned unchanged; for example, with maxSize 20,
        /// a 25-character value either throws ExceptionDatabase or, when throwException is false,
        /// is logged in full and cut to its first 20 characters.
        /// </summary>
        public virtual string TruncateString(int maxSize, string inputStr, bool throwException, string objName)
        {
            if (inputStr.Length <= maxSize)
            {
                return inputStr;
            }
            
            if (throwException == true)
            {
                throw new LocksmithCore.ExceptionDatabase("Object's size it too small for DB: " + objName);
            }
            else
            {
                string err = "Warning - Truncated DB string object - " + objName + " -orginal: " + inputStr;
                Common.LocksmithLog.ServiceLogger.Error(err);
                return inputStr.Substring(0, maxSize);
            }
        }

        /// <summary>
        /// Same length rule as TruncateString, but the log line omits the input, which keeps values
        /// such as the AssessmentValue label XML out of the log.
        /// </summary>
        public virtual string TruncateStringForPassWord(int maxSize, string inputStr, bool throwException, string objName)
        {
            if (inputStr.Length <= maxSize)
            {
                return inputStr;
            }
            
            if (throwException == true)
            {
                throw new LocksmithCore.ExceptionDatabase("Object's size it too small for DB: " + objName);
            }
            else
            {
                string err = "Warning - Truncated DB string object - " + objName + " -orginal: ";

                Common.LocksmithLog.ServiceLogger.Error(err);
                return inputStr.Substring(0, maxSize);
            }
        }

        /// <summary>Validates the network mac address
        /// </summary>
        /// <param name="address">Mac address to be validated</param>
        /// <returns>true for validated mac address and false for invalid
        /// </returns>
        public bool IsMacAddressValid(string address)
        {
            // A null or empty address is rejected before Trim is called.
            if (address == null || address.Equals(string.Empty))
            {
                return false;
            }

            // Surrounding whitespace is ignored; Uri.IsHexDigit accepts both upper- and lower-case
            // hex, so " 00a1B2c3D4e5 " passes.
            string macAddress = address.Trim();
            if (macAddress.Length != MAC_ADDRESS_LENGTH)
            {
                return false;
            }

            foreach (char c in macAddress)
            {
                if (!Uri.IsHexDigit(c))
                {
                    return false;
                }
            }

            return true;
        }

        public bool IsHostNameValid(string address)
        {
            if (address == null || address.Equals(string.Empty))
            {
                return false;
            }
            
            // Uri.CheckHostName returns Unknown for anything that is not a DNS name or an IPv4 or
            // IPv6 literal.
            return !(Uri.CheckHostName(address) == UriHostNameType.Unknown);
        }

        public bool IsIpAddressValid(string address)
        {
            try
            {
                if (address == null || address.Equals(string.Empty))
                {
                    return false;
                }
             
                // The parsed value is discarded; only whether Parse throws FormatException
                // matters.
                System.Net.IPAddress ipAddress= System.Net.IPAddress.Parse(address);
                return true;
            }

            catch (FormatException)
            {
                return false;
            }
        }
      

        public string DecryptData(string valueIn)
        {
            try
            {
                // Uses the static passphrase and salt from DataKeys; the failure is logged with
                // its full text and rethrown.
                return Decrypt(valueIn, DataKeys.StaticPassPhrase, DataKeys.StaticSaltValue, "DataValue", true);
            }
            catch (Exception e)
            {

                string err = "Error - Decrypt: DataValue " + e.ToString();
                Common.LocksmithLog.ServiceLogger.Error(err);
                throw;
            }
        }

        public string EncryptData(string valueIn)
        {
            try
            {
                // Counterpart of DecryptData with the same DataKeys passphrase and salt, so text
                // encrypted here can be read back by DecryptData.
                return Encrypt(valueIn, DataKeys.StaticPassPhrase, DataKeys.StaticSaltValue, "DataValue", true);
            }
            catch (Exception e)
            {

                string err = "Error - Decrypt: DataValue " + e.Message;
                Common.LocksmithLog.ServiceLogger.Error(err);

                throw e;

            }
        }

        public string Decrypt(string cipherText, string passPhrase, string saltValue, string debugInfo, bool logData)
        {
            // Forwards the ciphertext, passphrase and salt to DataProtection.Decrypt.
            return LocksmithCore.DataProtection.Decrypt(cipherText, passPhrase, saltValue);
        }

        public string Encrypt(string plainText, string passPhrase, string saltValue, string debugInfo, bool logData)
        {
            // Forwards the plaintext, passphrase and salt to DataProtection.Encrypt.
            return LocksmithCore.DataProtection.Encrypt(plainText, passPhrase, saltValue);
        }


        public string DecryptUsingDPAPI(string cipherText, string debugInfo, bool logData)
        {
            // The DPAPI variants take entropy from DataKeys.StaticEntropy instead of a passphrase
            // and salt, and forward debugInfo and logData.
            return LocksmithCore.DataProtection.DecryptUsingDPAPI(cipherText, DataKeys.StaticEntropy, debugInfo, logData);
        }

        public string EncryptUsingDPAPI(string plainText, string debugInfo, bool logData)
        {
            return LocksmithCore.DataProtection.EncryptUsingDPAPI(plainText, DataKeys.StaticEntropy, debugInfo, logData);
        }

    }
    #endregion
}
