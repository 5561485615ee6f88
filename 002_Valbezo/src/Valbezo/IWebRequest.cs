/*
 * Execute runs the request and takes a callback that receives an IWebRequest.
 */
using System;

namespace Valbezo
{
	public interface IWebRequest
	{
		void Execute(System.Action<IWebRequest> errorCallback );
	}
}
