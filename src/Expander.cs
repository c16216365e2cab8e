/*
 * Fades a settings panel in while the pointer is over the settings button and fades it out when
 * the pointer leaves. The fadeIn and fadeOut coroutines share the group's alpha, and each one
 * stops the other before it runs. Each fade starts its clock from the current alpha, so a reversed
 * fade continues from the current opacity instead of jumping. The panel is interactable only while
 * fading in or fully shown.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

public class Expander : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerMoveHandler
{
    [SerializeField]
    private CanvasGroup SettingsGroup;

    [SerializeField]
    private GameObject SettingsButton;

    [SerializeField]
    private AnimationCurve FadeCurve;

    [SerializeField]
    private float FadeDuration = 0.5f;

    private bool entered = false;
    private bool fadingIn = false;

    private IEnumerator fadeIn;
    private IEnumerator fadeOut;

    void Start()
    {
        SettingsGroup.alpha = 0f;
    }
    
    public void OnPointerEnter(PointerEventData eventData)
    {
        entered = true;

        // This compares only the topmost hovered object, by name. If something else is on top,
        // OnPointerMove starts the fade later, once a raycast finds the button.
        if (eventData.hovered[0].name != SettingsButton.name)
            return;

        SettingsGroup.interactable = true;
        fadeIn = FadeIn();
        fadingIn = true;
        StartCoroutine(fadeIn);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        SettingsGroup.interactable = false;
        fadeOut = FadeOut();
        fadingIn = false;
        StartCoroutine(fadeOut);
    }

    public void OnPointerMove(PointerEventData eventData)
    {
        // The fadingIn flag stops every move event from restarting the fade while it is already
        // fading in.
        if (entered && !fadingIn && IsPointerOverGameObject(SettingsButton))
        {
            SettingsGroup.interactable = true;
            fadeIn = FadeIn();
            fadingIn = true;
            StartCoroutine(fadeIn);
        }
    }

    private static bool IsPointerOverGameObject(GameObject gameObject)
    {
        var data = new PointerEventData(EventSystem.current) { position = Input.mousePosition };
        var raycastResults = new System.Collections.Generic.List<RaycastResult>();
        EventSystem.current.RaycastAll(data, raycastResults);

        return raycastResults.Any(x => x.gameObject == gameObject);
    }

    private IEnumerator FadeIn()
    {
        if (fadeOut != null)
            StopCoroutine(fadeOut);

        // For example, with alpha 0.4 and a duration of 0.5, the fade-in resumes at time 0.2. A
        // fade-out from the same alpha starts at 0.5 − 0.2 = 0.3.
        var time = SettingsGroup.alpha * FadeDuration;

        while (time < FadeDuration)
        {
            time += Time.deltaTime;
            SettingsGroup.alpha = FadeCurve.Evaluate(time / FadeDuration);
            yield return null;
        }
    }

    private IEnumerator FadeOut()
    {
        if (fadeIn != null)
            StopCoroutine(fadeIn);

        var time = FadeDuration - (SettingsGroup.alpha * FadeDuration);

        while (time < FadeDuration)
        {
            time += Time.deltaTime;
            SettingsGroup.alpha = 1 - FadeCurve.Evaluate(time / FadeDuration);
            yield return null;
        }
    }
}
