/*
 * Sends one string to a set of Unity UI Text and TextMeshPro labels at once, finding them among
 * the active children on first use unless autoFind is off, in which case the serialized arrays are
 * used as they are.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class TextWrapper : MonoBehaviour
{
    [SerializeField]
    private bool autoFind = true;
    [SerializeField]
    public UnityEngine.UI.Text[] uiTexts;
    public TMPro.TextMeshProUGUI[] tmTexts;

    private bool autoFindDone;

    private string _text;

    public string text
    {
        get
        {
            // Returns the last value set, not what the labels currently show; null until first
            // set.
            return _text;
        }
        set
        {
            _text = value;
            // Searching here as well lets text be set before Awake has run.
            AutoFind();

            if (tmTexts != null)
            {
                foreach (var t in tmTexts)
                {
                    t.text = _text;
                }
            }

            if (uiTexts != null)
            {
                foreach (var t in uiTexts)
                {
                    t.text = _text;
                }
            }
        }
    }

    public void Awake()
    {
        AutoFind();
    }

    private void AutoFind()
    {
        // The search runs only once, so labels added afterwards are not picked up.
        if (autoFind && !autoFindDone)
        {
            uiTexts = GetComponentsInChildren<Text>();
            tmTexts = GetComponentsInChildren<TextMeshProUGUI>();

            autoFindDone = true;
        }
    }
}
