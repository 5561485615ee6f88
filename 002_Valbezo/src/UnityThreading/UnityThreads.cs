/*
 * Declares a callback that receives the finished Task, and three task-reordering choices.
 */
using UnityEngine;
using UnityThreading;

#region TaskExtensions
namespace UnityThreading
{
	public delegate void TaskEndedEventHandler(Task sender);
	
	public enum TaskSortingSystem {
		NeverReorder,
		ReorderWhenAdded,
		ReorderWhenExecuted
	}
}
#endregion
