/*
 * Opens the dropdown's option list as soon as the dialog starts.
 */
using TMPro;
using UnityEngine;

public class AchievementsDialog : MonoBehaviour
{
    public TMP_Dropdown list;

    private void Start()
    {
        list.Show();
    }
}
