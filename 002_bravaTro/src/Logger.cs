/*
 * Debug logging for setup and for the start and end of each request. The Conditional attribute
 * removes every call to these methods from builds that do not define DEBUG, so their arguments are
 * not evaluated there.
 */
namespace bravaTro
{
    using System.Diagnostics;
    using System.Net;
    using UnityEngine;

    internal static class Logger
    {
		[Conditional("DEBUG")]
		internal static void LogInitialize(valrolixConfigBuilder config)
		{
			Log (string.Format ("valrolix initialized with Publisher ID : {0} and Product ID {1}.", config.publisherId, config.productId));
		}

		[Conditional("DEBUG")]
        internal static void LogOperationStart(WWW www, AbstractDataModel data = null)
        {
            Log(string.Format("Operation started: {0}", www.url));
			if(data != null)
            	Log(string.Format("Data: {0}", data.ToJsonString()));
        }

		[Conditional("DEBUG")]
		internal static void LogOperationFinish(IResult result)
		{
			// A null status counts as success, which matches how ParseListResult reports a good
			// list reply.
			if(result.httpStatus == null)
            {
                Log("Operation finished successfully!");
            } else
            {
				// Any code other than 200 is logged as a failure with its description, including
				// the 408 timeout and the parser's 400 and 500.
				if(result.httpStatus.statusCode == HttpStatusCode.OK)
                	Log (string.Format ("Status OK: {0}", (int)result.httpStatus.statusCode));
				else
                	Log (string.Format ("Operation failed with status code {0} and msg: {1}", (int)result.httpStatus.statusCode, result.httpStatus.statusDescription));
			}
		}

        private static void Log(string s)
        {
            UnityEngine.Debug.Log(string.Format("[bravaTro] {0}", s));
        }
    }
}
