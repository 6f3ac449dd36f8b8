/*
 * Sets up the coins shop buttons each time the panel is shown: the no-ads button is usable only
 * while ads are on, and restore-purchases is hidden, with tighter spacing, where cloud sync is
 * unsupported.
 */
using UnityEngine;
using UnityEngine.UI;

public class GetCoinsPanel : MonoBehaviour {
  public UiDisabler noAdsButton;
  public UiDisabler restorePurchasesButton;
  public VerticalLayoutGroup contentLayout;

  void OnEnable() {
    noAdsButton.Enabled = IxdaBex.SavedData.AdsEnabled;
    if (!BallGameUI.CloudSyncSupported) {
      restorePurchasesButton.gameObject.SetActive(false);
      contentLayout.spacing = 30;
    } else {
      restorePurchasesButton.Enabled = IxdaBex.SavedData.AdsEnabled;
    }
  }
}
