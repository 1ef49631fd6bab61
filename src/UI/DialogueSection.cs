/*
 * Holds one dialogue row's text, image and highlight; disabling the row clears the highlight and
 * hides the image, so a reused row starts blank.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI {
public class DialogueSection : MonoBehaviour {
    public TMPro.TextMeshProUGUI SectionText;
    public Image SectionImage;
    public GameObject SelectHighlight;

    private void OnDisable() {
        SetSelectHighlight(false);
        SectionImage.gameObject.SetActive(false);
    }

    public void SetSelectHighlight(bool show) {
        SelectHighlight.gameObject.SetActive(show);
    }
}
}
