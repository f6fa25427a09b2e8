using SharedTask;
using System;

namespace DataObjects
{
    public class ScheduledTask : TaskBase
    {
        public ScheduledTask()
        {
        }

        public ScheduledTask(TaskBase o) : base(o)
        {
        }

        public ScheduledTask(ScheduledTask o) : base(o)
        {
        }

        /// <summary>
        /// When chunking this strips out the queryfilter that would 
        /// select the same stuff over and over
        /// </summary>
        public void ResetForChunking()
        {
            // Only the device and group selection is cleared, so later chunks are not limited to
            // the same devices again. The policy reference and any other filter fields stay as
            // they are.
            this.QueryFilterDevice.ClearDeviceIDs();
            this.QueryFilterDevice.GroupID = Guid.Empty;
            this.QueryFilterDevice.GroupName = String.Empty;
        }

        /// <summary>
        /// does something.  Must be overridden in sub types.
        /// </summary>
        /// <returns></returns>
        public virtual Boolean ProcessTask()
        {
            // Run the Task.
            return true;
        }

        /// <summary>
        /// does a referential integrity test to verify that we have a good ID should check 
        /// against stuff like Guid.Empty
        /// </summary>
        /// <returns></returns>
        public virtual Boolean HasValidPolicyID()
        {
            Boolean valid = false;
            if (this.QueryFilterDevice != null && this.QueryFilterDevice.PolicyRef != null)
            {
                // A missing filter or a missing policy reference counts as invalid, as does a
                // policy database reference equal to Guid.Empty.
                valid = !this.QueryFilterDevice.PolicyRef.PolicyDBRef.Equals(Guid.Empty);
            }
            return valid;
        }
        public virtual Boolean IsWaitingForProcessingOrBeingProcessed()
        {
            Boolean waitingOrBeingProcessed = false;
            if (this.State == Common.State.Active)
            {
                // PROCESSED counts here too, so a finished task that is still Active reports true.
                // Any state other than Active always gives false.
                if (this.Status == TaskStatus.READYTOPROCESS || this.Status == TaskStatus.PROCESSING || this.Status == TaskStatus.PROCESSED)
                {
                    waitingOrBeingProcessed = true;
                }
            }
            return waitingOrBeingProcessed;
        }
    }
}
