/*
 * Callback type that receives a ValbezoFBResult.
 */
using UnityEngine;

namespace Valbezo
{     
	public delegate void ValbezoFacebookDelegate(ValbezoFBResult result);
}
