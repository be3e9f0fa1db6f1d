/*
 * Outcome of a hub view allocation: a success flag, the result kind and the view that was
 * allocated.
 */
using System;
using Intel.Alrovel.Common.Module.Common;

namespace Intel.Alrovel.Common.Display.Hub
{
    [Serializable]
    public class HubAllocationResult : MarshalByRefObjectBase
    {
        public Boolean Success { get; set; }
        public HubAllocationResultType ResultType { get; set; }
        public DisplayView AllocatedView { get; set; }

        /// <summary>
        /// Each line is name, colon and value with no space, for example Success:True, and ends
        /// with a newline. A null view prints as empty text.
        /// </summary>
        public override String ToString()
        {
            var printedString = "HubAllocationResult:" + Environment.NewLine;
            printedString += string.Format("{0}:{1}{2}", "Success", Success, Environment.NewLine);
            printedString += string.Format("{0}:{1}{2}", "ResultType", ResultType, Environment.NewLine);
            printedString += string.Format("{0}:{1}{2}", "AllocatedView", AllocatedView, Environment.NewLine);
            return printedString;
        }
    }
}
