/*
 * Image-based button that fires onClick on pointer release, but only if the pointer went down on
 * it and has not left since. When a pressed sprite is set, pressing swaps the sprite and drops
 * every child by an eighth of the button height, and releasing restores both. Invoke runs the same
 * press and release in a single call from code.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public class CustomButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
{
    public bool interactable = true;
    public Sprite pressedSprite;
    public UnityEvent onClick = new UnityEvent();
    [HideInInspector] public float shift;
    [HideInInspector] public Sprite regularSprite;
    private Image buttonImage;
    private bool inBounds;

    private void Start()
    {
        buttonImage = GetComponent<Image>();
        regularSprite = buttonImage.sprite;
        // Children move by one eighth of the rect height, so a button 80 units tall shifts its
        // label 10 units.
        shift = GetComponent<RectTransform>().sizeDelta.y / 8;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (!interactable)
            return;

        // OnPointerExit clears this flag, so dragging off the button before release cancels the
        // click.
        inBounds = true;

        if (pressedSprite == null)
            return;

        buttonImage.sprite = pressedSprite;
        foreach (Transform child in transform)
            child.localPosition += Vector3.down * shift;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (!interactable)
            return;

        // The click fires before the pressed-sprite check, so buttons without a pressed sprite
        // still invoke onClick.
        if (inBounds)
            OnPress();

        if (pressedSprite == null)
            return;

        buttonImage.sprite = regularSprite;

        if (!interactable)
            return;

        foreach (Transform child in transform)
            child.localPosition += Vector3.up * shift;
    }

    public void Invoke()
    {
        if (!interactable)
            return;
            
        inBounds = true;

        if (pressedSprite != null) {
            buttonImage.sprite = pressedSprite;
            foreach (Transform child in transform)
                child.localPosition += Vector3.down * shift;
        }

        // Unlike OnPointerUp, Invoke does not consult inBounds and fires whenever interactable is
        // true.
        OnPress();

        if (pressedSprite == null)
            return;

        buttonImage.sprite = regularSprite;

        if (!interactable)
            return;

        foreach (Transform child in transform)
            child.localPosition += Vector3.up * shift;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        inBounds = false;
    }
    void OnPress()
    {
        onClick.Invoke();
    }
}
