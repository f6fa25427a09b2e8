/*
 * Holds a set of serial numbers as a persisted data object whose stored content is an XML string
 * of SerialNumber elements. Setting Entries truncates the text, then FromXML clears an in-memory
 * dictionary and refills it with the trimmed, de-duplicated values that TryGetSerialNumbers finds.
 * Reading Entries rebuilds the XML from that dictionary through ToXML, so the text read back can
 * differ from the text written. Contains and RemoveIfPresent act on the dictionary only. Save
 * hands the object to the base class and, on a stale-data error, reloads the stored copy, copies
 * this data onto it and retries.
 */
using Common;
using LocksmithCore;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using EapXmlRepository;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Xml;

namespace DataObjects
{

    /// <summary>
    /// List of allowed serial numbers
    /// </summary>
	public class SerialNumberFilters : BaseDataObjects
	{
        public const string SerialNumberElement = "SerialNumbers/SerialNumber";

        /// <summary>
        /// Field initializers run before this body, so the default entries text is parsed; it has
        /// no SerialNumber elements, so the filter starts empty.
        /// </summary>
        public SerialNumberFilters()
		{
			FromXML(this.entries);
        }

		/// <summary>
		/// Copies ID, version, state and entries from o; the entries pass through o's ToXML and
		/// this object's FromXML, so the dictionary is rebuilt rather than shared.
		/// </summary>
		public SerialNumberFilters(SerialNumberFilters o)
		{
			CopyFrom(o, true);
        }

        /// <summary>
        /// Builds XML from the dictionary keys in enumeration order; keys A and B give
        /// &lt;SerialNumbers&gt;&lt;SerialNumber&gt;A&lt;/SerialNumber&gt;&lt;SerialNumber&gt;B&lt;/SerialNumber&gt;&lt;/SerialNumbers&gt;.
        /// </summary>
        public string ToXML()
        {
            string version = "1.0";
            string encoding = "UTF-8";

            XmlDocument shutCastList = new XmlDocument();                  // now create the document!

            XmlDeclaration declaration = shutCastList.CreateXmlDeclaration(version, encoding, null);    // create an XML declaration with version encoding and standalone mode

            shutCastList.AppendChild(declaration);              // append the declaration to the document

            XmlElement node;
            XmlElement baseNode = shutCastList.CreateElement("SerialNumbers");
            shutCastList.AppendChild(baseNode);
            foreach (KeyValuePair<string, string> entry in this.serialNumberFilter)
            {
                node = shutCastList.CreateElement("SerialNumber");
                node.InnerText = entry.Key;
                baseNode.AppendChild(node);
            }

            // Only the root element's markup is returned, so the declaration appended to the
            // document is not part of the result.
            return baseNode.OuterXml;
        }

        public void Clear()
        {
            this.serialNumberFilter.Clear();
        }

        /// <summary>
        /// Replaces the whole filter: the dictionary is cleared before parsing, so if parsing
        /// throws the filter is left empty while the exception is logged and rethrown.
        /// </summary>
        public void FromXML(string xml)
		{
			try
			{
                this.serialNumberFilter.Clear();
                List<String> serialNumbers = null;
                if (TryGetSerialNumbers(xml, out serialNumbers))
                {
                    foreach (string sn in serialNumbers)
                    {
                        // Values are compared after trimming, so " X " and "X" in the same XML
                        // give one entry.
                        if (!this.serialNumberFilter.ContainsKey(sn))
                        {
                            this.serialNumberFilter.Add(sn, sn);
                        }
                    }
                }
			}
			catch(Exception e)
			{
				LocksmithLog.ServiceLogger.Error("SerialNumberFilters -  LoadFromDB - Unexpected Error: " +  e.Message);
				throw;
			}
        }

        /// <summary>
        /// try the get the serialnumbers from the string xml.
        ///  returns false and sets serialNumber to null if there are no serialnumbers found or something went wrong
        /// </summary>
        /// <param name="xml"></param>
        /// <param name="serialNumbers"></param>
        /// <returns></returns>
        public bool TryGetSerialNumbers(string xml, out List<String> serialNumbers)
        {
            bool result;
            var document = EapXml.LoadXDocumentNoValidate(xml);
            serialNumbers = new List<string>();

            // The descendant axis matches SerialNumber children of a SerialNumbers element at any
            // depth, not only under the root.
            foreach (var snElement in document.XPathSelectElements("//SerialNumbers/SerialNumber"))
            {
                serialNumbers.Add(snElement.Value.Trim());
            }

            if (serialNumbers.Count > 0)
            {
                result = true;
            }
            else
            {
                // An empty result is reported as null rather than an empty list, so callers must
                // check the return value before touching the list.
                serialNumbers = null;
                result = false;
            }

            return result;
        }

        public bool Contains(string serialNumber)
        {
            return serialNumberFilter.ContainsKey(serialNumber);
        }

        /// <summary>
        /// Returns true only when the serial number was present and is now gone; the entries field
        /// is not changed, since Entries reads the dictionary.
        /// </summary>
        public bool RemoveIfPresent(string serialNumber)
        {
            bool wasRemoved = false;
            if(Contains(serialNumber))
            {
                serialNumberFilter.Remove(serialNumber);
                wasRemoved = true;
            }
            return wasRemoved;
        }

		/// <summary>
		/// With copyVersionFlag false this object keeps its own DBVersion, which Save relies on
		/// when it copies unsaved data onto a freshly read copy.
		/// </summary>
		virtual public void CopyFrom(SerialNumberFilters o, Boolean copyVersionFlag)
		{
			this.id = o.ID;
			if (copyVersionFlag)
				this.dbVersion = o.DBVersion;
			this.state = o.State;
            this.Entries = o.Entries;
        }

      	/// <summary>
      	/// Hashing and equality use only ID, so two instances with the same ID but different serial
      	/// numbers are equal; Equals also requires the exact same runtime type.
      	/// </summary>
      	public override int GetHashCode()
		{
			return this.ID.GetHashCode();
		}

		public override bool Equals(object o)
		{
			if (o == null)
				return false;
			if (this.GetType() != o.GetType())
				return false;
			if (! this.ID.Equals(((SerialNumberFilters)o).ID))
				return false;
			return true;
        }

        public override void Save()
		{
			Save(this, 0);
        }


        /// <summary>
        /// Saves it and if the save gets a stale data exception it 
        ///  retries up to three times, when successful it  logs a recovery.
        /// </summary>
        /// <exception cref="ExceptionDatabaseConnection">ExceptionDatabaseConnection</exception>
        /// <exception cref="ExceptionDatabaseFull">ExceptionDatabaseFull</exception> 
        virtual public void Save(SerialNumberFilters o, int cnt)
        {
            // Attempts run with cnt 0, 1 and 2: a stale-data error at cnt 0 or 1 reloads the
            // stored object and saves again with cnt plus one, so at most three attempts are made;
            // at cnt 2 the error goes to the service log and the Windows event log and is
            // rethrown.
            try
            {
                base.Save(o);
                if (cnt > 0)
                {
                    String message = "*** Successful recovered from Database Stale Data error - saving SerialNumberFilters: " +  o.ID.ToString(); // this is document id
                    LocksmithLog.ServiceLogger.Debug(message);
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
                // A new DBSession is assigned before the reload so the reload and retry run in a
                // fresh session.
                o.DB = new DBSession();

                if (cnt < 2)
                {
                    String msg = "Warning - Database Stale Data error saving " + "SerialNumberFilters" + " object :"  + o.ID.ToString() + ": to database (Retry# " + cnt  + ") Reason: " + e.Message;
                    LocksmithLog.ServiceLogger.Warn(msg);
                    SerialNumberFilters so = (SerialNumberFilters)Get(o.ID, typeof(SerialNumberFilters));
                    // When the stored copy is Deleted or ForReplication nothing is saved and the
                    // stale-data exception is not rethrown.
                    if (so.State != Common.State.Deleted && so.State != Common.State.ForReplication)
                    {
                        so.CopyFrom(o, false);
                        this.Save(so, cnt = cnt + 1);
                    }
                }
                else
                {
                    String msg = "Error saving " + "SerialNumberFilters" + " object :" + o.ID + ": to database - Exception Database Stale Data.  Reason: " + e.Message;
                    LocksmithLog.ServiceLogger.Error(msg);
                    EventLog.WriteEntry("IXVEVO JetAdvantage Security Manager", msg, EventLogEntryType.Error);
                    throw;
                }
            }
        }

        virtual public Guid ID
        {
            get { return id; }
            set { id = value; }
        }

        virtual public long DBVersion
        {
            get { return dbVersion; }
            set { dbVersion = value; }
        }

        virtual public Common.State State
        {
            get { return state; }
            set { state = value; }
        }

        /// <summary>
        /// Entries
        /// </summary>
        virtual public string Entries
        {
            get
            {
                return ToXML();
            }
            set
            {
				// Input is cut to 5,000,000 characters before parsing, then the dictionary is
				// rebuilt from the cut text.
				this.entries = this.TruncateString(5000000, value, true, "SerialNumbers ");
                FromXML(this.entries);
            }
        }

        private System.Guid id;
        private long dbVersion;
        private Common.State state = Common.State.Active;
        private System.Collections.Generic.Dictionary<string, string> serialNumberFilter = new System.Collections.Generic.Dictionary<string, string>();
        /// <summary>
        /// Holds the last text given to Entries after truncation; reads of Entries never return it,
        /// only ToXML output.
        /// </summary>
        private string entries = "<SerialNumbers></SerialNumbers>";
	}
}
