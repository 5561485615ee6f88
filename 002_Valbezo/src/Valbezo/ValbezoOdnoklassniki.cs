/*
 * Callback type that receives a ValbezoOdnoklassnikiResult.
 */
using UnityEngine;

namespace Valbezo
{
	public delegate void ValbezoOdnoklassnikiDelegate(ValbezoOdnoklassnikiResult result);
}
