/*
 * Base of the weapons' magazines (SimpleMagazineController, TimeMagazineController): the shell
 * count, the event raised for each shell used and the reload progress (0 to 1) for the HUD.
 */
using System;

[Serializable]
public abstract class AbstractMagazine
{
	public MagazineProperties magazineProperties = new MagazineProperties();

	public event Action BulletHasBeenUsed;
	public event Action<float> CooldownProgress;

	protected void BulletHasBeenUsedEvent()
	{
		if(BulletHasBeenUsed != null)
		{
			BulletHasBeenUsed();
		}
	}

	protected void CooldownProgressEvent(float ratio)
	{
		if(CooldownProgress != null)
		{
			CooldownProgress(ratio);
		}
	}
}
