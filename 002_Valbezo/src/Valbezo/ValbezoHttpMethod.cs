/*
 * The HTTP verbs on offer, with implicit values 0, 1 and 2.
 */
namespace Valbezo
{
	public enum ValbezoHttpMethod
	{
		DELETE,
		GET,
		POST
	}
}
