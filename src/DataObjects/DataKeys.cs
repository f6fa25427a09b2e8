/*
 * Holds the pass phrase, salt value and entropy used with DataProtection, in both plain and
 * encoded form. The fields behind these values are static, so every instance and the static
 * accessors share one set: setting PassPhrase on any instance changes what StaticPassPhrase
 * returns everywhere. The encoded strings are what the mapped properties expose for storage, while
 * StaticEntropy derives a fixed-length key from the configured entropy. A save is expected once
 * after install or upgrade, and a stale-data conflict is logged and returns null instead of being
 * retried.
 */
using System;
using System.Collections.Generic;
using Common;
using LocksmithCore;
using NHibernate;

namespace DataObjects
{
    public class DataKeys : BaseDataObjects
    {
        private long dbVersion;
        private Guid id = Guid.Empty;
        /// <summary>
        /// Static, unlike id and dbVersion, so the value lasts for the life of the process and is
        /// shared by all instances.
        /// </summary>
        protected static string passPhrase = string.Empty;
        
        // if we change the entropy - we are going to be stuck with older encrypted data - need a way to convert or decrypt it
        protected static byte[] entropy = null;
        /// <summary>
        /// XML text of an EntropyConfig; the entropy field holds the bytes parsed from it.
        /// </summary>
        protected static string StrEntropy = string.Empty;
        protected static string saltValue = string.Empty;
        protected static string passPhraseEncrypted = string.Empty;
        protected static string saltValueEncrypted = string.Empty;

        #region constructors

        private State state = State.Active;

        public DataKeys()
        {
        }

        public DataKeys(DataKeys o)
        {
            CopyFrom(o, true);
        }

        /// <summary>
        /// Reads PassPhrase and SaltValue through o's getters, which decode the shared encoded
        /// statics, and assigns the plain statics directly, so the encoded statics are left as they
        /// are.
        /// </summary>
        public virtual void CopyFrom(DataKeys o, bool copyVersionFlag)
        {
            id = o.ID;
            if (copyVersionFlag)
            {
                dbVersion = o.DBVersion;
            }
            passPhrase = o.PassPhrase;
            saltValue = o.SaltValue;
        }

        #endregion constructors

        #region methods

        /// <summary>
        /// Hash and equality both use ID alone, so objects equal by Equals share a hash code.
        /// </summary>
        public override int GetHashCode()
        {
            return ID.GetHashCode();
        }

        public override bool Equals(object o)
        {
            if (o == null || GetType() != o.GetType())
            {
                return false;
            }
            if (!(ID.Equals(((DataKeys)o).ID)))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the saved object, or null when a stale-data conflict occurred.
        /// </summary>
        public object SaveWithReturn()
        {
            return Save(this, 0);
        }

        /// <summary>
        /// Logs a warning on every call before saving, and the result is discarded.
        /// </summary>
        public override void Save()
        {
            LocksmithLog.ServiceLogger.Warn("DataKeys - Saving DataKeys - this should only happend once right after Install or Upgrade");
            Save(this, 0);
        }

        /// <summary>
        /// Connection and database-full errors propagate. A stale-data error is logged to the
        /// service log and the event log and becomes a null result, with no reload or retry. cnt
        /// only changes the log text, and only when above zero.
        /// </summary>
        public virtual object Save(DataKeys o, int cnt)
        {
            String strMsg;
            object retObject;
            try
            {
                base.Save(o);
                if (cnt > 0) // worked after retry - log it
                {
                    strMsg = "*** Successful recovered from Database Stale Data error - saving Keys: " + o.ID.ToString();
                    LocksmithLog.ServiceLogger.Debug(strMsg);
                }

                retObject = o;

            }
            catch (ExceptionDatabaseConnection)
            {
                throw;
            }
            catch (ExceptionDatabaseFull)
            {
                throw;
            }
            catch (ExceptionDatabaseStaleData)
            {
                strMsg = "DataKeys - ***** Error Saving DataKeys - ExceptionDatabaseStaleData - this should NOT happend - only SAVE once right after install";
                LocksmithLog.ServiceLogger.Error(strMsg);
                System.Diagnostics.EventLog.WriteEntry("IXVEVO JetAdvantage Security Manager", strMsg, System.Diagnostics.EventLogEntryType.Error);
                retObject = null;
            }

            return retObject;
        }

        #endregion methods

        #region properties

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

        public virtual String PassPhrase
        {
            get
            {
                // Decodes the shared encoded value on every read and caches the plain result in
                // the static field.
                passPhrase = DataProtection.DeObfuscate(passPhraseEncrypted);
                return passPhrase;
            }
            set
            {
                //save as a Encrypt String to be called in the Dal
                passPhraseEncrypted = DataProtection.Obfuscate(value);
                // Both forms are stored: the encoded one for persistence, and the plain one for
                // StaticPassPhrase.
                passPhrase = value;
            }
        }

        public virtual String SaltValue
        {
            get 
            {
                saltValue = DataProtection.DeObfuscate(saltValueEncrypted);
                return saltValue;
            }
            set
            {
                //save as a Encrypt String to be called in the Dal
                saltValueEncrypted = DataProtection.Obfuscate(value);
                saltValue = value;
            }
        }


        /// <summary>
        /// Exposes the encoded static directly. Setting it, for example when the row is loaded,
        /// does not refresh the plain static, which the static getters decode only while it is
        /// empty.
        /// </summary>
        public virtual String PassPhraseEncrypted
        {
            get { return passPhraseEncrypted; }
            set { passPhraseEncrypted = value; }
        }

        public virtual String SaltValueEncrypted
        {
            get { return saltValueEncrypted; }
            set { saltValueEncrypted = value; }
        }

        public static String StaticPassPhrase
        {
            get
            {
                // Decodes only while the cached plain value is null or empty; after that the cache
                // is returned even if the encoded value changes.
                if (String.IsNullOrEmpty(passPhrase))
                {
                    passPhrase = DataProtection.DeObfuscate(passPhraseEncrypted);
                }

                return passPhrase;
            }
        }

        public static String StaticSaltValue
        {
            get
            {
                if (String.IsNullOrEmpty(saltValue))
                {
                    saltValue = DataProtection.DeObfuscate(saltValueEncrypted);
                }

                return saltValue;
            }
        }

        /// <summary>
        /// Setting parses the XML into an EntropyConfig and keeps its Entropy bytes. Malformed XML
        /// sets entropy to null, and a null value leaves the previous bytes in place.
        /// </summary>
        public virtual String Entropy
        {
            get
            {
                return StrEntropy;
            }
            set
            {
                StrEntropy = value;
                if (StrEntropy != null)
                {
                    //convert to byte array
                    EntropyConfig config = null;
                    System.IO.StringReader reader = null;
                    try
                    {
                        reader = new System.IO.StringReader(StrEntropy);
                        System.Xml.Serialization.XmlSerializer serMachineConfig = new System.Xml.Serialization.XmlSerializer(typeof(EntropyConfig));
                        config = (EntropyConfig)serMachineConfig.Deserialize(reader);
                    }
                    catch (Exception)
                    {
                        entropy = null;
                    }
                    finally
                    {
                        if (reader != null)
                            reader.Close();
                    }
                    if (config != null)
                        entropy = config.Entropy;
                }
            }
        }


        /// <summary>
        /// Hashes the stored entropy together with a fixed byte block, so callers get a key of
        /// constant length whatever the entropy length.
        /// </summary>
        public static byte[] StaticEntropy
        {
            get
            {
                byte[] entropyWithHardCodedData = AddHardCodedEntropy(entropy);
                return entropyWithHardCodedData;
            }

        }


        /// <summary>
        /// Appends the fixed block after the entropy and returns the SHA-1 hash, which is always 20
        /// bytes. For example, 16 entropy bytes plus the 20-byte block make 36 bytes, hashed down
        /// to 20. A null entropy makes entropy.Length throw a NullReferenceException.
        /// </summary>
        private static byte[] AddHardCodedEntropy( byte[] entropy)
        {
            byte[] hc1 = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
            byte[] entropyWithHardCoded = new byte[entropy.Length + hc1.Length];
            entropy.CopyTo(entropyWithHardCoded,0);
            hc1.CopyTo(entropyWithHardCoded, entropy.Length);
            
            using ( System.Security.Cryptography.SHA1CryptoServiceProvider SHA1= new System.Security.Cryptography.SHA1CryptoServiceProvider())
            {
                return SHA1.ComputeHash(entropyWithHardCoded);
            }

        }

        #endregion methods
    }
}
