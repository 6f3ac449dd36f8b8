/*
 * A reward asset that grants a fixed number of coins and puts that number into its localised name.
 */
using UnityEngine;
using UnityEngine.UI;
using IxdaBex;

[CreateAssetMenu(fileName = "Reward", menuName = "Slidey Ball/Coins Reward", order = 1)]
public class CoinsReward : Reward
{
    public int numCoins = 0;
    
    public override string TranslatedName
    {
        get
        {
            // Each %1 in the localised text becomes numCoins, for example 50.
            return base.TranslatedName.Replace("%1", numCoins.ToString());
        }
        
    }

    public override void DoCollect()
    {
        SavedData.IncrementCoins(numCoins, false);
    }
}
