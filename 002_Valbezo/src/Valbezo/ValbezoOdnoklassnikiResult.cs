/*
 * Answer of an Odnoklassniki request, passed to ValbezoOdnoklassnikiDelegate; no caller reads
 * anything from it.
 */
namespace Valbezo
{
	public class ValbezoOdnoklassnikiResult
	{
	}
}
