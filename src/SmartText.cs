/*
 * Sets the text of the Text component on the same GameObject.
 */
using UnityEngine;
using UnityEngine.UI;


public class SmartText : MonoBehaviour {

    public void SetText(string content)
    {
        GetComponent<Text>().text = content;
    }
}
