/*
 * Mirrors the game state's countdown string into the localised text on this object, doing nothing
 * when that component is missing.
 */
using UnityEngine;
using IxdaBex;

public class CountdownText : MonoBehaviour {
    private LocalisedText text;

	// Use this for initialization
	void Start () {
	    text = GetComponent<LocalisedText>();
        if( text != null ) BallGameState.instance.OnCountdownChanged.AddListener(SetCountdownText);
	}
	
    void SetCountdownText(string value) {
        if( text != null) text.text = value;       
    }


}
