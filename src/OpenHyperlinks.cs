/*
 * Opens the link ID of a TextMeshPro link under the pointer when the text is clicked.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
 
[RequireComponent(typeof(TextMeshProUGUI))]
public class OpenHyperlinks : MonoBehaviour, IPointerClickHandler
{
    public Camera _pCamera;
    public TextMeshProUGUI _pTextMeshPro;

    public void OnPointerClick(PointerEventData eventData)
    {
        // The hit test uses the mouse position and no camera; -1 means no link was hit.
        int linkIndex = TMP_TextUtilities.FindIntersectingLink(_pTextMeshPro, Input.mousePosition, null);
        if (linkIndex != -1)
        {
            TMP_LinkInfo linkInfo = _pTextMeshPro.textInfo.linkInfo[linkIndex];
            Application.OpenURL(linkInfo.GetLinkID());
        }
    }

    void OnValidate()
    {
        _pCamera = Camera.main;
        _pTextMeshPro = GetComponent<TextMeshProUGUI>();
    }
}
