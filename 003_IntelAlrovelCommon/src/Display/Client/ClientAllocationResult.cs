/*
 * Result of a client view allocation: a success flag, the result kind and the allocated view.
 */
using System;
using Intel.Alrovel.Common.Module.Common;

namespace Intel.Alrovel.Common.Display.Client
{
    public class ClientAllocationResult : MarshalByRefObjectBase
    {
        public Boolean Success { get; set; }
        public ClientAllocationResultType ResultType { get; set; }
        public ClientDisplayView AllocatedView { get; set; }
    }
}
