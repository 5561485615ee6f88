/*
 * Base for child components that a MenuStage calls before and after each enter or leave
 * transition.
 */
using UnityEngine;

public abstract class MenuStageComponent : MonoBehaviour
{
	public virtual void OnEnterStage()
	{
	}

	public virtual void OnLeaveStage()
	{
	}

	public virtual void OnEnterStageAfterTransition()
	{
	}

	public virtual void OnLeaveStageAfterTransition()
	{
	}
}
