using TMPro;
using UnityEngine;

/// <summary>
/// Shows the text of its key in the current language, again on each language change.
/// </summary>
[RequireComponent(typeof(TextMeshProUGUI))]
public class LocalizedText : MonoBehaviour
{
    [SerializeField]
    private string key;

    private void Awake()
    {
        Localization.OnLanguageChanged += OnLanguageChanged;
        OnLanguageChanged(Localization.CurrentLanguage);
    }

    private void OnDestroy()
    {
        Localization.OnLanguageChanged -= OnLanguageChanged;
    }

    public void SetKey(string key)
    {
        this.key = key;
        OnLanguageChanged(Localization.CurrentLanguage);
    }

    private void OnLanguageChanged(string language)
    {
        if (!string.IsNullOrEmpty(key))
        {
            GetComponent<TextMeshProUGUI>().text = Localization.GetString(key);
        }
    }
}
