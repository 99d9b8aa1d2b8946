/*
 * Declares the delegate shapes for per-item worker and exception callbacks taking a state object
 * and a ThreadWorker, and endpoint-watch owner usage codes.
 */
using System;
using System.Data.SqlClient;
using lorrevia.com.Bridge.Common;
using lorrevia.com.UCS.Common;
using lorrevia.com.UCS.NTService;

namespace lorrevia.com.UCS.Watch
{
    public delegate void ActionWorker(object inState, ThreadWorker inThreadWorker);
    public delegate void ExceptionWorker(Exception inException, object inState, ThreadWorker inThreadWorker);

    public enum EndpointWatchUseOwnerTypeCode
    {
        Check = 10,
        Filter = 20
    }
}
