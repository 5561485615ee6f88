/*
 * A piece of work of the UnityThreading dispatcher. The project only names it, as the sender of
 * TaskEndedEventHandler.
 */
namespace UnityThreading
{
	public class Task
	{
	}
}
