/*
 * TaskInfo tracks a running task: its name, ID, start time, status, the thread running it and the
 * TaskBase it wraps. The main constructor takes the ID from the TaskBase, records the start time
 * and marks the task running. Most properties read and write under one private lock object, while
 * TaskType and TaskProcessingStep pass straight through to the wrapped TaskBase. Equality and
 * hashing use only the thread.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Threading;

using Common;

namespace DataObjects
{
	/// <summary>
	/// TaskInfo
	/// </summary>
	/// <remarks>
    /// This object holds status about the task being performed - the status will be updated continously as the task continues on
	/// </remarks>
	public class TaskInfo
	{
		#region Properties

		//Defaults for Member variables
		private Guid guid;

		//Private Properties
		private TaskStatus status = TaskStatus.Unknown;			
		private DateTime startTime;
		private string name = String.Empty;
		private Thread thread;
		private TaskBase taskBase;
		/// <summary>
		/// A single lock shared by every locked accessor, so a reader sees a whole value while
		/// another thread updates the task.
		/// </summary>
		private object taskInfoSyncObject = new object();
        #endregion Properties


        #region Construction	


        public TaskInfo()
		{
            //Do nothing
		}

		/// <summary>
		/// taskBase_in must be non-null because its ID is read here; startTime uses local time.
		/// </summary>
		public TaskInfo(string taskName, Thread thread_in, TaskBase taskBase_in)
		{
			this.name = taskName;
			this.guid = taskBase_in.ID;
			this.startTime = System.DateTime.Now;
			this.status = TaskStatus.Running;         
			this.thread = thread_in;
			this.taskBase = taskBase_in;

            
        }

        /// <summary>
        /// Reads each of o's values through its locked properties one at a time, so the copy is not
        /// one atomic snapshot of o; StartTime is copied here even though it has no setter.
        /// </summary>
        public void CopyFrom(TaskInfo o)
        {
            this.name = o.Name;
            this.guid = o.Guid;
            this.startTime = o.StartTime;
            this.status = o.Status;
            this.thread = o.Thread;
            this.taskBase = o.TaskBase;
        }

        #endregion Construction
        #region Thread Locked Constructs



        //Public Properties
        public TaskBase TaskBase
        {
            get
            {
                lock (this.taskInfoSyncObject)
                {
                    return this.taskBase;
                }
            }
            set
            {
                lock (this.taskInfoSyncObject)
                {
                    this.taskBase = value;
                }
            }
        }

        public override bool Equals(object o)
        {
            if ((o == null) || (this.GetType() != o.GetType()))
            {
                return false;
            }

            TaskInfo taskInfo = (TaskInfo)o;

            // object.Equals treats two null threads as equal and otherwise defers to the Thread
            // instances, so entries for the same thread match whatever their name or status.
            if (!object.Equals(this.thread, taskInfo.thread))
            {
                return false;
            }

            return true;
        }

        public override int GetHashCode()
		{
			// A null thread hashes to 0, consistent with Equals treating two null threads as
			// equal.
			int result = this.thread == null ? 0 : this.thread.GetHashCode();
			return result;
		}

		public string Name
		{
			get
			{
				lock (this.taskInfoSyncObject)
				{
					return this.name;
				}
			}
			set
			{
				lock (this.taskInfoSyncObject)
				{
					this.name = value;
				}
			}
		}

		public Guid Guid
		{
			get
			{
				lock (this.taskInfoSyncObject)
				{
					return this.guid;
				}
			}
			set
			{
				lock (this.taskInfoSyncObject)
				{
					this.guid = value;
				}
			}
		}

		public TaskType TaskType
		{
			get
			{
				lock (this.taskInfoSyncObject)
				{
					// Needs a TaskBase: on an instance from the parameterless constructor taskBase
					// is null and this access throws.
					return this.taskBase.TaskType;
				}
			}
			set
			{
				lock (this.taskInfoSyncObject)
				{
					this.taskBase.TaskType = value;
				}
			}
		}

		public TaskProcessingStep TaskProcessingStep
		{
			get
			{
				lock (this.taskInfoSyncObject)
				{
					return this.taskBase.TaskProcessingStep;
				}
			}
			set
			{
				lock (this.taskInfoSyncObject)
				{
					this.taskBase.TaskProcessingStep = value;
				}
			}
		}

		public DateTime StartTime
		{
			// Unlocked and read-only; the value is fixed by the constructor or by CopyFrom.
			get
			{
				return startTime;
			}
		}

		public TaskStatus Status
		{
			get
			{
				lock (this.taskInfoSyncObject)
				{
					return this.status;
				}
			}
			set
			{
				lock (this.taskInfoSyncObject)
				{
					this.status = value;
				}
			}
		}

		public Thread Thread
		{
			get
			{
				lock (this.taskInfoSyncObject)
				{
					return this.thread;
				}
			}
			set
			{
				lock (this.taskInfoSyncObject)
				{
					this.thread = value;
				}
			}
		}        
        #endregion Thread Locked Constructs
    }
}
