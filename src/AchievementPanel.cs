/*
 * Shows a timed notification for each achievement reported as achieved. It fills in the name, icon
 * and replacements, plays a sound at the saved effects volume, and raises the achievement bar's UI
 * reference count. A coroutine lowers that count again after showSeconds of unscaled time.
 */
using UnityEngine;
using System.Collections;
using IxdaBex.Common;

public class AchievementPanel : MonoBehaviour
{
    public LocalisedText achievementName;
    public UnityEngine.UI.RawImage achievementImage;
    public AudioClip achievementSound;
    public float showSeconds = 5f;

    static bool registered = false;

    void Awake()
    {
        // The flag is static, so only the first panel to wake subscribes; later instances never
        // receive the event.
        if (!registered)
        {
            registered = true;
            Singleton.get<AchievementManager>().OnAchievement.AddListener(OnAchievement);
        }
    }

    void OnAchievement(IAchievement achievement)
    {
        if (!achievement.Achieved)
            return;
        UiManager.incrementUiReference("AchievementBar");
        achievementName.Replacements = achievement.Replacements;
        achievementName.text = achievement.Name;
        achievementImage.texture = achievement.Icon;

        AudioSource source = GetComponent<AudioSource>();
        if (source && achievementSound)
        {
            source.PlayOneShot(achievementSound, Preferences.getPreferenceValue<float>(Preferences.Key.SfxVolume));
        }

        StartCoroutine(closePanel(showSeconds));
    }

    IEnumerator closePanel(float delay)
    {
        // Realtime wait, so the panel still closes on schedule when the time scale is zero.
        yield return new WaitForSecondsRealtime(delay);
        UiManager.decrementUiReference("AchievementBar");
    }
}
