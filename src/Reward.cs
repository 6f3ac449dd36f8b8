/*
 * Base asset for collectable rewards: InitiateCollect opens the reward popup, subclasses grant the
 * reward in DoCollect, and the shown name is localised from Name.
 */
using UnityEngine;

public abstract class Reward : ScriptableObject
{
	public string Name;
	public GameObject RewardIcon;

	public abstract void DoCollect();

	public virtual string TranslatedName
	{
		get
		{
			return LocalisationManager.get().GetLocalisedValue(this.Name);
		}
	}

	public virtual void InitiateCollect()
	{
		BallGameUI ui = Singleton.get<BallGameUI>();
		ui.openRewardPopup(this);
	}

	public virtual GameObject InstantiateIcon(Transform parent)
	{
		// Passing false keeps the prefab's local transform under parent.
		return GameObject.Instantiate(RewardIcon, parent, false);
	}
}
